using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Hints for the user about what the player could not do.
	/// </summary>
	public interface IUsageRecommendations
	{
		IReadOnlyList<string> Recommendations { get; }
	}

	/// <summary>
	/// Gathers recommendations while one target update is processed: assemblies the XAML needs
	/// but the player does not know, warnings about the sample data, and pages that show nothing.
	/// Assist shows them once the page is on screen.
	/// </summary>
	internal class FeatureDiscoveryHelper : IUsageRecommendations
	{
		private static readonly Regex AssemblyInXmlns = new Regex(@"assembly=([^;""'\s]+)");
		private readonly List<string> _recommendations = new List<string>();
		private readonly HashSet<string> _assemblies = new HashSet<string>();

		public FeatureDiscoveryHelper(string[] dataWarns)
		{
			if (dataWarns != null)
				_recommendations.AddRange(dataWarns);
		}

		public IReadOnlyList<string> Recommendations => _recommendations;

		public void AddAssemblies(string[] assemblyNames)
		{
			if (assemblyNames == null)
				return;

			foreach (var name in assemblyNames)
				AddAssembly(name);
		}

		public void AddAssembly(string assemblyName)
		{
			if (string.IsNullOrEmpty(assemblyName) || !_assemblies.Add(assemblyName))
				return;

			_recommendations.Add(string.Format("Add assembly '{0}' to the known assemblies of the Config passed to Coordinator.Initialize.", assemblyName));
		}

		/// <summary>
		/// A XAML error about a type of an assembly that is not known names that assembly.
		/// </summary>
		public void CheckException(Exception exception)
		{
			for (var ex = exception; ex != null; ex = ex.InnerException)
			{
				var match = AssemblyInXmlns.Match(ex.Message);
				if (match.Success && !IsKnown(match.Groups[1].Value))
					AddAssembly(match.Groups[1].Value);
			}
		}

		public void CheckPageStructure(Page page)
		{
			var contentPage = page as ContentPage;
			if (contentPage != null && contentPage.Content == null)
				_recommendations.Add("The page has no content.");
		}

		public async Task Assist(IAppConnector app)
		{
			if (_recommendations.Count > 0)
				await app.DisplayAlert(SR.RecommendationsTitle, string.Join(Environment.NewLine, _recommendations), SR.AlertOkCaption);
		}

		private static bool IsKnown(string assemblyName)
		{
			return Coordinator.IsInitialized && Coordinator.Instance.GetKnownAssemblies().Any(a => a.GetName().Name == assemblyName);
		}
	}
}
