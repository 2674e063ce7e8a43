/*
 * Keeps a SignalR hub connection that exchanges location and destination updates for a booking as
 * semicolon-separated text messages. Init must run first: it builds the connection, registers the
 * message handler that parses incoming updates and raises the matching event, and hooks the Closed
 * handler. ConnectAsync and DisconnectAsync share the IsConnected flag, which both send methods
 * check before sending and which decides whether a closed connection is reopened.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using BelviZa.Helpers.NorlelorRelated;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelviZa.Services
{
    public class RealtimeTrackingService
    {
        /// <summary>
        /// Stays null until Init runs, so any other method called first throws a
        /// NullReferenceException.
        /// </summary>
        HubConnection hubConnection;
        Random random;

        public event EventHandler<LocationUpdatedEventArgs> OnLocationUpdated;
        public event EventHandler<LocationUpdatedEventArgs> OnDestinationUpdated;
        public event EventHandler<EventArgs> OnConnectionClosed;
        /// <summary>
        /// Set only after StartAsync completes, so a failed start leaves it false and ConnectAsync
        /// can be retried.
        /// </summary>
        bool IsConnected { get; set; }

        public void Init(string urlRoot, bool useHttps)
        {
            random = new Random();

            var endpoint = NorlelorGlobalClass.API_BaseURL + "dobhub";
            hubConnection = new HubConnectionBuilder().WithUrl(endpoint).Build();

            hubConnection.Closed += async (error) =>
            {
                OnConnectionClosed?.Invoke(this, null);
                // DisconnectAsync clears the flag before stopping, so a deliberate stop is not
                // reconnected; only a dropped connection is.
                if (!IsConnected)
                    return;
                // Cleared first so the guard in ConnectAsync does not return early.
                IsConnected = false;
                // Next(0, 5) yields 0 to 4, so the wait is a whole number of seconds, e.g. 3 gives
                // 3000 ms.
                await Task.Delay(random.Next(0, 5) * 1000);
                try
                {
                    // A failed reconnect is swallowed and leaves IsConnected false.
                    await ConnectAsync();
                }
                catch (Exception)
                {
                }
            };

            hubConnection.On<string>("ReceiveMessage", (message) =>
            {
                // Expected form is kind;bookingId;latitude;longitude;onBoard, e.g.
                // "location_update;42;1.5;103.8;True" splits into five parts.
                var parts = message.Split(';');

                if (parts == null || parts.Length == 0)
                    return;

                // Unknown kinds are ignored.
                switch (parts[0])
                {
                    case "destination_update":
                        // Messages without exactly five fields are dropped; a malformed number or
                        // bool makes Parse throw inside the handler.
                        if (parts.Length == 5)
                            OnDestinationUpdated?.Invoke(this, new LocationUpdatedEventArgs(parts[1], double.Parse(parts[2], CultureInfo.InvariantCulture), double.Parse(parts[3], CultureInfo.InvariantCulture), bool.Parse(parts[4])));
                        break;
                    case "location_update":
                        if (parts.Length == 5)
                            OnLocationUpdated?.Invoke(this, new LocationUpdatedEventArgs(parts[1], double.Parse(parts[2], CultureInfo.InvariantCulture), double.Parse(parts[3], CultureInfo.InvariantCulture), bool.Parse(parts[4])));
                        break;
                }

            });
        }

        public async Task ConnectAsync()
        {
            if (IsConnected)
                return;

            await hubConnection.StartAsync();
            IsConnected = true;
        }

        public async Task DisconnectAsync()
        {
            if (!IsConnected)
                return;

            IsConnected = false;
            await hubConnection.StopAsync();
        }

        public async Task SendLocationUpdateAsync(string bookingId, double latitude, double longitude, bool onBoard)
        {
            // A send while disconnected throws, but errors from the hub call itself are swallowed.
            if (!IsConnected)
                throw new InvalidOperationException("Not connected");

            try
            {
                // Invariant formatting writes '.' decimals and "True"/"False", matching the
                // invariant parsing on the receiving side.
                await hubConnection.InvokeAsync("SendMessage", "driver", FormattableString.Invariant($"location_update;{bookingId};{latitude};{longitude};{onBoard}"));
            }
            catch (Exception)
            {
            }
        }

        public async Task SendDestinationUpdateAsync(string bookingId, double latitude, double longitude, bool onBoard)
        {
            if (!IsConnected)
                throw new InvalidOperationException("Not connected");

            try
            {
                await hubConnection.InvokeAsync("SendMessage", "passenger", FormattableString.Invariant($"destination_update;{bookingId};{latitude};{longitude};{onBoard}"));
            }
            catch (Exception)
            {
            }
        }
    }
}
