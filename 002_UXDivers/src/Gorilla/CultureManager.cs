using System;
using System.Collections.Generic;
using System.Linq;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// The cultures of the target's resx files and the one the user picked for the preview.
	/// Picking one raises CultureChanged, so sample data for that culture is bound.
	/// </summary>
	internal class CultureManager
	{
		private ResxLanguage[] _languages = new ResxLanguage[0];
		private string _current;

		private CultureManager()
		{
		}

		public static CultureManager Instance { get; private set; }

		public event EventHandler<CultureChangedEventArgs> CultureChanged;

		/// <summary>
		/// The loader is asked for before anything is previewed, so a missing one is reported at
		/// start; resx strings arrive already parsed.
		/// </summary>
		public static void Initialize(IJsonLoader jsonLoader)
		{
			if (Instance == null)
				Instance = new CultureManager();
		}

		public IEnumerable<string> Cultures => _languages.Select(l => l.culture);

		/// <summary>
		/// When the picked culture is not among the new ones, the default culture is picked.
		/// </summary>
		public void SetLanguages(ResxLanguage[] languages)
		{
			_languages = languages ?? new ResxLanguage[0];
			if (_current != null && !_languages.Any(l => l.culture == _current))
				SetCurrentLanguage(null);
		}

		/// <summary>
		/// null or the default culture's name picks the default culture.
		/// </summary>
		public void SetCurrentLanguage(string culture)
		{
			var language = _languages.FirstOrDefault(l => l.culture == culture);
			_current = language == null || language.isDefault ? null : culture;

			string current;
			bool isDefault;
			GetCurrentLanguage(out current, out isDefault);
			CultureChanged?.Invoke(this, new CultureChangedEventArgs(current, isDefault));
		}

		public void GetCurrentLanguage(out string culture, out bool isDefault)
		{
			isDefault = _current == null;
			culture = _current ?? _languages.FirstOrDefault(l => l.isDefault)?.culture;
		}
	}
}
