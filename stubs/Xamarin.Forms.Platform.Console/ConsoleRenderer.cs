// Stand-in for the phone platform and its renderer (Xamarin.Forms console platform), written for this app.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Console
{
	/// <summary>One numbered thing on the screen: an input, something to tap, a list, a row, a tab or a toolbar item.</summary>
	public sealed class ScreenTarget
	{
		public int Number { get; internal set; }
		/// <summary>entry, editor, search, text, autocomplete, picker, choice, switch, checkbox, date, time, slider, stepper, button, toolbar, tap, list, row, suggestion, tab.</summary>
		public string Kind { get; internal set; }
		/// <summary>The element (Element, ToolbarItem or the tab's Page); for rows, the list view.</summary>
		public object Element { get; internal set; }
		/// <summary>x:Name (or AutomationId / StyleId) where it has one.</summary>
		public string Name { get; internal set; }
		/// <summary>The text shown for it (button text, row text, value...).</summary>
		public string Text { get; internal set; }
		/// <summary>For rows and suggestions: the item and its index in ItemsSource.</summary>
		public object Item { get; internal set; }
		public int Row { get; internal set; } = -1;
		internal Cell Cell { get; set; }
		internal int Group { get; set; } = -1;
		public override string ToString() => $"[{Number}] {Kind} {Name} {Text}".Trim();
	}

	/// <summary>What the renderer printed: the text and its numbered targets.</summary>
	public sealed class ConsoleScreen
	{
		public string Text { get; internal set; }
		public IReadOnlyList<ScreenTarget> Targets { get; internal set; }
		public Page Page { get; internal set; }
		public override string ToString() => Text;
	}

	/// <summary>
	/// The renderer: follows which pages show (Application.MainPage, the top modal page,
	/// NavigationPage.CurrentPage, FlyoutPage flyout/detail, TabbedPage.CurrentPage), sets
	/// IsPlatformEnabled on the app's pages, sends Appearing/Disappearing as that changes, and prints
	/// the shown page as text with numbered inputs and tappables.
	/// </summary>
	public class ConsoleRenderer : IDisposable
	{
		static readonly Assembly FormsAssembly = typeof(View).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> NameFields = new Dictionary<Type, FieldInfo[]>();
		static readonly string[] DisplayPaths = { "TextSearchPath", "DisplayMemberPath", "DisplayMemberName", "DisplayPath", "TextPath" };

		List<Page> _shown = new List<Page>();
		readonly HashSet<Page> _enabled = new HashSet<Page>();
		bool _syncing;

		// state of one Render
		StringBuilder _sb;
		List<ScreenTarget> _targets;
		Dictionary<object, string> _names;
		HashSet<object> _visited;

		public ConsoleRenderer(Application application)
		{
			Application = application ?? throw new ArgumentNullException(nameof(application));
			ConsolePlatform.WorkDone += Sync;
		}

		public Application Application { get; }

		/// <summary>Rows printed per list (the others are still selectable by index).</summary>
		public int MaxRows { get; set; } = 25;

		public ConsoleScreen LastScreen { get; private set; }

		public void Dispose() => ConsolePlatform.WorkDone -= Sync;

		/// <summary>The top modal page, or the MainPage.</summary>
		public Page TopPage
		{
			get
			{
				var modals = Application.NavigationProxy?.ModalStack;
				return modals != null && modals.Count > 0 ? modals[modals.Count - 1] : Application.MainPage;
			}
		}

		/// <summary>The page whose content is shown (the innermost current page; the flyout while it is presented).</summary>
		public Page CurrentPage => ShownChain().LastOrDefault();

		/// <summary>Pages that count as on screen (containers first): these have had Appearing.</summary>
		public IReadOnlyList<Page> VisiblePages => _shown;

		static Page InnerPage(Page page, bool flyoutWhenPresented)
		{
			switch (page)
			{
				case NavigationPage np: return np.CurrentPage;
				case FlyoutPage fp: return flyoutWhenPresented && fp.IsPresented && fp.Flyout != null ? fp.Flyout : fp.Detail;
				case IPageContainer<Page> container: return container.CurrentPage;
				default: return null;
			}
		}

		List<Page> ShownChain()
		{
			var chain = new List<Page>();
			for (var p = TopPage; p != null && chain.Count < 20; p = InnerPage(p, true))
				chain.Add(p);
			return chain;
		}

		static void AppearChain(Page page, List<Page> into)
		{
			if (page == null || into.Contains(page))
				return;
			into.Add(page);
			if (page is FlyoutPage fp)
				AppearChain(fp.Flyout, into);
			AppearChain(InnerPage(page, false), into);
		}

		/// <summary>Follows page changes: IsPlatformEnabled, then Disappearing for pages gone and Appearing for pages shown. Runs after each main-loop item.</summary>
		public void Sync()
		{
			if (_syncing || Application.MainPage == null)
				return;
			_syncing = true;
			try
			{
				for (int round = 0; round < 10; round++)
				{
					EnablePages();
					var now = new List<Page>();
					AppearChain(TopPage, now);
					if (now.SequenceEqual(_shown))
						break;
					var before = _shown;
					_shown = now;
					foreach (var page in Enumerable.Reverse(before).Where(p => !now.Contains(p)).ToList())
						Safe(page.SendDisappearing);
					foreach (var page in now.Where(p => !before.Contains(p)).ToList())
						Safe(page.SendAppearing);
				}
			}
			finally
			{
				_syncing = false;
			}
		}

		static void Safe(Action action)
		{
			try { action(); }
			catch (Exception ex) { ConsolePlatform.ReportError(ex); }
		}

		void EnablePages()
		{
			var all = new HashSet<Page>();
			void Walk(Page p)
			{
				if (p == null || !all.Add(p))
					return;
				foreach (var child in ((IElementController)p).LogicalChildren)
					if (child is Page cp)
						Walk(cp);
				if (p is FlyoutPage fp)
				{
					Walk(fp.Flyout);
					Walk(fp.Detail);
				}
			}
			Walk(Application.MainPage);
			var modals = Application.NavigationProxy?.ModalStack;
			if (modals != null)
				foreach (var m in modals)
					Walk(m);
			foreach (var p in all)
				if (!p.IsPlatformEnabled)
					p.IsPlatformEnabled = true;
			foreach (var p in _enabled.Where(p => !all.Contains(p)).ToList())
				p.IsPlatformEnabled = false;
			_enabled.Clear();
			_enabled.UnionWith(all);
		}

		// ---------------------------------------------------------------- printing

		/// <summary>Prints the shown page (plus the given extra lines, e.g. an open dialog) and numbers its targets.</summary>
		public ConsoleScreen Render(IEnumerable<string> extraLines = null)
		{
			Sync();
			_sb = new StringBuilder();
			_targets = new List<ScreenTarget>();
			_names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
			_visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
			var chain = ShownChain();
			var leaf = chain.LastOrDefault();
			if (leaf == null)
				_sb.AppendLine("(no page)");
			else
			{
				foreach (var p in chain)
					AddNames(p);
				RenderHeader(chain);
				if (leaf.IsBusy)
					Line(0, "(busy)");
				Walk(leaf, 0);
				HookDatePickers(leaf);
				// open popups kept in the page's named fields (e.g. attached popups) but not in its tree
				foreach (var pair in _names.ToList())
					if (pair.Key is Element e && !_visited.Contains(e) && GetBool(e, "IsOpen") == true && !(e is Page))
						Walk(e, 0);
			}
			if (extraLines != null)
				foreach (var line in extraLines)
					_sb.AppendLine(line.TrimEnd('\n'));
			LastScreen = new ConsoleScreen { Text = _sb.ToString(), Targets = _targets, Page = leaf };
			return LastScreen;
		}

		// A hidden DatePicker that the page focuses (a tapped label opens it, as on the phone) asks for the date in a prompt.
		readonly HashSet<DatePicker> _datePickers = new HashSet<DatePicker>();

		void HookDatePickers(Page page)
		{
			foreach (var dp in Descendants(page).OfType<DatePicker>().Where(d => !d.IsVisible && _datePickers.Add(d)))
				dp.FocusChangeRequested += (s, e) =>
				{
					if (!e.Focus)
						return;
					e.Result = true;
					// On a phone, focusing a DatePicker opens a native date dialog that can only
					// return a valid date. Here the date is typed instead, and only an exact
					// yyyy-MM-dd answer in the invariant culture changes dp.Date. Any other
					// answer, or a cancelled prompt whose null result fails the parse, leaves the
					// date as it was.
					var args = new PromptArguments("Fecha", "yyyy-MM-dd", "OK", "Cancelar", initialValue: dp.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
					args.Result.Task.ContinueWith(t =>
					{
						if (DateTime.TryParseExact(t.Result?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
							dp.Date = date;
					}, TaskContinuationOptions.ExecuteSynchronously);
					MessagingCenter.Send(page, Page.PromptSignalName, args);
				};
		}

		void RenderHeader(List<Page> chain)
		{
			var titles = new List<string>();
			foreach (var p in chain)
			{
				if (p is NavigationPage np)
					titles.AddRange(np.Pages.Take(Math.Max(0, np.StackDepth - 1)).Select(TitleOf));
				else if (p == chain[chain.Count - 1] || (!(p is IPageContainer<Page>) && !(p is FlyoutPage) && !string.IsNullOrEmpty(p.Title)))
					titles.Add(TitleOf(p));
				else if (!string.IsNullOrEmpty(p.Title) && !(p is NavigationPage))
					titles.Add(p.Title);
			}
			var modal = Application.NavigationProxy?.ModalStack?.Count > 0 ? "(modal) " : "";
			_sb.AppendLine($"=== {modal}{string.Join(" > ", titles.Distinct())} ===");

			// toolbar items: shown where a navigation bar is (the NavigationPage's current page and what it contains)
			var items = new List<ToolbarItem>();
			bool bar = false;
			foreach (var p in chain)
			{
				if (p is NavigationPage np)
				{
					bar = np.CurrentPage != null && NavigationPage.GetHasNavigationBar(np.CurrentPage);
					continue;
				}
				if (bar)
					items.AddRange(p.ToolbarItems);
			}
			if (items.Count > 0)
			{
				var parts = new List<string>();
				foreach (var item in items.OrderBy(i => i.Order == ToolbarItemOrder.Secondary ? 1 : 0).ThenBy(i => i.Priority))
				{
					var t = Target("toolbar", item, item.Text);
					parts.Add($"[{t.Number}] {item.Text}{(item.IsEnabled ? "" : " (disabled)")}");
				}
				_sb.AppendLine("toolbar: " + string.Join("  ", parts));
			}
			foreach (var p in chain)
			{
				if (p is FlyoutPage fp)
					_sb.AppendLine(fp.IsPresented ? $"(menu open: {TitleOf(fp.Flyout)}; 'menu' closes it)" : "(menu: 'menu' opens it)");
				if (p is TabbedPage tp)
				{
					var tabs = new List<string>();
					foreach (var tab in tp.Children)
					{
						var t = Target("tab", tab, TitleOf(tab));
						tabs.Add($"[{t.Number}] {TitleOf(tab)}{(tab == tp.CurrentPage ? " *" : "")}");
					}
					_sb.AppendLine("tabs: " + string.Join("  ", tabs));
				}
			}
			var nav = chain.OfType<NavigationPage>().LastOrDefault();
			if (nav != null && nav.StackDepth > 1)
				_sb.AppendLine("('back' returns)");
		}

		static string TitleOf(Page p)
		{
			if (p == null)
				return "";
			if (!string.IsNullOrWhiteSpace(p.Title))
				return p.Title;
			var inner = InnerPage(p, true);
			return inner != null && !string.IsNullOrWhiteSpace(inner.Title) ? inner.Title : p.GetType().Name;
		}

		ScreenTarget Target(string kind, object element, string text, object item = null, int row = -1)
		{
			var t = new ScreenTarget
			{
				Number = _targets.Count + 1,
				Kind = kind,
				Element = element,
				Name = element != null && row < 0 ? NameOf(element) : null,
				Text = text,
				Item = item,
				Row = row,
			};
			_targets.Add(t);
			return t;
		}

		void Line(int indent, string text) => _sb.Append(' ', indent * 2).AppendLine(text);

		string Head(ScreenTarget t) => $"[{t.Number}] {t.Kind}{(t.Name != null ? " " + t.Name : "")}";

		static string Q(string s) => s == null ? "\"\"" : "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\"";

		int _controlsOnly;

		void Walk(Element e, int indent)
		{
			if (e == null || !_visited.Add(e))
				return;
			if (e is VisualElement ve && !ve.IsVisible)
				return;
			if (_controlsOnly > 0 && !(e is Button) && !(e is ImageButton) && !(e is View tv && HasTap(tv)))
			{
				// inside a list-like control drawn from XF parts: only its extra buttons (load more, tokens...)
				if (e is Layout && !(e is ListView))
					foreach (var child in ChildrenOf(e))
						Walk(child, indent);
				return;
			}
			if (!(e is Page) && e.GetType().Assembly != FormsAssembly)
				AddNames(e);
			string dis = e is VisualElement v2 && !v2.IsEnabled ? " (disabled)" : "";

			var isOpen = GetBool(e, "IsOpen");
			if (isOpen.HasValue && !(e is Page))
			{
				if (!isOpen.Value)
					return;
				var pname = NameOf(e);
				Line(indent, $"-- popup{(pname != null ? " " + pname : "")} --");
				foreach (var child in ChildrenOf(e))
					Walk(child, indent + 1);
				return;
			}
			if (!(e is Page) && GetBool(e, "IsBusy") == true)
				Line(indent, "(busy)");

			switch (e)
			{
				case Label label:
				{
					var text = LabelText(label);
					if (HasTap(label))
						Line(indent, $"{Head(Target("tap", label, text))}: {Q(text)}{dis}");
					else if (!string.IsNullOrWhiteSpace(text))
						Line(indent, text.Replace("\r", "").Replace("\n", "\n" + new string(' ', indent * 2)));
					return;
				}
				case Entry entry:
				{
					var t = Target("entry", entry, entry.Text);
					var shown = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text;
					Line(indent, $"{Head(t)}: {Q(shown)}{Placeholder(entry.Placeholder, entry.Text)}{(entry.IsReadOnly ? " (read-only)" : "")}{dis}");
					return;
				}
				case Editor editor:
				{
					var t = Target("editor", editor, editor.Text);
					Line(indent, $"{Head(t)}: {Q(editor.Text)}{Placeholder(editor.Placeholder, editor.Text)}{(editor.IsReadOnly ? " (read-only)" : "")}{dis}");
					return;
				}
				case SearchBar search:
				{
					var t = Target("search", search, search.Text);
					Line(indent, $"{Head(t)}: {Q(search.Text)}{Placeholder(search.Placeholder, search.Text)}{dis}");
					return;
				}
				case Picker picker:
				{
					var items = picker.Items.ToList();
					var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : null;
					var t = Target("picker", picker, selected);
					var title = string.IsNullOrEmpty(picker.Title) ? "" : $" ({picker.Title})";
					Line(indent, $"{Head(t)}: {(selected == null ? "(none)" : Q(selected))}{title}{dis} {Choices(items)}");
					return;
				}
				case Switch sw:
					Line(indent, $"{Head(Target("switch", sw, sw.IsToggled ? "on" : "off"))}: {(sw.IsToggled ? "on" : "off")}{dis}");
					return;
				case CheckBox cb:
					Line(indent, $"{Head(Target("checkbox", cb, cb.IsChecked ? "on" : "off"))}: {(cb.IsChecked ? "on" : "off")}{dis}");
					return;
				case DatePicker dp:
				{
					var text = dp.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
					Line(indent, $"{Head(Target("date", dp, text))}: {text}{dis}");
					return;
				}
				case TimePicker tp:
				{
					var text = tp.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
					Line(indent, $"{Head(Target("time", tp, text))}: {text}{dis}");
					return;
				}
				case Slider slider:
				{
					var text = slider.Value.ToString(CultureInfo.InvariantCulture);
					Line(indent, $"{Head(Target("slider", slider, text))}: {text} ({slider.Minimum.ToString(CultureInfo.InvariantCulture)}..{slider.Maximum.ToString(CultureInfo.InvariantCulture)}){dis}");
					return;
				}
				case Stepper stepper:
				{
					var text = stepper.Value.ToString(CultureInfo.InvariantCulture);
					Line(indent, $"{Head(Target("stepper", stepper, text))}: {text}{dis}");
					return;
				}
				case Button button:
					Line(indent, $"{Head(Target("button", button, button.Text))}: {Q(button.Text)}{dis}");
					return;
				case ImageButton ib:
					Line(indent, $"{Head(Target("button", ib, SourceText(ib.Source)))}: image {SourceText(ib.Source)}{dis}");
					return;
				case ActivityIndicator ai:
					if (ai.IsRunning)
						Line(indent, "(working...)");
					return;
				case ProgressBar pb:
					Line(indent, $"progress {Math.Round(pb.Progress * 100)}%");
					return;
				case WebView web:
					Line(indent, "(web page: " + (web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? "html, " + (html.Html?.Length ?? 0) + " chars" : "none") + ")");
					return;
				case ListView lv:
					RenderListView(lv, indent, dis);
					return;
				case ItemsView iv:
					RenderItems(iv, iv.ItemsSource, "list", indent, dis);
					return;
				case Page _:
					break;
				case Image _:
				case BoxView _:
					if (e is View iv2 && HasTap(iv2))
						Line(indent, $"{Head(Target("tap", e, NameOf(e)))}: image{dis}");
					return;
			}

			// controls from other assemblies (and XF types not listed above), by what they expose
			if (e.GetType().Assembly != FormsAssembly && !(e is Page) && RenderGeneric(e, indent, dis))
				return;

			var children = ChildrenOf(e);
			if (e is View view && HasTap(view))
			{
				var summary = Summary(e);
				Line(indent, $"{Head(Target("tap", view, summary))}: {Q(summary)}{dis}");
				indent++;
			}
			foreach (var child in children)
				Walk(child, indent);
		}

		bool RenderGeneric(Element e, int indent, string dis)
		{
			var type = e.GetType();
			var textProp = type.GetProperty("Text", typeof(string));
			var text = textProp?.GetValue(e) as string;
			var source = type.GetProperty("ItemsSource")?.GetValue(e) as IEnumerable;
			var hasItems = type.GetProperty("ItemsSource") != null;
			if (type.GetEvent("Clicked") != null || (type.GetProperty("Command")?.PropertyType == typeof(System.Windows.Input.ICommand) && !hasItems && !(e is Layout)))
			{
				if (string.IsNullOrEmpty(text))
					text = Summary(e);
				Line(indent, $"{Head(Target("button", e, text))}: {Q(text)}{dis}");
				return true;
			}
			if (hasItems)
			{
				if (textProp != null && textProp.CanWrite)
					RenderAutoComplete(e, source, text, indent, dis);
				else if (type.GetProperty("SelectedIndex", typeof(int))?.CanWrite == true && type.GetProperty("Columns") == null)
				{
					var items = Items(source).Select(i => RowText(e, i)).ToList();
					var index = (int)type.GetProperty("SelectedIndex").GetValue(e);
					var selected = index >= 0 && index < items.Count ? items[index] : null;
					Line(indent, $"{Head(Target("choice", e, selected))}: {(selected == null ? "(none)" : Q(selected))}{dis} {Choices(items)}");
				}
				else
					RenderItems(e, source, type.GetProperty("Columns") != null ? "grid" : "list", indent, dis);
				_controlsOnly++;
				try
				{
					foreach (var child in ChildrenOf(e))
						Walk(child, indent + 1);
				}
				finally
				{
					_controlsOnly--;
				}
				return true;
			}
			if (textProp != null && textProp.CanWrite)
			{
				var placeholder = (type.GetProperty("Placeholder") ?? type.GetProperty("Watermark"))?.GetValue(e) as string;
				Line(indent, $"{Head(Target("text", e, text))}: {Q(text)}{Placeholder(placeholder, text)}{dis}");
				return true;
			}
			foreach (var name in new[] { "IsToggled", "IsChecked" })
			{
				var p = type.GetProperty(name, typeof(bool));
				if (p != null && p.CanWrite)
				{
					var on = (bool)p.GetValue(e) ? "on" : "off";
					Line(indent, $"{Head(Target("switch", e, on))}: {on}{dis}");
					return true;
				}
			}
			var dateProp = type.GetProperty("Date", typeof(DateTime)) ?? type.GetProperty("SelectedDate", typeof(DateTime?));
			if (dateProp != null && dateProp.CanWrite)
			{
				var value = dateProp.GetValue(e) is DateTime d ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "(none)";
				Line(indent, $"{Head(Target("date", e, value))}: {value}{dis}");
				return true;
			}
			return false;
		}

		void RenderAutoComplete(Element e, IEnumerable source, string text, int indent, string dis)
		{
			var type = e.GetType();
			var placeholder = (type.GetProperty("Watermark") ?? type.GetProperty("Placeholder"))?.GetValue(e) as string;
			var items = Items(source);
			Line(indent, $"{Head(Target("autocomplete", e, text))}: {Q(text)}{Placeholder(placeholder, text)}{dis} ({items.Count} suggestions)");
			var matches = new List<(int, object, string)>();
			var dropDown = Descendants(e).OfType<ListView>().FirstOrDefault();
			if (dropDown != null)
			{
				// the control's own suggestion list: what it shows is what the user can pick
				if (dropDown.IsVisible)
					foreach (var item in Items(dropDown.ItemsSource).Take(10))
						matches.Add((items.IndexOf(item), item, RowText(e, item)));
			}
			else
			{
				if (string.IsNullOrEmpty(text))
					return;
				for (int i = 0; i < items.Count && matches.Count < 10; i++)
				{
					var rowText = RowText(e, items[i]);
					if (rowText.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
						matches.Add((i, items[i], rowText));
				}
				if (matches.Count == 1 && string.Equals(matches[0].Item3, text, StringComparison.OrdinalIgnoreCase))
					return; // chosen
			}
			foreach (var (i, item, rowText) in matches)
			{
				var t = Target("suggestion", e, rowText, item, i);
				Line(indent + 1, $"[{t.Number}] {rowText}");
			}
		}

		void RenderListView(ListView lv, int indent, string dis)
		{
			var items = Items(lv.ItemsSource);
			var t = Target("list", lv, $"{items.Count} rows");
			Line(indent, $"{Head(t)}: {items.Count} rows{dis}");
			if (lv.Header is string hs)
				Line(indent + 1, hs);
			else if (lv.HeaderElement != null)
				Walk(lv.HeaderElement, indent + 1);
			if (lv.IsGroupingEnabled)
			{
				// grouped: each group's items, numbered in order
				int g = 0, shown = 0;
				foreach (var group in items)
				{
					Line(indent + 1, $"-- {ItemText(group)} --");
					int r = 0;
					foreach (var item in Items(group as IEnumerable))
					{
						if (shown++ < MaxRows)
						{
							var row = Target("row", lv, RowText(lv, item), item, r);
							row.Group = g;
							Line(indent + 1, $"[{row.Number}] {g}.{r}: {row.Text}{(Equals(lv.SelectedItem, item) ? " *" : "")}");
						}
						r++;
					}
					g++;
				}
			}
			else
			{
				var templated = lv.TemplatedItems;
				for (int i = 0; i < items.Count && i < MaxRows; i++)
				{
					Cell cell = null;
					try { cell = templated[i]; } catch { }
					var text = cell != null ? CellText(cell) : RowText(lv, items[i]);
					if (string.IsNullOrWhiteSpace(text))
						text = ItemText(items[i]);
					var row = Target("row", lv, text, items[i], i);
					row.Cell = cell;
					Line(indent + 1, $"[{row.Number}] {i}: {text}{(Equals(lv.SelectedItem, items[i]) && lv.SelectedItem != null ? " *" : "")}");
				}
				if (items.Count > MaxRows)
					Line(indent + 1, $"... {items.Count - MaxRows} more rows (select {t.Number} <row>)");
			}
			if (lv.Footer is string fs)
				Line(indent + 1, fs);
			else if (lv.FooterElement != null)
				Walk(lv.FooterElement, indent + 1);
		}

		void RenderItems(Element view, IEnumerable source, string kind, int indent, string dis)
		{
			var items = Items(source);
			var t = Target(kind, view, $"{items.Count} rows");
			Line(indent, $"{Head(t)}: {items.Count} rows{dis}");
			var columns = Columns(view);
			if (columns.Count > 0)
				Line(indent + 1, "columns: " + string.Join(" | ", columns.Select(c => c.Header)));
			var selected = view.GetType().GetProperty("SelectedItem")?.GetValue(view);
			for (int i = 0; i < items.Count && i < MaxRows; i++)
			{
				var text = RowText(view, items[i]);
				var row = Target("row", view, text, items[i], i);
				Line(indent + 1, $"[{row.Number}] {i}: {text}{(selected != null && Equals(selected, items[i]) ? " *" : "")}");
			}
			if (items.Count > MaxRows)
				Line(indent + 1, $"... {items.Count - MaxRows} more rows (select {t.Number} <row>)");
		}

		static string Placeholder(string placeholder, string text) =>
			string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(placeholder) ? $" ({placeholder})" : "";

		string Choices(IList<string> items)
		{
			var shown = items.Take(MaxRows).Select((s, i) => $"{i} {s}");
			return "{" + string.Join(" | ", shown) + (items.Count > MaxRows ? $" | ... {items.Count - MaxRows} more" : "") + "}";
		}

		static string SourceText(ImageSource source) => source is FileImageSource f ? f.File : source?.ToString() ?? "";

		internal static List<object> Items(IEnumerable source) => source == null ? new List<object>() : source.Cast<object>().ToList();

		internal static string LabelText(Label label) =>
			label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

		static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

		internal static IEnumerable<Element> ChildrenOf(Element e)
		{
			var logical = ((IElementController)e).LogicalChildren;
			if (logical.Count > 0)
				return logical.ToList();
			if (e.GetType().GetProperty("Content")?.GetValue(e) is Element content)
				return new[] { content };
			return Array.Empty<Element>();
		}

		internal static IEnumerable<Element> Descendants(Element e)
		{
			foreach (var child in ChildrenOf(e))
			{
				yield return child;
				foreach (var d in Descendants(child))
					yield return d;
			}
		}

		internal static bool? GetBool(object o, string name)
		{
			var p = o.GetType().GetProperty(name, typeof(bool));
			return p != null && p.GetIndexParameters().Length == 0 ? (bool?)p.GetValue(o) : null;
		}

		// ---------------------------------------------------------------- rows and texts

		/// <summary>The text of an item as the view would show it: its item template, display path, grid columns, or the item itself.</summary>
		internal string RowText(Element view, object item)
		{
			var type = view.GetType();
			foreach (var name in DisplayPaths)
			{
				if (type.GetProperty(name)?.GetValue(view) is string path && path.Length > 0)
					return ItemText(PathValue(item, path));
			}
			var columns = Columns(view);
			if (columns.Count > 0)
				return string.Join(" | ", columns.Select(c => ItemText(PathValue(item, c.Path))));
			var template = type.GetProperties().Where(p => typeof(DataTemplate).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0)
				.OrderBy(p => p.Name == "ItemTemplate" ? 0 : p.Name.Contains("Item") ? 1 : 2)
				.Select(p => p.GetValue(view) as DataTemplate).FirstOrDefault(t => t != null);
			if (template != null)
			{
				try
				{
					if (template is DataTemplateSelector selector)
						template = selector.SelectTemplate(item, view);
					var content = template.CreateContent();
					string text = null;
					if (content is Cell cell)
					{
						cell.BindingContext = item;
						text = CellText(cell);
					}
					else if (content is View v)
					{
						v.BindingContext = item;
						text = TextsOf(v);
					}
					if (!string.IsNullOrWhiteSpace(text))
						return text;
				}
				catch (Exception)
				{
					// a template that cannot be built here: show the item itself
				}
			}
			return ItemText(item);
		}

		static List<(string Header, string Path)> Columns(Element view)
		{
			var list = new List<(string, string)>();
			if (view.GetType().GetProperty("Columns")?.GetValue(view) is IEnumerable columns)
			{
				foreach (var c in columns)
				{
					if (c == null)
						continue;
					var path = c.GetType().GetProperty("PropertyName")?.GetValue(c) as string;
					if (string.IsNullOrEmpty(path))
						continue;
					var header = c.GetType().GetProperty("HeaderText")?.GetValue(c) as string;
					list.Add((string.IsNullOrEmpty(header) ? path : header, path));
				}
			}
			return list;
		}

		internal static object PathValue(object item, string path)
		{
			foreach (var part in path.Split('.'))
			{
				if (item == null)
					return null;
				var p = item.GetType().GetProperty(part);
				if (p == null)
					return item is IDictionary d ? d[part] : item is IDictionary<string, object> g && g.TryGetValue(part, out var v) ? v : null;
				item = p.GetValue(item);
			}
			return item;
		}

		static bool IsSimple(Type t)
		{
			t = Nullable.GetUnderlyingType(t) ?? t;
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid);
		}

		/// <summary>An item with no template: itself when simple or when it overrides ToString, else its first few simple properties.</summary>
		internal static string ItemText(object item)
		{
			switch (item)
			{
				case null: return "(null)";
				case DateTime d: return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
				case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
			}
			var type = item.GetType();
			if (IsSimple(type) || type.GetMethod("ToString", Type.EmptyTypes)?.DeclaringType != typeof(object))
				return item.ToString();
			var parts = new List<string>();
			foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (parts.Count >= 4 || p.GetIndexParameters().Length > 0 || !IsSimple(p.PropertyType))
					continue;
				object value;
				try { value = p.GetValue(item); } catch { continue; }
				if (value == null || (value is string s && s.Length == 0))
					continue;
				parts.Add($"{p.Name}={ItemText(value)}");
			}
			return parts.Count > 0 ? string.Join(", ", parts) : type.Name;
		}

		internal static string CellText(Cell cell)
		{
			switch (cell)
			{
				case TextCell tc: return string.IsNullOrEmpty(tc.Detail) ? tc.Text : $"{tc.Text} - {tc.Detail}";
				case EntryCell ec: return $"{ec.Label}: {ec.Text}";
				case SwitchCell sc: return $"{sc.Text}: {(sc.On ? "on" : "off")}";
				case ViewCell vc: return vc.View == null ? "" : TextsOf(vc.View);
				default: return "";
			}
		}

		/// <summary>The visible texts inside an element, joined with " | " (row templates, tappable areas).</summary>
		internal static string TextsOf(Element root)
		{
			var parts = new List<string>();
			void Collect(Element e, int depth)
			{
				if (e == null || depth > 30 || (e is VisualElement ve && !ve.IsVisible))
					return;
				string text = null;
				switch (e)
				{
					case Label l: text = LabelText(l); break;
					case Entry en: text = en.Text; break;
					case Editor ed: text = ed.Text; break;
					case Button b: text = b.Text; break;
					case Switch sw: text = sw.IsToggled ? "on" : "off"; break;
					case CheckBox cb: text = cb.IsChecked ? "[x]" : "[ ]"; break;
					case DatePicker dp: text = dp.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); break;
					case Picker pk: text = pk.SelectedItem?.ToString() ?? (pk.SelectedIndex >= 0 && pk.SelectedIndex < pk.Items.Count ? pk.Items[pk.SelectedIndex] : null); break;
					default:
						if (e.GetType().Assembly != FormsAssembly && e.GetType().GetProperty("Text", typeof(string)) is PropertyInfo tp)
							text = tp.GetValue(e) as string;
						break;
				}
				if (!string.IsNullOrWhiteSpace(text))
				{
					parts.Add(text.Replace("\r", "").Replace("\n", " "));
					if (!(e is Layout))
						return;
				}
				foreach (var child in ChildrenOf(e))
					Collect(child, depth + 1);
			}
			Collect(root, 0);
			return string.Join(" | ", parts);
		}

		string Summary(Element e)
		{
			var s = TextsOf(e);
			if (string.IsNullOrEmpty(s))
				s = NameOf(e) ?? e.GetType().Name;
			return s.Length > 80 ? s.Substring(0, 77) + "..." : s;
		}

		// ---------------------------------------------------------------- names

		void AddNames(object owner)
		{
			if (owner == null)
				return;
			foreach (var field in FieldsOf(owner.GetType()))
			{
				object value;
				try { value = field.GetValue(owner); } catch { continue; }
				if (value != null && !_names.ContainsKey(value))
					_names[value] = field.Name;
			}
		}

		static FieldInfo[] FieldsOf(Type type)
		{
			lock (NameFields)
			{
				if (NameFields.TryGetValue(type, out var fields))
					return fields;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t.Assembly != FormsAssembly && t != typeof(object); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
						.Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.StartsWith("<", StringComparison.Ordinal)));
				return NameFields[type] = list.ToArray();
			}
		}

		string NameOf(object o)
		{
			if (o != null && _names != null && _names.TryGetValue(o, out var name))
				return name;
			if (o is Element e)
			{
				if (!string.IsNullOrEmpty(e.AutomationId))
					return e.AutomationId;
				if (!string.IsNullOrEmpty(e.StyleId) && e.StyleId != e.GetType().FullName)
					return e.StyleId;
			}
			return null;
		}
	}
}
