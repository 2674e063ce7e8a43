// Stand-in for the UXDivers.Grial package (validator behaviors), which NuGet does not serve here.
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace UXDivers.Grial
{
	/// <summary>
	/// IsValid follows the Entry's text as it changes; it is true until the text first changes.
	/// </summary>
	public abstract class EntryValidatorBehavior : Behavior<Entry>
	{
		public static readonly BindableProperty IsValidProperty =
			BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EntryValidatorBehavior), true);

		public bool IsValid
		{
			get { return (bool)GetValue(IsValidProperty); }
			set { SetValue(IsValidProperty, value); }
		}

		protected abstract bool Validate(string text);

		protected override void OnAttachedTo(Entry entry)
		{
			base.OnAttachedTo(entry);
			entry.TextChanged += OnTextChanged;
		}

		protected override void OnDetachingFrom(Entry entry)
		{
			entry.TextChanged -= OnTextChanged;
			base.OnDetachingFrom(entry);
		}

		void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			IsValid = Validate(e.NewTextValue ?? "");
		}
	}

	public class EmailValidatorBehavior : EntryValidatorBehavior
	{
		static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

		protected override bool Validate(string text) => Email.IsMatch(text.Trim());
	}

	public class NumberValidatorBehavior : EntryValidatorBehavior
	{
		protected override bool Validate(string text) => decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out _);
	}
}
