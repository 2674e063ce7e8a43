// Stands in for the previewer's desktop server: the page being previewed and what is served of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace PreviewServer
{
    /// <summary>
    /// The XAML file previewed, in a project folder with its App.xaml. The page is served without
    /// x:Class and event handlers, which a preview cannot call; malformed XAML and types the
    /// player does not know are issues. Files that change are served again.
    /// </summary>
    public class Target
    {
        private const string FormsUri = "http://xamarin.com/schemas/2014/forms";
        private const string XamlUri = "http://schemas.microsoft.com/winfx/2009/xaml";
        private static readonly string[] FormsNamespaces = { "Xamarin.Forms", "Xamarin.Forms.Shapes", "Xamarin.Forms.Xaml" };
        private readonly long _serverStartTime = DateTime.UtcNow.Ticks;
        private readonly FileSystemWatcher _watcher;
        private readonly Timer _debounce;
        private int _targetId;

        public Target(string folder, string file)
        {
            Folder = Path.GetFullPath(folder);
            File = Path.GetFullPath(Path.Combine(Folder, file));
            _debounce = new Timer(_ => Broadcast(false));
            _watcher = new FileSystemWatcher(Folder, "*.xaml") { IncludeSubdirectories = true, EnableRaisingEvents = true };
            _watcher.Changed += FileChanged;
            _watcher.Created += FileChanged;
            _watcher.Renamed += FileChanged;
        }

        public string Folder { get; }

        public string File { get; private set; }

        public string AppXamlPath => Path.Combine(Folder, "App.xaml");

        public KnownTypes Types { get; } = new KnownTypes();

        public IHubContext<PlayerHub> Hub { get; set; }

        public void Choose(string file)
        {
            File = Path.GetFullPath(Path.Combine(Folder, file));
            Console.WriteLine("Previewing " + File);
            Broadcast(true).Wait();
        }

        private void FileChanged(object sender, FileSystemEventArgs e)
        {
            if (string.Equals(e.FullPath, File, StringComparison.Ordinal) || string.Equals(e.FullPath, AppXamlPath, StringComparison.Ordinal))
                _debounce.Change(300, Timeout.Infinite);
        }

        /// <summary>
        /// GET /api/target/output: null until the player has told its types.
        /// </summary>
        public Payload Output()
        {
            return Types.Any ? Update() : null;
        }

        public Task SendTo(IClientProxy client)
        {
            return Send(client, true);
        }

        private Task Broadcast(bool changed)
        {
            return Hub == null ? Task.CompletedTask : Send(Hub.Clients.All, changed);
        }

        /// <summary>
        /// targetChanged when asked, then targetUpdated, or issuesOccurred when the page has issues.
        /// </summary>
        private async Task Send(IClientProxy client, bool changed)
        {
            if (changed)
                await client.SendAsync("targetChanged", Serialize(Stamp(new Payload { name = Path.GetFileName(File), path = File, project = Path.GetFileName(Folder) })));

            var update = Update();
            if (update.errors.Length > 0)
            {
                var issues = new Payload { serverStartTime = update.serverStartTime, targetId = update.targetId, processedFiles = update.processedFiles, errors = update.errors, warnings = update.warnings };
                Console.WriteLine("Issues: " + string.Join(" | ", update.errors.Select(i => i.summary)));
                await client.SendAsync("issuesOccurred", Serialize(issues));
            }
            else
            {
                await client.SendAsync("targetUpdated", Serialize(update));
            }
        }

        private Payload Stamp(Payload payload)
        {
            payload.serverStartTime = _serverStartTime;
            // A new id, so the player drops the issues of the previous target.
            payload.targetId = Interlocked.Increment(ref _targetId);
            payload.processedFiles = new string[0];
            return payload;
        }

        private Payload Update()
        {
            var errors = new List<Issue>();
            var xaml = Process(File, errors);
            var appXaml = System.IO.File.Exists(AppXamlPath) ? Process(AppXamlPath, errors) : null;
            return new Payload
            {
                serverStartTime = _serverStartTime,
                targetId = Interlocked.Increment(ref _targetId),
                processedFiles = new[] { File, AppXamlPath },
                errors = errors.ToArray(),
                warnings = new Issue[0],
                name = Path.GetFileName(File),
                path = File,
                project = Path.GetFileName(Folder),
                xaml = xaml,
                xamlAffected = true,
                appXaml = appXaml,
                optionsAffected = false,
                dataAffected = false,
                resxAffected = false,
                statusOk = errors.Count == 0,
                issuesCount = errors.Count,
                isEmptyPage = false
            };
        }

        /// <summary>
        /// The file's XAML as served, or null when it is malformed or missing.
        /// </summary>
        private string Process(string path, List<Issue> errors)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(System.IO.File.ReadAllText(path), LoadOptions.SetLineInfo | LoadOptions.PreserveWhitespace);
            }
            catch (XmlException ex)
            {
                errors.Add(CreateIssue("XAML: " + ex.Message, path, ex.LineNumber, ex.LinePosition));
                return null;
            }
            catch (IOException ex)
            {
                errors.Add(CreateIssue(ex.Message, path, 0, 0));
                return null;
            }

            doc.Root.Attributes(XName.Get("Class", XamlUri)).Remove();
            doc.Root.Attributes(XName.Get("Subclass", XamlUri)).Remove();
            foreach (var element in doc.Root.DescendantsAndSelf().ToList())
                CheckElement(element, path, errors);

            return doc.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Property elements (Grid.Row) and namespaces that name no CLR types are not checked.
        /// </summary>
        private void CheckElement(XElement element, string path, List<Issue> errors)
        {
            var name = element.Name.LocalName;
            var uri = element.Name.NamespaceName;
            if (name.Contains('.') || uri == XamlUri)
                return;

            string[] namespaces;
            string assembly = null;
            if (uri == FormsUri)
            {
                namespaces = FormsNamespaces;
            }
            else if (uri.StartsWith("clr-namespace:") || uri.StartsWith("using:"))
            {
                var parts = uri.Substring(uri.IndexOf(':') + 1).Split(';');
                namespaces = new[] { parts[0].Trim() };
                assembly = parts.Skip(1).Select(p => p.Trim()).Where(p => p.StartsWith("assembly=")).Select(p => p.Substring("assembly=".Length)).FirstOrDefault();
            }
            else
            {
                return;
            }

            var type = namespaces.Select(ns => Types.Find(ns + "." + name, assembly)).FirstOrDefault(t => t != null);
            var line = (IXmlLineInfo)element;
            if (type == null)
            {
                var summary = assembly != null && !Types.HasAssembly(assembly)
                    ? string.Format("Type {0}.{1} is in assembly {2}, which the player does not know.", namespaces[0], name, assembly)
                    : string.Format("Type {0} not found in xmlns {1}", name, uri);
                errors.Add(CreateIssue(summary, path, line.LineNumber, line.LinePosition));
                return;
            }

            if (type.events != null)
                element.Attributes().Where(a => a.Name.Namespace == XNamespace.None && type.events.Contains(a.Name.LocalName)).Remove();
        }

        private static Issue CreateIssue(string summary, string path, int line, int column)
        {
            return new Issue { summary = summary, area = "Xaml", scope = "Req", position = new Position { file = path, line = line, column = column } };
        }

        private static string Serialize(Payload payload)
        {
            return JsonConvert.SerializeObject(payload, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
