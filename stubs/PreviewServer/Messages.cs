// Stands in for the previewer's desktop server: the messages it exchanges with the player, as the
// player (002_UXDivers Coordinator, SignalRBackend) reads and writes them.
using System.Collections.Generic;

namespace PreviewServer
{
    public class Position
    {
        public string file;
        public int line;
        public int column;
    }

    public class Issue
    {
        public string summary;
        public string message;
        public string area;
        public string scope;
        public Position position;
    }

    /// <summary>
    /// targetChanged, targetUpdated, issuesOccurred and GET /api/target/output share these fields;
    /// fields a message does not use stay null and are left out.
    /// </summary>
    public class Payload
    {
        public long serverStartTime;
        public int targetId;
        public int sampleDataId;
        public string[] processedFiles;
        public Issue[] errors;
        public Issue[] warnings;
        public string name;
        public string path;
        public string project;
        public string xaml;
        public bool? xamlAffected;
        public string appXaml;
        public bool? optionsAffected;
        public bool? dataAffected;
        public bool? resxAffected;
        public bool? statusOk;
        public int? issuesCount;
        public bool? isEmptyPage;
    }

    public class GVersion
    {
        public string version;
        public string[] qualifiers;
        public bool full;
    }

    public class GAssembly
    {
        public string name;
        public GVersion version;
        public string fullName;
    }

    public class AssemblyInformation
    {
        public GAssembly[] assemblies;
        public string[] types;
    }

    public class TypeDescription
    {
        public string name;
        public string baseType;
        public bool isAbstract;
        public string[] properties;
        public string[] images;
        public Dictionary<string, string> restrictions;
        public string[] events;
    }
}
