using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UXDivers.Gorilla
{
	public enum BackendStatus
	{
		Disconnected,
		Connecting,
		Connected
	}

	/// <summary>
	/// The player's link to the desktop server: hub messages both ways and HTTP GETs.
	/// </summary>
	public interface IBackend
	{
		BackendStatus Status { get; }

		event EventHandler<BackendStatusChangedEventArgs> StatusChanged;

		event EventHandler<BackendErrorEventArgs> ErrorOccurred;

		/// <summary>
		/// The server asks, once connected, which assemblies the player knows.
		/// </summary>
		event EventHandler<BackendKnownAssembliesEventArgs> KnownAssembliesRequested;

		event EventHandler<IncompatibleServerEventArgs> IncompatibleServer;

		void Connect(Uri serverAddress, Transports transports, bool userRequested);

		void Disconnect(bool userRequested);

		/// <summary>
		/// Registers the handler of a server message.
		/// </summary>
		void On<T>(string methodName, Func<T, Task> handler);

		/// <summary>
		/// Sends a message to the server; the payload travels as JSON.
		/// </summary>
		void Emit(string methodName, object payload);

		/// <summary>
		/// GETs the path from the server; default(T) when the server has nothing (204).
		/// </summary>
		Task<T> Get<T>(string path);

		Task<bool> ReportError(string jsonReport);

		Task<bool> DumpLog(List<string> log);
	}

	public class BackendStatusChangedEventArgs : EventArgs
	{
		public BackendStatusChangedEventArgs(BackendStatus oldStatus, BackendStatus newStatus)
		{
			OldStatus = oldStatus;
			NewStatus = newStatus;
		}

		public BackendStatus OldStatus { get; }

		public BackendStatus NewStatus { get; }
	}

	public class BackendErrorEventArgs : EventArgs
	{
		public BackendErrorEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }
	}

	public class IncompatibleServerEventArgs : EventArgs
	{
		public IncompatibleServerEventArgs(int serverProtocol, int playerProtocol)
		{
			ServerProtocol = serverProtocol;
			PlayerProtocol = playerProtocol;
		}

		public int ServerProtocol { get; }

		public int PlayerProtocol { get; }
	}

	public class BackendKnownAssembliesEventArgs : EventArgs
	{
		private readonly Action<AssemblyInformation> _respond;

		public BackendKnownAssembliesEventArgs(GAssemblySupport[] assemblies, Action<AssemblyInformation> respond)
		{
			Assemblies = assemblies;
			_respond = respond;
		}

		/// <summary>
		/// The assemblies whose types the server already holds.
		/// </summary>
		public GAssemblySupport[] Assemblies { get; }

		public void Respond(GAssembly[] assemblies, string[] types)
		{
			_respond(new AssemblyInformation(assemblies, types));
		}
	}
}
