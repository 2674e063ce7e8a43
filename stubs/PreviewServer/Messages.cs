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
        public string options;
        public bool? optionsAffected;
        public string data;
        public bool? dataAffected;
        public string resxData;
        public bool? resxAffected;
        public Precondition[] pre;
        public string[] bannedAssemblies;
        public string[] dataWarns;
        public bool? statusOk;
        public int? issuesCount;
        public bool? isEmptyPage;
    }

    public class TypeRef
    {
        public string assembly;
        public string typeName;
    }

    public class DerivedTypeCheck
    {
        public TypeRef derivedType;
        public string notEmptyPropertyName;
    }

    /// <summary>
    /// A check the player makes before it builds the page: the XAML declares the object under test
    /// as the resource "TestObject", which must be assignable to typeCheck.
    /// </summary>
    public class Precondition
    {
        public string fileName;
        public string absolutePath;
        public string xaml;
        public TypeRef typeCheck;
        public DerivedTypeCheck[] derivedTypeChecks;
    }

    public class ResxLanguage
    {
        public string culture;
        public bool isDefault;
        public Dictionary<string, string> values;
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
