// Stands in for the previewer's desktop server: the hub the player connects to.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace PreviewServer
{
    /// <summary>
    /// On connect the player is asked for its assemblies (knownAssembliesRequested, with the
    /// assemblies whose types this server holds); its answer (knownAssemblies) is kept, and the
    /// target is then sent to it.
    /// </summary>
    public class PlayerHub : Hub
    {
        public const int ProtocolVersion = 1;
        private readonly Target _target;

        public PlayerHub(Target target)
        {
            _target = target;
        }

        public override async Task OnConnectedAsync()
        {
            Console.WriteLine("Player connected: " + Context.ConnectionId);
            var request = new
            {
                protocol = ProtocolVersion,
                assemblies = _target.Types.HeldAssemblies().Select(a => new { name = a.name, versions = new[] { a.version } }).ToArray()
            };
            await Clients.Caller.SendAsync("knownAssembliesRequested", JsonConvert.SerializeObject(request));
            await base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            Console.WriteLine("Player disconnected: " + Context.ConnectionId);
            return base.OnDisconnectedAsync(exception);
        }

        public async Task KnownAssemblies(string json)
        {
            _target.Types.Add(JsonConvert.DeserializeObject<AssemblyInformation>(json));
            Console.WriteLine("Player assemblies: " + string.Join(", ", _target.Types.HeldAssemblies().Select(a => a.name)));
            await _target.SendTo(Clients.Caller);
        }

        /// <summary>
        /// The assemblies an update banned, now described: the target is judged again with them.
        /// </summary>
        public async Task PlayerAssembliesReport(string json)
        {
            _target.Types.Add(JsonConvert.DeserializeObject<AssemblyInformation>(json));
            Console.WriteLine("Player assemblies: " + string.Join(", ", _target.Types.HeldAssemblies().Select(a => a.name)));
            await _target.SendTo(Clients.Caller, false);
        }

        public bool ReportError(string report)
        {
            Console.WriteLine("Player error: " + report);
            lock (_target.Reports)
                _target.Reports.Add(report);
            return true;
        }

        public bool DumpLog(string[] lines)
        {
            Console.WriteLine("Player log:");
            foreach (var line in lines)
                Console.WriteLine("  " + line);
            lock (_target.Logs)
                _target.Logs.Add(lines);
            return true;
        }
    }
}
