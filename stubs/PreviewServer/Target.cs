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
using Newtonsoft.Json.Linq;

namespace PreviewServer
{
    /// <summary>
    /// The XAML file previewed, in a project folder with its App.xaml. The page is served without
    /// x:Class and event handlers, which a preview cannot call; malformed XAML and types the
    /// player does not know are issues. The page's sample data (Page.json beside Page.xaml), the
    /// folder's preview options (preview.json) and the languages of its resx files go with it. Files
    /// that change are served again.
    /// </summary>
    public class Target
    {
        private const string FormsUri = "http://xamarin.com/schemas/2014/forms";
        private const string XamlUri = "http://schemas.microsoft.com/winfx/2009/xaml";
        private static readonly string[] FormsNamespaces = { "Xamarin.Forms", "Xamarin.Forms.Shapes", "Xamarin.Forms.Xaml" };
        /// <summary>
        /// The player's image loading (ImageProperties, ImageDownloader) that image properties are served through.
        /// </summary>
        private static readonly XNamespace PlayerNs = "clr-namespace:UXDivers.Gorilla;assembly=UXDivers.Gorilla";
        private const string DefaultCulture = "default";
        private readonly long _serverStartTime = DateTime.UtcNow.Ticks;
        private readonly FileSystemWatcher _watcher;
        private readonly Timer _debounce;
        private int _targetId;

        public Target(string folder, string file)
        {
            Folder = Path.GetFullPath(folder);
            File = Path.GetFullPath(Path.Combine(Folder, file));
            _debounce = new Timer(_ => Broadcast(false));
            _watcher = new FileSystemWatcher(Folder) { IncludeSubdirectories = true, EnableRaisingEvents = true };
            _watcher.Changed += FileChanged;
            _watcher.Created += FileChanged;
            _watcher.Renamed += FileChanged;
        }

        public string Folder { get; }

        public string File { get; private set; }

        public string AppXamlPath => Path.Combine(Folder, "App.xaml");

        /// <summary>
        /// Sample data beside the XAML (Page.json for Page.xaml): {"bindingContext": {...}, "cultures": {"es": {...}}}.
        /// </summary>
        public string DataPath => Path.ChangeExtension(File, ".json");

        /// <summary>
        /// The project's preview options: withinNavigationPage, navigationPageClass and clients (kind, mappings).
        /// </summary>
        public string OptionsPath => Path.Combine(Folder, "preview.json");

        /// <summary>
        /// What the player reported: ReportError's crash reports and DumpLog's logs.
        /// </summary>
        public List<string> Reports { get; } = new List<string>();

        public List<string[]> Logs { get; } = new List<string[]>();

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
            if (new[] { ".xaml", ".json", ".resx" }.Contains(Path.GetExtension(e.FullPath)))
                _debounce.Change(300, Timeout.Infinite);
        }

        /// <summary>
        /// GET /api/target/output: null until the player has told its types.
        /// </summary>
        public Payload Output()
        {
            return Types.Any ? Update() : null;
        }

        public Task SendTo(IClientProxy client, bool changed = true)
        {
            return Send(client, changed);
        }

        private Task Broadcast(bool changed)
        {
            return Hub == null ? Task.CompletedTask : Send(Hub.Clients.All, changed);
        }

        /// <summary>
        /// targetChanged when asked, then targetUpdated, or issuesOccurred when the page has issues;
        /// an update that names assemblies the player did not describe goes with its issues, so the
        /// player reports them (playerAssembliesReport).
        /// </summary>
        private async Task Send(IClientProxy client, bool changed)
        {
            if (changed)
                await client.SendAsync("targetChanged", Serialize(Stamp(new Payload { name = Path.GetFileName(File), path = File, project = Path.GetFileName(Folder) })));

            var update = Update();
            if (update.errors.Length > 0 && update.bannedAssemblies == null)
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
            var banned = new HashSet<string>();
            var pre = new Dictionary<string, Precondition>();
            var xaml = Process(File, errors, banned, pre);
            var appXaml = System.IO.File.Exists(AppXamlPath) ? Process(AppXamlPath, errors, banned, pre) : null;
            var data = System.IO.File.Exists(DataPath) ? System.IO.File.ReadAllText(DataPath) : null;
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
                options = System.IO.File.Exists(OptionsPath) ? System.IO.File.ReadAllText(OptionsPath) : null,
                optionsAffected = true,
                data = data,
                dataAffected = true,
                dataWarns = DataWarnings(data),
                resxData = ResxData(),
                resxAffected = true,
                pre = pre.Count == 0 ? null : pre.Values.ToArray(),
                bannedAssemblies = banned.Count == 0 ? null : banned.ToArray(),
                statusOk = errors.Count == 0,
                issuesCount = errors.Count,
                isEmptyPage = false
            };
        }

        /// <summary>
        /// Sample data without a binding context gives the page nothing to bind to.
        /// </summary>
        private string[] DataWarnings(string data)
        {
            try
            {
                return data == null || JObject.Parse(data)["bindingContext"] != null ? null
                    : new[] { string.Format("The sample data {0} has no bindingContext.", Path.GetFileName(DataPath)) };
            }
            catch (JsonException ex)
            {
                return new[] { string.Format("The sample data {0} is not valid JSON: {1}", Path.GetFileName(DataPath), ex.Message) };
            }
        }

        /// <summary>
        /// The languages of the folder's resx files (Strings.resx is the default, Strings.es.resx is es),
        /// each with its strings.
        /// </summary>
        private string ResxData()
        {
            var languages = Directory.EnumerateFiles(Folder, "*.resx", SearchOption.AllDirectories)
                .GroupBy(f => Path.GetExtension(Path.GetFileNameWithoutExtension(f)).TrimStart('.'))
                .Select(g => new ResxLanguage
                {
                    culture = g.Key == "" ? DefaultCulture : g.Key,
                    isDefault = g.Key == "",
                    values = g.SelectMany(f => XDocument.Load(f).Root.Elements("data"))
                        .GroupBy(d => (string)d.Attribute("name")).ToDictionary(d => d.Key, d => (string)d.First().Element("value"))
                })
                .OrderBy(l => !l.isDefault).ThenBy(l => l.culture)
                .ToArray();
            return languages.Length == 0 ? null : JsonConvert.SerializeObject(languages);
        }

        /// <summary>
        /// The file's XAML as served, or null when it is malformed or missing.
        /// </summary>
        private string Process(string path, List<Issue> errors, HashSet<string> banned, Dictionary<string, Precondition> pre)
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
            doc.Root.SetAttributeValue(XNamespace.Xmlns + "gorilla", PlayerNs.NamespaceName);
            foreach (var element in doc.Root.DescendantsAndSelf().ToList())
                CheckElement(element, path, errors, banned, pre);

            return doc.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Property elements (Grid.Row) and namespaces that name no CLR types are not checked. An
        /// assembly the player did not describe is banned until it does; a type of the project whose
        /// XAML file is in the folder is a precondition; image properties go through the player's
        /// image loading.
        /// </summary>
        private void CheckElement(XElement element, string path, List<Issue> errors, HashSet<string> banned, Dictionary<string, Precondition> pre)
        {
            var name = element.Name.LocalName;
            string[] namespaces;
            string assembly;
            var type = Resolve(element.Name, out namespaces, out assembly);
            if (namespaces == null)
                return;

            var line = (IXmlLineInfo)element;
            if (type == null)
            {
                var unknownAssembly = assembly != null && !Types.HasAssembly(assembly);
                if (unknownAssembly)
                    banned.Add(assembly);
                var summary = unknownAssembly
                    ? string.Format("Type {0}.{1} is in assembly {2}, which the player does not know.", namespaces[0], name, assembly)
                    : string.Format("Type {0} not found in xmlns {1}", name, element.Name.NamespaceName);
                errors.Add(CreateIssue(summary, path, line.LineNumber, line.LinePosition));
                return;
            }

            if (type.events != null)
                element.Attributes().Where(a => a.Name.Namespace == XNamespace.None && type.events.Contains(a.Name.LocalName)).Remove();

            if (namespaces != FormsNamespaces && !pre.ContainsKey(type.name))
                AddPrecondition(type.name, assembly ?? Types.AssemblyOf(type.name), pre);

            // Behaviors, which load the images, attach to visual elements only.
            var slot = 0;
            var images = type.images != null && IsVisualElement(type) ? type.images : new string[0];
            foreach (var attribute in element.Attributes().Where(a => a.Name.Namespace == XNamespace.None && images.Contains(a.Name.LocalName)).Take(5).ToList())
            {
                slot++;
                element.SetAttributeValue(PlayerNs + ("ImageProperties.ImagePropertyName" + slot), attribute.Name.LocalName);
                element.SetAttributeValue(PlayerNs + ("ImageProperties.ImageName" + slot), attribute.Value);
                attribute.Remove();
            }

            if (slot > 0)
            {
                element.SetAttributeValue(PlayerNs + "ImageProperties.ImageProject", Path.GetFileName(Folder));
                var behaviors = element.Element(element.Name + ".Behaviors");
                if (behaviors == null)
                    element.Add(behaviors = new XElement(element.Name + ".Behaviors"));
                behaviors.Add(new XElement(PlayerNs + "ImageDownloader"));
            }
        }

        /// <summary>
        /// Base types are found by name without arity, so a generic type can lead back to itself.
        /// </summary>
        private bool IsVisualElement(TypeDescription type)
        {
            var seen = new HashSet<TypeDescription>();
            for (var t = type; t != null && seen.Add(t); t = t.baseType == null ? null : Types.Find(t.baseType, null))
                if (t.name == "Xamarin.Forms.VisualElement")
                    return true;
            return false;
        }

        /// <summary>
        /// The type an element names, with the CLR namespaces and the assembly its xmlns names;
        /// null namespaces when the xmlns names no CLR types.
        /// </summary>
        private TypeDescription Resolve(XName elementName, out string[] namespaces, out string assembly)
        {
            var name = elementName.LocalName;
            var uri = elementName.NamespaceName;
            namespaces = null;
            assembly = null;
            if (name.Contains('.') || uri == XamlUri)
                return null;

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
                return null;
            }

            var assemblyName = assembly;
            return namespaces.Select(ns => Types.Find(ns + "." + name, assemblyName)).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// A type of the project defined by a XAML file of the folder (x:Class) is built on the player
        /// from its compiled class: it must still be what the file's root says, and have content when
        /// the root takes content.
        /// </summary>
        private void AddPrecondition(string fullName, string assembly, Dictionary<string, Precondition> pre)
        {
            var classAttribute = string.Format("x:Class=\"{0}\"", fullName);
            var file = Directory.EnumerateFiles(Folder, "*.xaml", SearchOption.AllDirectories).FirstOrDefault(f => System.IO.File.ReadAllText(f).Contains(classAttribute));
            if (file == null || assembly == null)
                return;

            string rootAssembly;
            TypeDescription root;
            try
            {
                root = Resolve(XDocument.Load(file).Root.Name, out _, out rootAssembly);
            }
            catch (XmlException)
            {
                return;
            }

            if (root == null)
                return;

            var dot = fullName.LastIndexOf('.');
            var typeCheck = new TypeRef { assembly = rootAssembly ?? Types.AssemblyOf(root.name), typeName = root.name };
            pre[fullName] = new Precondition
            {
                fileName = Path.GetFileName(file),
                absolutePath = file,
                xaml = string.Format("<ContentPage xmlns=\"{0}\" xmlns:x=\"{1}\" xmlns:t=\"clr-namespace:{2};assembly={3}\"><ContentPage.Resources><t:{4} x:Key=\"TestObject\" /></ContentPage.Resources></ContentPage>",
                    FormsUri, XamlUri, fullName.Substring(0, dot), assembly, fullName.Substring(dot + 1)),
                typeCheck = typeCheck,
                derivedTypeChecks = root.properties != null && root.properties.Contains("Content")
                    ? new[] { new DerivedTypeCheck { derivedType = typeCheck, notEmptyPropertyName = "Content" } } : null
            };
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
