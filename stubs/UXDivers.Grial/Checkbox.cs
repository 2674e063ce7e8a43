// Stand-in for the UXDivers.Grial package (Checkbox), which NuGet does not serve here.
using System;
using Xamarin.Forms;

namespace UXDivers.Grial
{
	public class IsCheckedChangedEventArgs : EventArgs
	{
		public IsCheckedChangedEventArgs(bool isChecked)
		{
			IsChecked = isChecked;
		}

		public bool IsChecked { get; }
	}

	/// <summary>
	/// A templated view: its ControlTemplate's "Checked" and "Unchecked" parts are shown according to IsChecked.
	/// A tap toggles it.
	/// </summary>
	public class Checkbox : ContentView
	{
		public static readonly BindableProperty IsCheckedProperty =
			BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay,
				propertyChanged: (b, o, n) => ((Checkbox)b).OnIsCheckedChanged((bool)n));

		public static readonly BindableProperty CheckedBackgroundColorProperty =
			BindableProperty.Create(nameof(CheckedBackgroundColor), typeof(Color), typeof(Checkbox), Color.Default);

		public static readonly BindableProperty CheckedBorderColorProperty =
			BindableProperty.Create(nameof(CheckedBorderColor), typeof(Color), typeof(Checkbox), Color.Default);

		public static readonly BindableProperty UncheckedBackgroundColorProperty =
			BindableProperty.Create(nameof(UncheckedBackgroundColor), typeof(Color), typeof(Checkbox), Color.Default);

		public static readonly BindableProperty UncheckedBorderColorProperty =
			BindableProperty.Create(nameof(UncheckedBorderColor), typeof(Color), typeof(Checkbox), Color.Default);

		public static readonly BindableProperty IconColorProperty =
			BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(Checkbox), Color.Default);

		public static readonly BindableProperty IconFontSizeProperty =
			BindableProperty.Create(nameof(IconFontSize), typeof(double), typeof(Checkbox), -1d);

		public event EventHandler<IsCheckedChangedEventArgs> IsCheckedChanged;

		public Checkbox()
		{
			GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
		}

		public bool IsChecked
		{
			get { return (bool)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		public Color CheckedBackgroundColor
		{
			get { return (Color)GetValue(CheckedBackgroundColorProperty); }
			set { SetValue(CheckedBackgroundColorProperty, value); }
		}

		public Color CheckedBorderColor
		{
			get { return (Color)GetValue(CheckedBorderColorProperty); }
			set { SetValue(CheckedBorderColorProperty, value); }
		}

		public Color UncheckedBackgroundColor
		{
			get { return (Color)GetValue(UncheckedBackgroundColorProperty); }
			set { SetValue(UncheckedBackgroundColorProperty, value); }
		}

		public Color UncheckedBorderColor
		{
			get { return (Color)GetValue(UncheckedBorderColorProperty); }
			set { SetValue(UncheckedBorderColorProperty, value); }
		}

		public Color IconColor
		{
			get { return (Color)GetValue(IconColorProperty); }
			set { SetValue(IconColorProperty, value); }
		}

		[TypeConverter(typeof(FontSizeConverter))]
		public double IconFontSize
		{
			get { return (double)GetValue(IconFontSizeProperty); }
			set { SetValue(IconFontSizeProperty, value); }
		}

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			UpdateParts();
		}

		void OnIsCheckedChanged(bool isChecked)
		{
			UpdateParts();
			IsCheckedChanged?.Invoke(this, new IsCheckedChangedEventArgs(isChecked));
		}

		void UpdateParts()
		{
			if (GetTemplateChild("Checked") is VisualElement checkedPart)
				checkedPart.IsVisible = IsChecked;
			if (GetTemplateChild("Unchecked") is VisualElement uncheckedPart)
				uncheckedPart.IsVisible = !IsChecked;
		}
	}
}
