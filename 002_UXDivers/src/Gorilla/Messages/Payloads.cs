using System.Collections.Generic;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// What every server message carries: the server run and ids that stamp its issues, the
	/// files the server processed again, and the issues found.
	/// </summary>
	internal class PayloadBase
	{
		public long serverStartTime;
		public int targetId;
		public int sampleDataId;
		public string[] processedFiles = new string[0];
		public Issue[] errors;
		public Issue[] warnings;
	}

	/// <summary>
	/// targetChanged: another file is being previewed.
	/// </summary>
	internal class ChangePayload : PayloadBase
	{
		public string name;
		public string path;
		public string project;
	}

	/// <summary>
	/// targetUpdated: the XAML, App.xaml, options, sample data or resources of the target. The
	/// *Affected flags say which parts changed; a part that did not change is not sent again.
	/// </summary>
	internal class UpdatePayload : PayloadBase
	{
		public string xaml;
		public bool xamlAffected;
		public string appXaml;
		public string options;
		public bool optionsAffected;
		public string data;
		public bool dataAffected;
		public string resxData;
		public bool resxAffected;
		public Precondition[] pre;
		public string[] bannedAssemblies;
		public string[] dataWarns;
		public bool statusOk;
		public int issuesCount;
		public bool isEmptyPage;
	}

	/// <summary>
	/// GET /api/target/output: the current target and its latest update in one answer.
	/// </summary>
	internal class CombinedPayload : UpdatePayload
	{
		public string name;
		public string path;
		public string project;
	}

	/// <summary>
	/// issuesOccurred: issues found outside a target update.
	/// </summary>
	internal class ReportIssuesPayload : PayloadBase
	{
	}

	internal class TypeRef
	{
		public string assembly;
		public string typeName;

		public override string ToString()
		{
			return string.Format("{0}, {1}", typeName, assembly);
		}
	}

	internal class DerivedTypeCheck
	{
		public TypeRef derivedType;
		public string notEmptyPropertyName;
	}

	/// <summary>
	/// A check that must pass before the page is built: XAML that declares a resource keyed
	/// "TestObject", and the type it must be, or an issue the server already found (mustFail).
	/// </summary>
	internal class Precondition
	{
		public string fileName;
		public string absolutePath;
		public string xaml;
		public TypeRef typeCheck;
		public DerivedTypeCheck[] derivedTypeChecks;
		public Issue mustFail;
	}

	/// <summary>
	/// The preview options of the project.
	/// </summary>
	internal class Options
	{
		public bool withinNavigationPage;
		public string navigationPageClass;
		public ClientSpecifics[] clients;
	}

	/// <summary>
	/// Options for one kind of player (Config.ClientKindId); mappings replace XAML types, see
	/// ObjectMappingTransformation.
	/// </summary>
	internal class ClientSpecifics
	{
		public string kind;
		public Dictionary<string, string> mappings;
	}

	/// <summary>
	/// The strings of one resx culture; the default culture has isDefault set.
	/// </summary>
	internal class ResxLanguage
	{
		public string culture;
		public bool isDefault;
		public Dictionary<string, string> values;
	}

	internal class ServerMessage
	{
		public ServerMessage(PayloadBase payload)
		{
			Payload = payload;
		}

		public PayloadBase Payload { get; }
	}
}
