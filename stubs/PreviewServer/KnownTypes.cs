// Stands in for the previewer's desktop server: the player's types, as the player describes them.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace PreviewServer
{
    /// <summary>
    /// The types of the assemblies the player reported, kept for the server's lifetime so a
    /// player that connects again does not send them again.
    /// </summary>
    public class KnownTypes
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, GAssembly> _assemblies = new Dictionary<string, GAssembly>();
        private readonly Dictionary<string, Dictionary<string, TypeDescription>> _types = new Dictionary<string, Dictionary<string, TypeDescription>>();

        public bool Any
        {
            get { lock (_lock) return _types.Count > 0; }
        }

        public GAssembly[] HeldAssemblies()
        {
            lock (_lock)
                return _assemblies.Values.Where(a => _types.ContainsKey(a.name)).ToArray();
        }

        /// <summary>
        /// A null types entry means the assembly's types are held already.
        /// </summary>
        public void Add(AssemblyInformation info)
        {
            lock (_lock)
                for (int i = 0; i < info.assemblies.Length; i++)
                {
                    var assembly = info.assemblies[i];
                    if (info.types[i] == null && _types.ContainsKey(assembly.name))
                        continue;

                    _assemblies[assembly.name] = assembly;
                    // Generic types are found by their name without the arity suffix ("OnPlatform`1").
                    _types[assembly.name] = JsonConvert.DeserializeObject<TypeDescription[]>(info.types[i] ?? "[]")
                        .GroupBy(t => t.name.Split('`')[0]).ToDictionary(g => g.Key, g => g.First());
                }
        }

        public bool HasAssembly(string name)
        {
            lock (_lock)
                return _types.ContainsKey(name);
        }

        /// <summary>
        /// The assembly that holds the type named fullName, or null.
        /// </summary>
        public string AssemblyOf(string fullName)
        {
            lock (_lock)
                return _types.Where(pair => pair.Value.ContainsKey(fullName)).Select(pair => pair.Key).FirstOrDefault();
        }

        /// <summary>
        /// The type named fullName in the assembly (any assembly when null); a name that is not
        /// found is tried again with the Extension suffix, as XAML allows for markup extensions.
        /// </summary>
        public TypeDescription Find(string fullName, string assembly)
        {
            lock (_lock)
                foreach (var pair in _types)
                {
                    if (assembly != null && pair.Key != assembly)
                        continue;

                    TypeDescription type;
                    if (pair.Value.TryGetValue(fullName, out type) || pair.Value.TryGetValue(fullName + "Extension", out type))
                        return type;
                }

            return null;
        }
    }
}
