// Device stand-in: the phone's screen: what it shows, and the user's taps, typing and picks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FFImageLoading.Forms;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace Device
{
    /// <summary>
    /// One look at the current page: its visible controls (x:Name is their StyleId) and the rows of its
    /// lists, built from the item templates as a list renderer does.
    /// </summary>
    sealed class Screen
    {
        readonly Page page;
        readonly List<Element> elements = new List<Element>();
        readonly Dictionary<Cell, int> rows = new Dictionary<Cell, int>();

        public Screen(Page page)
        {
            this.page = page;
            Walk(page);
        }

        void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            elements.Add(element);
            if (element is Xamarin.Forms.ListView list)
            {
                var index = 0;
                // Every item gets a cell here, so rows far down the list are shown and can be
                // tapped; a real Android list creates cells only for the rows in view.
                foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                {
                    rows[cell] = index++;
                    Walk(cell);
                }
                return;
            }
            if (element is TabControl tabs)
                elements.AddRange(tabs.Tabs);
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child);
        }

        public string Show()
        {
            var text = new StringBuilder($"screen: {Phone.Describe(page)}");
            var toolbar = ToolbarItems().ToList();
            if (toolbar.Count > 0)
                text.Append("\n  toolbar:" + string.Concat(toolbar.Select(t => $" [{t.Text}]")));
            foreach (var element in elements)
            {
                var line = Line(element);
                if (line == null)
                    continue;
                text.Append((Ancestors(element).Any(a => a is Cell) ? "\n      " : "\n  ") + line);
            }
            return text.ToString();
        }

        /// <summary>One line for a control, or null for layout that shows nothing by itself.</summary>
        string Line(Element element)
        {
            var name = string.IsNullOrEmpty(element.StyleId) ? "" : " " + element.StyleId;
            var tap = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? " (tap)" : "";
            var disabled = element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    var labelText = Text(label);
                    return string.IsNullOrEmpty(labelText) && name == "" && tap == "" ? null : $"label{name}: {labelText}{tap}";
                case Button button:
                    return $"button{name}: [{Glyphs(button.Text)}]{(string.IsNullOrEmpty(button.Text) ? " " + Source(button.ImageSource) : "")}{disabled}";
                case ImageButton imageButton:
                    return $"image button{name}: {Source(imageButton.Source)}{disabled}";
                case Entry entry:
                    return $"entry{name}: \"{entry.Text}\"{Placeholder(entry.Placeholder)}{disabled}";
                case Editor editor:
                    return $"editor{name}: \"{editor.Text}\"{Placeholder(editor.Placeholder)}{disabled}";
                case SearchBar searchBar:
                    return $"search{name}: \"{searchBar.Text}\"{Placeholder(searchBar.Placeholder)}{disabled}";
                case Picker picker:
                    return $"picker{name}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")")} [{string.Join(" | ", picker.Items)}]{disabled}";
                case DatePicker datePicker:
                    return $"date{name}: {datePicker.Date:yyyy-MM-dd}{disabled}";
                case TimePicker timePicker:
                    return $"time{name}: {timePicker.Time:hh\\:mm}{disabled}";
                case Switch toggle:
                    return $"switch{name}: {(toggle.IsToggled ? "on" : "off")}{disabled}";
                case CheckBox checkBox:
                    return $"checkbox{name}: {(checkBox.IsChecked ? "on" : "off")}{disabled}";
                case Checkbox checkbox:
                    return $"checkbox{name}: {(checkbox.IsChecked ? "on" : "off")}{tap}";
                case Image image:
                    return $"image{name}: {Source(image.Source)}{tap}";
                case CachedImage cachedImage:
                    return $"image{name}: {Source(cachedImage.Source)}{tap}";
                case WebView web:
                    return $"web{name}: {(web.Source as UrlWebViewSource)?.Url}";
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? $"activity{name}: running" : null;
                case Xamarin.Forms.ListView list:
                    return $"list{name}: {rows.Keys.Count(c => c.Parent == list)} rows{(list.IsRefreshing ? " (refreshing)" : "")}";
                case TextCell cell:
                    return $"[{rows[cell]}] {cell.Text}{(string.IsNullOrEmpty(cell.Detail) ? "" : " | " + cell.Detail)}";
                case Cell cell:
                    return $"[{rows[cell]}]";
                case TabControl tabs:
                    return $"tabs{name}:" + string.Concat(tabs.Tabs.Select(t => t == tabs.SelectedTab ? $" *[{t.Text}]*" : $" [{t.Text}]"));
                case Map map:
                    var region = map.VisibleRegion;
                    return $"map{name}:" + (region == null ? "" : string.Format(CultureInfo.InvariantCulture, " region {0:0.#####},{1:0.#####} {2:0}m", region.Center.Latitude, region.Center.Longitude, region.Radius.Meters)) +
                        string.Concat(map.Pins.Select(p => string.Format(CultureInfo.InvariantCulture, " pin \"{0}\" {1:0.#####},{2:0.#####};", p.Label, p.Position.Latitude, p.Position.Longitude))) +
                        string.Concat(map.Polylines.Select(l => $" polyline {l.Positions.Count} points;"));
                case View other when name != "" && tap != "":
                    return $"{other.GetType().Name.ToLowerInvariant()}{name}{tap}";
                default:
                    return null;
            }
        }

        static string Placeholder(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : $" ({placeholder})";

        static string Text(Label label) => Glyphs(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);

        /// <summary>Icon-font glyphs (private use characters) are written as \uXXXX.</summary>
        static string Glyphs(string text) => string.Concat((text ?? "").Select(c => c >= '\ue000' && c <= '\uf8ff' ? $"\\u{(int)c:x4}" : c.ToString()));

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case FontImageSource font: return font.Glyph;
                case null: return "";
                default: return source.GetType().Name;
            }
        }

        static IEnumerable<Element> Ancestors(Element element)
        {
            for (var e = element.Parent; e != null; e = e.Parent)
                yield return e;
        }

        IEnumerable<ToolbarItem> ToolbarItems()
        {
            var items = page.ToolbarItems.AsEnumerable();
            foreach (var parent in Ancestors(page).OfType<Page>())
                items = items.Concat(parent.ToolbarItems);
            return items;
        }

        /// <summary>What a control shows, for finding it by its text.</summary>
        static string Caption(object element)
        {
            switch (element)
            {
                case Label label: return Text(label);
                case Button button: return Glyphs(button.Text);
                case TabItem tab: return tab.Text;
                case ToolbarItem item: return item.Text;
                case Entry entry: return entry.Placeholder;
                case Editor editor: return editor.Placeholder;
                case SearchBar searchBar: return searchBar.Placeholder;
                case Picker picker: return picker.Title;
                case TextCell cell: return cell.Text;
                default: return null;
            }
        }

        /// <summary>The visible control with that x:Name, else with that text, else whose text contains it.</summary>
        T Find<T>(string nameOrText, Func<T, bool> usable = null) where T : class
        {
            var candidates = elements.Cast<object>().Concat(ToolbarItems()).OfType<T>().Where(e => usable == null || usable(e)).ToList();
            return candidates.FirstOrDefault(e => e is Element el && el.StyleId == nameOrText)
                ?? candidates.FirstOrDefault(e => string.Equals(Caption(e)?.Trim(), nameOrText, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(e => Caption(e)?.IndexOf(nameOrText, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ScreenException($"not on the screen: {nameOrText}");
        }

        public void Tap(string nameOrText)
        {
            var target = Find<object>(nameOrText, e => e is Button || e is ImageButton || e is ToolbarItem || e is TabItem || Caption(e) != null || TapTarget(e) != null);
            switch (target)
            {
                case VisualElement visual when !visual.IsEnabled:
                    throw new ScreenException($"disabled: {nameOrText}");
                // Only Clicked is raised; a real touch on Android also raises Pressed and Released
                // around it.
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendClicked();
                    return;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    return;
                case TabItem tab:
                    tab.SendTapped();
                    return;
            }
            var view = TapTarget(target);
            if (view != null)
            {
                foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    recognizer.SendTapped(view);
                return;
            }
            var cell = Ancestors((Element)target).OfType<Cell>().FirstOrDefault();
            if (cell == null)
                throw new ScreenException($"nothing happens on tapping {nameOrText}");
            TapRow((Xamarin.Forms.ListView)cell.Parent, cell);
        }

        /// <summary>The view that a tap on the element lands on: itself or its nearest ancestor with a tap recognizer.</summary>
        static View TapTarget(object element) => (element as Element) == null ? null :
            new[] { (Element)element }.Concat(Ancestors((Element)element)).TakeWhile(e => !(e is Page) && !(e is Cell))
                .OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        public void Type(string name, string text)
        {
            var input = Find<InputView>(name);
            if (!input.IsEnabled)
                throw new ScreenException($"disabled: {name}");
            input.Focus();
            // One assignment raises a single TextChanged with the whole text, whereas typing on a
            // keyboard raises one per character.
            input.Text = text;
        }

        public void Pick(string name, string value)
        {
            var control = Find<View>(name, e => e is Picker || e is DatePicker || e is TimePicker);
            switch (control)
            {
                case Picker picker:
                    var index = picker.Items.ToList().FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                        throw new ScreenException($"no item {value} in {name}");
                    // Set directly, with no dialog opened as Android's picker does.
                    picker.SelectedIndex = index;
                    break;
                case DatePicker datePicker:
                    datePicker.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                case TimePicker timePicker:
                    timePicker.Time = TimeSpan.ParseExact(value, "hh\\:mm", CultureInfo.InvariantCulture);
                    break;
            }
        }

        public void Check(string name, bool on)
        {
            switch (Find<View>(name, e => e is Switch || e is CheckBox || e is Checkbox))
            {
                case Switch toggle:
                    toggle.IsToggled = on;
                    break;
                case CheckBox checkBox:
                    checkBox.IsChecked = on;
                    break;
                case Checkbox checkbox:
                    checkbox.IsChecked = on;
                    break;
            }
        }

        /// <summary>The list is found by its x:Name; a list without one (shown as "list:") by any other word, e.g. "list".</summary>
        public void Select(string listName, string row)
        {
            var lists = elements.OfType<Xamarin.Forms.ListView>().ToList();
            var list = lists.FirstOrDefault(l => l.StyleId == listName) ?? lists.FirstOrDefault(l => string.IsNullOrEmpty(l.StyleId))
                ?? throw new ScreenException($"not on the screen: {listName}");
            var cells = rows.Keys.Where(c => c.Parent == list).ToList();
            var cell = int.TryParse(row, out var index) && index >= 0 && index < cells.Count ? cells[index]
                : cells.FirstOrDefault(c => elements.Where(e => e == c || Ancestors(e).Contains(c)).Any(e => string.Equals(Caption(e)?.Trim(), row, StringComparison.OrdinalIgnoreCase)))
                ?? cells.FirstOrDefault(c => elements.Where(e => e == c || Ancestors(e).Contains(c)).Any(e => Caption(e)?.IndexOf(row, StringComparison.OrdinalIgnoreCase) >= 0))
                ?? throw new ScreenException($"no row {row} in {listName}");
            TapRow(list, cell);
        }

        /// <summary>A tap on a row: the list selects its item (ItemSelected) and raises ItemTapped.</summary>
        void TapRow(Xamarin.Forms.ListView list, Cell cell)
        {
            if (!list.IsEnabled || !cell.IsEnabled)
                throw new ScreenException("disabled row");
            list.NotifyRowTapped(rows[cell], cell);
        }

        public void Refresh(string listName)
        {
            var list = Find<Xamarin.Forms.ListView>(listName);
            list.IsRefreshing = true;
            ((IListViewController)list).SendRefreshing();
        }
    }
}
