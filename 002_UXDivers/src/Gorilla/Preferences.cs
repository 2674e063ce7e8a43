using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// The player's settings, kept in the application's properties so they survive a restart.
	/// </summary>
	public static class Preferences
	{
		private const string PreventAutoSleepKey = "GP_PreventAutoSleep";

		public static bool PreventAutoSleep
		{
			get { return GetValue(PreventAutoSleepKey) == bool.TrueString; }
			set { SetValue(PreventAutoSleepKey, value.ToString()); }
		}

		public static string GetValue(string key)
		{
			object value;
			return Application.Current.Properties.TryGetValue(key, out value) ? value as string : null;
		}

		public static void SetValue(string key, string value)
		{
			Application.Current.Properties[key] = value;
			Application.Current.SavePropertiesAsync().Forget();
		}
	}
}
