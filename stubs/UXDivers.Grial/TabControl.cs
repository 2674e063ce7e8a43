// Stand-in for the UXDivers.Grial package (TabControl, TabItem), which NuGet does not serve here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace UXDivers.Grial
{
	public enum TabStripPlacement
	{
		Top,
		Bottom
	}

	/// <summary>
	/// Shows the selected tab's Content as its own child, so bindings, BindingContext and resources reach it.
	/// </summary>
	[ContentProperty("Tabs")]
	public class TabControl : ContentView
	{
		public static readonly BindableProperty SelectedIndexProperty =
			BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabControl), 0, BindingMode.TwoWay,
				propertyChanged: (b, o, n) => ((TabControl)b).ShowSelectedTab());

		public static readonly BindableProperty TabStripPlacementProperty =
			BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabControl), TabStripPlacement.Top);

		public static readonly BindableProperty TabStripBackgroundColorProperty =
			BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabControl), Color.Default);

		public static readonly BindableProperty TabContentBackgroundColorProperty =
			BindableProperty.Create(nameof(TabContentBackgroundColor), typeof(Color), typeof(TabControl), Color.Default);

		public static readonly BindableProperty TabContentHeightProperty =
			BindableProperty.Create(nameof(TabContentHeight), typeof(double), typeof(TabControl), -1d);

		readonly ObservableCollection<TabItem> tabs = new ObservableCollection<TabItem>();

		public TabControl()
		{
			tabs.CollectionChanged += OnTabsChanged;
		}

		public IList<TabItem> Tabs => tabs;

		public int SelectedIndex
		{
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		public TabItem SelectedTab => SelectedIndex >= 0 && SelectedIndex < tabs.Count ? tabs[SelectedIndex] : null;

		public TabStripPlacement TabStripPlacement
		{
			get { return (TabStripPlacement)GetValue(TabStripPlacementProperty); }
			set { SetValue(TabStripPlacementProperty, value); }
		}

		public Color TabStripBackgroundColor
		{
			get { return (Color)GetValue(TabStripBackgroundColorProperty); }
			set { SetValue(TabStripBackgroundColorProperty, value); }
		}

		public Color TabContentBackgroundColor
		{
			get { return (Color)GetValue(TabContentBackgroundColorProperty); }
			set { SetValue(TabContentBackgroundColorProperty, value); }
		}

		public double TabContentHeight
		{
			get { return (double)GetValue(TabContentHeightProperty); }
			set { SetValue(TabContentHeightProperty, value); }
		}

		void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (TabItem tab in e.OldItems)
					tab.Parent = null;
			if (e.NewItems != null)
				foreach (TabItem tab in e.NewItems)
					tab.Parent = this;
			ShowSelectedTab();
		}

		internal void ShowSelectedTab()
		{
			Content = SelectedTab?.Content;
			OnPropertyChanged(nameof(SelectedTab));
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			foreach (var tab in tabs)
				SetInheritedBindingContext(tab, BindingContext);
		}
	}

	[ContentProperty("Content")]
	public class TabItem : View
	{
		public static readonly BindableProperty ContentProperty =
			BindableProperty.Create(nameof(Content), typeof(View), typeof(TabItem), null,
				propertyChanged: (b, o, n) => ((TabItem)b).OnContentChanged());

		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(TabItem), null);

		public static readonly BindableProperty IconTextProperty =
			BindableProperty.Create(nameof(IconText), typeof(string), typeof(TabItem), null);

		public static readonly BindableProperty BadgeTextProperty =
			BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(TabItem), null);

		public static readonly BindableProperty FontSizeProperty =
			BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TabItem), -1d);

		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabItem), Color.Default);

		public event EventHandler Tapped;

		public View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string IconText
		{
			get { return (string)GetValue(IconTextProperty); }
			set { SetValue(IconTextProperty, value); }
		}

		public string BadgeText
		{
			get { return (string)GetValue(BadgeTextProperty); }
			set { SetValue(BadgeTextProperty, value); }
		}

		[TypeConverter(typeof(FontSizeConverter))]
		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		/// <summary>
		/// What a tap on the tab's header does: selects this tab in its TabControl, then raises Tapped.
		/// </summary>
		public void SendTapped()
		{
			if (Parent is TabControl tabControl)
				tabControl.SelectedIndex = tabControl.Tabs.IndexOf(this);
			Tapped?.Invoke(this, EventArgs.Empty);
		}

		void OnContentChanged()
		{
			if (Parent is TabControl tabControl && tabControl.SelectedTab == this)
				tabControl.ShowSelectedTab();
		}
	}
}
