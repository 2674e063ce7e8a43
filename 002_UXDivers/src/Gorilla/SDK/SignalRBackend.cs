/*
 * Holds one current hub connection and turns its lifetime into status changes: Connecting as soon
 * as Connect is called, then Connected or Disconnected. Only the connection still stored in
 * _connection may set Disconnected from its Closed event, so a replaced connection cannot
 * overwrite a newer status. Invoke-style calls wait for a boolean reply and skip the call when not
 * connected. Emit and the known-assemblies answer are sent without waiting.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;

namespace UXDivers.Gorilla.SDK
{
	/// <summary>
	/// IBackend over a SignalR hub connection to the server's /player hub, plus HTTP GETs. Each
	/// Connect opens a new hub connection, so the handlers registered with On belong to it.
	/// Protocol: once connected the server sends knownAssembliesRequested (JSON: protocol and the
	/// assemblies it holds) and the player answers with the hub method knownAssemblies.
	/// </summary>
	public class SignalRBackend : IBackend
	{
		/// <summary>
		/// A server that sends another protocol number gets no known-assemblies answer;
		/// IncompatibleServer is raised instead.
		/// </summary>
		public const int ProtocolVersion = 1;
		public const string HubPath = "/player";

		private class KnownAssembliesRequest
		{
			public int protocol;
			public GAssemblySupport[] assemblies;
		}

		/// <summary>
		/// Created once and kept across connections. Get resolves paths against the address of the
		/// latest Connect.
		/// </summary>
		private readonly HttpClient _http = new HttpClient(new NoCacheMessageHandler());
		private HubConnection _connection;
		private Uri _serverAddress;
		private BackendStatus _status;

		public BackendStatus Status => _status;

		public event EventHandler<BackendStatusChangedEventArgs> StatusChanged;
		public event EventHandler<BackendErrorEventArgs> ErrorOccurred;
		public event EventHandler<BackendKnownAssembliesEventArgs> KnownAssembliesRequested;
		public event EventHandler<IncompatibleServerEventArgs> IncompatibleServer;

		public void Connect(Uri serverAddress, Transports transports, bool userRequested)
		{
			_serverAddress = serverAddress;
			var connection = new HubConnectionBuilder()
				.WithUrl(new Uri(serverAddress, HubPath), options =>
				{
					// Any leaves the transport choice to the client. Other values are cast to
					// HttpTransportType, so their numbers must match its flags.
					if (transports != Transports.Any)
						options.Transports = (HttpTransportType)transports;
				})
				.Build();
			_connection = connection;

			// The connection is captured here, so the answer goes back on the connection that
			// asked, even if a newer one has replaced _connection since.
			connection.On<string>("knownAssembliesRequested", json => OnKnownAssembliesRequested(connection, json));
			connection.Closed += ex =>
			{
				// A close with an error is always reported, while the status changes only for the
				// current connection.
				if (ex != null)
					ErrorOccurred?.Invoke(this, new BackendErrorEventArgs(ex));
				if (_connection == connection)
					SetStatus(BackendStatus.Disconnected);
				return Task.CompletedTask;
			};

			// Raised at once, before the connection has started.
			SetStatus(BackendStatus.Connecting);
			// Started after the caller has registered its handlers with On.
			Task.Run(async () =>
			{
				try
				{
					// A failed start is logged, reported through ErrorOccurred and turned into
					// Disconnected.
					await connection.StartAsync();
					SetStatus(BackendStatus.Connected);
				}
				catch (Exception ex)
				{
					Logger.LogError(ex, "[Comm] Connection to {0} failed.", serverAddress);
					ErrorOccurred?.Invoke(this, new BackendErrorEventArgs(ex));
					SetStatus(BackendStatus.Disconnected);
				}
			});
		}

		public void Disconnect(bool userRequested)
		{
			var connection = _connection;
			// Not awaited. The Disconnected status comes from the Closed handler when the
			// connection stops.
			if (connection != null)
				connection.StopAsync().Forget();
		}

		public void On<T>(string methodName, Func<T, Task> handler)
		{
			// Needs a prior Connect, because _connection is null until then.
			_connection.On<T>(methodName, handler);
		}

		public void Emit(string methodName, object payload)
		{
			// The payload goes as one JSON string argument, not as a structured object.
			_connection.SendAsync(methodName, JsonConvert.SerializeObject(payload)).Forget();
		}

		public async Task<T> Get<T>(string path)
		{
			using (var response = await _http.GetAsync(new Uri(_serverAddress, path)))
			{
				response.EnsureSuccessStatusCode();
				// A failing status throws first. A 204 answer has no body, so it yields
				// default(T), which is null for payload classes.
				if (response.StatusCode == HttpStatusCode.NoContent)
					return default(T);

				return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
			}
		}

		public Task<bool> ReportError(string jsonReport)
		{
			return Invoke("reportError", jsonReport);
		}

		public Task<bool> DumpLog(List<string> log)
		{
			return Invoke("dumpLog", log.ToArray());
		}

		private async Task<bool> Invoke(string methodName, object argument)
		{
			// Returns false without sending while the status is anything other than Connected.
			if (_status != BackendStatus.Connected)
				return false;

			return await _connection.InvokeAsync<bool>(methodName, argument);
		}

		private Task OnKnownAssembliesRequested(HubConnection connection, string json)
		{
			// The JSON carries the protocol number and the assemblies the server already holds.
			var request = JsonConvert.DeserializeObject<KnownAssembliesRequest>(json);
			if (request.protocol != ProtocolVersion)
			{
				Logger.LogError(SR.IncompatibleServer, request.protocol, ProtocolVersion);
				IncompatibleServer?.Invoke(this, new IncompatibleServerEventArgs(request.protocol, ProtocolVersion));
				return Task.CompletedTask;
			}

			// Subscribers get a callback for sending their AssemblyInformation back through the
			// hub method knownAssemblies.
			KnownAssembliesRequested?.Invoke(this, new BackendKnownAssembliesEventArgs(request.assemblies, info =>
				connection.InvokeAsync("knownAssemblies", JsonConvert.SerializeObject(info)).Forget()));
			return Task.CompletedTask;
		}

		private void SetStatus(BackendStatus status)
		{
			var old = _status;
			// Repeated values raise no event, so listeners see only real transitions, each with
			// the old and new status.
			if (old == status)
				return;

			_status = status;
			StatusChanged?.Invoke(this, new BackendStatusChangedEventArgs(old, status));
		}
	}
}
