// Stand-in for the phone platform and its renderer (Xamarin.Forms console platform), written for this app.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Console
{
	/// <summary>An alert, action sheet or prompt that waits for an answer (the next input line).</summary>
	public sealed class ConsoleDialog
	{
		/// <summary>alert, actionsheet or prompt.</summary>
		public string Kind { get; internal set; }
		public string Title { get; internal set; }
		public string Message { get; internal set; }
		public IReadOnlyList<string> Buttons { get; internal set; }
		/// <summary>The dialog as printed.</summary>
		public string Text { get; internal set; }
		/// <summary>The XF arguments (AlertArguments, ActionSheetArguments or PromptArguments).</summary>
		public object Arguments { get; internal set; }
		internal Action<string> Answer { get; set; }
		public override string ToString() => Text;
	}

	/// <summary>
	/// Shows an Application on the console and drives it with text commands.
	/// <code>
	/// // console head (Main):
	/// Forms.Init();                       // main thread = this thread
	/// // ... DependencyService.Register&lt;...&gt;() for the app's platform services ...
	/// var session = new ConsoleSession(new App());   // prints to Console.Out
	/// session.Run(Console.In);            // prints the screen, reads commands until quit / end of input
	///
	/// // tests, in-process:
	/// Forms.Init();
	/// using var s = ConsoleSession.Start(() => new App(), new StringWriter());
	/// s.Execute("txtUser = admin");       // by number, x:Name, AutomationId or shown text
	/// s.Answers.Enqueue("yes");           // answers the next alert / action sheet / prompt
	/// s.Execute("tap btnLogin");          // runs the main loop until idle, returns the new screen
	/// Assert.Contains("Menu", s.Screen);
	/// </code>
	/// Commands: <c>N = text</c> (entry, editor, picker item by index or text, switch on/off, date yyyy-MM-dd,
	/// time HH:mm, slider value, autocomplete text), <c>tap N</c>, <c>select N row</c>, <c>enter N</c>
	/// (the keyboard's done key), <c>back</c>, <c>menu</c>, <c>wait [seconds]</c>, <c>show</c>, <c>quit</c>.
	/// While a dialog is open the next line answers it.
	/// </summary>
	public sealed class ConsoleSession : IDisposable
	{
		readonly List<ConsoleDialog> _pending = new List<ConsoleDialog>();
		string _lastPrinted;

		public ConsoleSession(Application application, TextWriter output = null)
		{
			if (!Forms.IsInitialized)
				Forms.Init();
			Application = application ?? throw new ArgumentNullException(nameof(application));
			Output = output ?? System.Console.Out;
			Renderer = new ConsoleRenderer(application);
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => OnDialog(Alert(args)));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => OnDialog(ActionSheet(args)));
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => OnDialog(Prompt(args)));
			ConsolePlatform.IsWaitingForUser = () => _pending.Count > 0;
			ConsolePlatform.UnhandledException += OnError;
			ConsolePlatform.UriOpened += OnUri;
			ConsolePlatform.Invoke(() =>
			{
				application.SendStart();
				Renderer.Sync();
			});
			RunUntilIdle();
		}

		/// <summary>Builds the Application on the main loop (so its async work comes back to it) and starts a session on it.</summary>
		public static ConsoleSession Start(Func<Application> create, TextWriter output = null)
		{
			if (!Forms.IsInitialized)
				Forms.Init();
			return new ConsoleSession(ConsolePlatform.Invoke(create), output);
		}

		public Application Application { get; }
		public ConsoleRenderer Renderer { get; }
		public TextWriter Output { get; }

		/// <summary>The page whose content is shown.</summary>
		public Page CurrentPage => Renderer.CurrentPage;

		/// <summary>Answers for the next dialogs (alert: "1"/"si"/"yes"/accept text accepts; action sheet: number or text; prompt: the text).</summary>
		public Queue<string> Answers { get; } = new Queue<string>();

		/// <summary>Dialogs shown and not answered yet (the first is answered by the next command line).</summary>
		public IReadOnlyList<ConsoleDialog> PendingDialogs => _pending;

		/// <summary>How long a command waits for the app's async work (HTTP, database...) to end.</summary>
		public TimeSpan Timeout { get; set; } = ConsolePlatform.DefaultTimeout;

		/// <summary>Write each command ("> cmd") before its result.</summary>
		public bool Echo { get; set; } = true;

		/// <summary>After a command, print the screen only when it changed ('show' always prints).</summary>
		public bool PrintOnlyChanges { get; set; } = true;

		public bool IsQuit { get; private set; }

		/// <summary>The last rendered screen (its targets are what command numbers refer to).</summary>
		public ConsoleScreen LastScreen => Renderer.LastScreen ?? Refresh();

		/// <summary>The current screen's text (renders it anew).</summary>
		public string Screen => Refresh().Text;

		public ConsoleScreen Refresh() => ConsolePlatform.Invoke(() => Renderer.Render(_pending.Select(d => d.Text)));

		public void Dispose()
		{
			// Dialogs left open are cancelled, so the app's work awaiting them ends with this session.
			for (int i = 0; i < 10 && _pending.Count > 0; i++)
			{
				foreach (var dialog in _pending.ToList())
					dialog.Answer("");
				_pending.Clear();
				ConsolePlatform.RunUntilIdle(TimeSpan.FromSeconds(5));
			}
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
			ConsolePlatform.UnhandledException -= OnError;
			ConsolePlatform.UriOpened -= OnUri;
			ConsolePlatform.IsWaitingForUser = null;
			Renderer.Dispose();
		}

		/// <summary>Prints the screen and runs commands from <paramref name="input"/> until 'quit', Application.Quit or its end; the main loop keeps running while it waits for a line.</summary>
		public void Run(TextReader input)
		{
			if (input == System.Console.In && !System.Console.IsInputRedirected)
				Echo = false;
			Print(Refresh(), true);
			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				try
				{
					string line;
					while ((line = input.ReadLine()) != null)
					{
						lines.Add(line);
						ConsolePlatform.Wake();
					}
				}
				finally
				{
					lines.CompleteAdding();
					ConsolePlatform.Wake();
				}
			}) { IsBackground = true, Name = "console input" };
			reader.Start();
			while (!IsQuit)
			{
				ConsolePlatform.RunUntil(() => lines.Count > 0 || lines.IsCompleted || ConsolePlatform.QuitRequested, System.Threading.Timeout.InfiniteTimeSpan);
				if (ConsolePlatform.QuitRequested)
				{
					Output.WriteLine("(the app quit)");
					break;
				}
				if (lines.TryTake(out var command))
					Execute(command);
				else if (lines.IsCompleted)
				{
					Output.WriteLine("(end of input)");
					Execute("quit");
				}
			}
			Output.Flush();
		}

		/// <summary>Runs one command (or answers the open dialog), runs the main loop until idle, prints and returns the screen.</summary>
		public string Execute(string command)
		{
			command = (command ?? "").Trim();
			if (Echo)
				Output.WriteLine("> " + command);
			bool force = false;
			if (_pending.Count > 0)
			{
				var dialog = _pending[0];
				_pending.RemoveAt(0);
				dialog.Answer(command);
			}
			else
			{
				try { force = Command(command); }
				catch (Exception ex) { ConsolePlatform.ReportError(ex); }
			}
			if (!IsQuit)
				RunUntilIdle();
			var screen = Refresh();
			if (!IsQuit)
				Print(screen, force);
			return screen.Text;
		}

		bool Command(string command)
		{
			var m = Regex.Match(command, @"^(\w+)(?:\s+(.*))?$");
			var verb = m.Success ? m.Groups[1].Value.ToLowerInvariant() : "";
			var rest = m.Success ? m.Groups[2].Value.Trim() : "";
			var assign = Regex.Match(command, @"^([^\s=]+)\s*=\s?(.*)$");
			if (command.Length == 0)
				return false;
			if (assign.Success)
			{
				WithTarget(assign.Groups[1].Value, t => SetValue(t, assign.Groups[2].Value));
				return false;
			}
			switch (verb)
			{
				case "quit":
				case "exit":
					ConsolePlatform.Invoke(() => Application.SendSleep());
					IsQuit = true;
					return false;
				case "show":
					return true;
				case "back":
					ConsolePlatform.Invoke(() =>
					{
						var top = Renderer.TopPage;
						if (top == null || !top.SendBackButtonPressed())
							Output.WriteLine("(back at the root: on the phone this leaves the app)");
					});
					return false;
				case "menu":
					ConsolePlatform.Invoke(() =>
					{
						var flyout = Renderer.VisiblePages.OfType<FlyoutPage>().LastOrDefault();
						if (flyout == null)
							Output.WriteLine("(no menu here)");
						else
							flyout.IsPresented = !flyout.IsPresented;
					});
					return false;
				case "wait":
					if (double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
						ConsolePlatform.RunFor(TimeSpan.FromSeconds(seconds));
					return false;
				case "tap":
					WithTarget(rest, Tap);
					return false;
				case "enter":
					WithTarget(rest, Enter);
					return false;
				case "select":
				{
					var sm = Regex.Match(rest, @"^(\S+)\s+(.+)$");
					if (!sm.Success)
						Output.WriteLine("(use: select N row)");
					else
						WithTarget(sm.Groups[1].Value, t => SelectRow(t, sm.Groups[2].Value.Trim()));
					return false;
				}
				default:
					Output.WriteLine("?? commands: N = text | tap N | select N row | enter N | back | menu | wait [s] | show | quit");
					return false;
			}
		}

		void WithTarget(string reference, Action<ScreenTarget> action)
		{
			var target = Find(reference);
			if (target == null)
			{
				Output.WriteLine($"?? nothing numbered or named '{reference}' on the screen");
				return;
			}
			ConsolePlatform.Invoke(() =>
			{
				try { action(target); }
				catch (TargetInvocationException ex) when (ex.InnerException != null) { ConsolePlatform.ReportError(ex.InnerException); }
				catch (Exception ex) { ConsolePlatform.ReportError(ex); }
			});
		}

		/// <summary>A target of the last printed screen by number, x:Name/AutomationId, or shown text (exact, then the only one containing it).</summary>
		public ScreenTarget Find(string reference)
		{
			var targets = LastScreen.Targets;
			reference = (reference ?? "").Trim().Trim('"');
			if (int.TryParse(reference, out var n))
				return n >= 1 && n <= targets.Count ? targets[n - 1] : null;
			return targets.FirstOrDefault(t => string.Equals(t.Name, reference, StringComparison.OrdinalIgnoreCase))
				?? targets.FirstOrDefault(t => string.Equals(t.Text, reference, StringComparison.OrdinalIgnoreCase))
				?? Single(targets.Where(t => t.Text != null && t.Text.IndexOf(reference, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
		}

		static ScreenTarget Single(List<ScreenTarget> list) => list.Count == 1 ? list[0] : null;

		/// <summary>An element of the shown page by x:Name (or AutomationId), as printed on the last screen.</summary>
		public T Find<T>(string name) where T : class => Find(name)?.Element as T;

		// ---------------------------------------------------------------- actions

		bool Disabled(ScreenTarget t)
		{
			bool enabled = t.Element is VisualElement ve ? ve.IsEnabled : !(t.Element is MenuItem mi) || mi.IsEnabled;
			if (!enabled)
				Output.WriteLine($"({t.Kind} {t.Number} is disabled)");
			return !enabled;
		}

		void Tap(ScreenTarget t)
		{
			if (Disabled(t))
				return;
			switch (t.Kind)
			{
				case "button":
					if (t.Element is Button b)
						b.SendClicked();
					else if (t.Element is ImageButton ib)
						ib.SendClicked();
					else
						GenericClick((Element)t.Element);
					break;
				case "toolbar":
					((IMenuItemController)t.Element).Activate();
					break;
				case "tap":
				{
					var view = (View)t.Element;
					var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
					// When the view has only recognizers needing two or more taps, the first of
					// them is still sent, although a single tap on a phone would not trigger a
					// multi-tap recognizer.
					foreach (var g in taps.Where(g => g.NumberOfTapsRequired <= 1).DefaultIfEmpty(taps.First()))
						g.SendTapped(view);
					break;
				}
				case "row":
				case "suggestion":
					Pick(t.Element as Element, t.Item, t.Row, t.Group, t.Cell, t.Text, t.Kind == "suggestion");
					break;
				case "tab":
					if (((Page)t.Element).Parent is TabbedPage tp)
						tp.CurrentPage = (Page)t.Element;
					break;
				case "switch":
				case "checkbox":
					SetValue(t, GetBool(t.Element) == true ? "off" : "on");
					break;
				case "list":
				case "grid":
					Output.WriteLine($"(choose a row: select {t.Number} <row>, or tap the row's number)");
					break;
				case "entry":
				{
					// a tapped entry gets the focus and loses it again, as on the phone: Focused, then Unfocused
					var focus = (IVisualElementController)t.Element;
					// Both focus changes happen within this one call, so no app code runs while
					// the entry is focused; on a phone the entry stays focused until the user
					// moves elsewhere.
					focus.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
					focus.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
					break;
				}
				default:
					Output.WriteLine($"(type into it: {t.Number} = text)");
					break;
			}
		}

		void Enter(ScreenTarget t)
		{
			switch (t.Element)
			{
				case SearchBar sb:
					((ISearchBarController)sb).OnSearchButtonPressed();
					break;
				default:
					var send = t.Element.GetType().GetMethod("SendCompleted", Type.EmptyTypes);
					if (send != null)
						send.Invoke(t.Element, null);
					else
						Output.WriteLine("(nothing to complete there)");
					break;
			}
		}

		void SetValue(ScreenTarget t, string value)
		{
			if (Disabled(t))
				return;
			var e = t.Element;
			switch (t.Kind)
			{
				case "entry":
				case "editor":
				case "search":
				case "text":
				case "autocomplete":
					if (e is InputView iv && iv.IsReadOnly)
					{
						Output.WriteLine($"({t.Kind} {t.Number} is read-only)");
						return;
					}
					if (e is InputView input && input.MaxLength >= 0 && value.Length > input.MaxLength)
						value = value.Substring(0, input.MaxLength);
					// a control drawn from XF parts is typed into through its own text box, as on the phone
					var box = e is InputView ? null : ConsoleRenderer.Descendants((Element)e).OfType<InputView>().FirstOrDefault(v => v.IsVisible && v.IsEnabled);
					if (box != null)
						box.GetType().GetProperty("Text", typeof(string)).SetValue(box, value);
					else
						e.GetType().GetProperty("Text", typeof(string)).SetValue(e, value);
					break;
				case "picker":
				{
					var picker = (Picker)e;
					var index = ChoiceIndex(picker.Items.ToList(), value);
					if (index < 0)
						Output.WriteLine($"?? '{value}' is not an item of picker {t.Number}");
					else
						picker.SelectedIndex = index;
					break;
				}
				case "choice":
				{
					var items = ConsoleRenderer.Items(e.GetType().GetProperty("ItemsSource").GetValue(e) as IEnumerable);
					var index = ChoiceIndex(items.Select(i => Renderer.RowText((Element)e, i)).ToList(), value);
					if (index < 0)
						Output.WriteLine($"?? '{value}' is not an item of {t.Number}");
					else
						e.GetType().GetProperty("SelectedIndex").SetValue(e, index);
					break;
				}
				case "switch":
				case "checkbox":
				{
					var on = ParseBool(value);
					if (on == null)
					{
						Output.WriteLine("?? use on or off");
						return;
					}
					var p = e.GetType().GetProperty("IsToggled", typeof(bool)) ?? e.GetType().GetProperty("IsChecked", typeof(bool));
					p.SetValue(e, on.Value);
					break;
				}
				case "date":
				{
					if (!DateTime.TryParseExact(value, new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
					{
						Output.WriteLine("?? use a date as yyyy-MM-dd");
						return;
					}
					if (e is DatePicker dp)
						dp.Date = date;
					else
						(e.GetType().GetProperty("Date", typeof(DateTime)) ?? e.GetType().GetProperty("SelectedDate")).SetValue(e, date);
					break;
				}
				case "time":
					if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var time))
						((TimePicker)e).Time = time;
					else
						Output.WriteLine("?? use a time as HH:mm");
					break;
				case "slider":
				case "stepper":
					if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
						e.GetType().GetProperty("Value", typeof(double)).SetValue(e, number);
					else
						Output.WriteLine("?? use a number");
					break;
				case "list":
				case "grid":
					SelectRow(t, value);
					break;
				default:
					Output.WriteLine($"?? {t.Kind} {t.Number} takes no text; try: tap {t.Number}");
					break;
			}
		}

		static int ChoiceIndex(IList<string> items, string value)
		{
			for (int i = 0; i < items.Count; i++)
				if (string.Equals(items[i], value, StringComparison.OrdinalIgnoreCase))
					return i;
			if (int.TryParse(value, out var index) && index >= 0 && index < items.Count)
				return index;
			var containing = items.Select((s, i) => (s, i)).Where(x => x.s != null && x.s.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
			return containing.Count == 1 ? containing[0].i : -1;
		}

		void SelectRow(ScreenTarget t, string row)
		{
			if (t.Kind == "picker" || t.Kind == "choice")
			{
				SetValue(t, row);
				return;
			}
			var view = t.Element as Element;
			var source = view?.GetType().GetProperty("ItemsSource")?.GetValue(view) as IEnumerable;
			if (source == null)
			{
				Output.WriteLine($"?? {t.Kind} {t.Number} has no rows");
				return;
			}
			if (Disabled(t))
				return;
			var items = ConsoleRenderer.Items(source);
			if (view is ListView lv && lv.IsGroupingEnabled)
			{
				var gm = Regex.Match(row, @"^(\d+)\.(\d+)$");
				if (!gm.Success)
				{
					Output.WriteLine("?? use group.row, e.g. select N 0.2");
					return;
				}
				int g = int.Parse(gm.Groups[1].Value), r = int.Parse(gm.Groups[2].Value);
				var groupItems = g < items.Count ? ConsoleRenderer.Items(items[g] as IEnumerable) : new List<object>();
				if (r >= groupItems.Count)
				{
					Output.WriteLine($"?? no row {row}");
					return;
				}
				Pick(lv, groupItems[r], r, g, null, null, false);
				return;
			}
			int index = -1;
			if (int.TryParse(row, out var n) && n >= 0 && n < items.Count)
				index = n;
			else
			{
				var texts = items.Select(i => Renderer.RowText(view, i)).ToList();
				index = ChoiceIndex(texts, row);
			}
			if (index < 0)
			{
				Output.WriteLine($"?? no row '{row}' in {t.Kind} {t.Number} ({items.Count} rows)");
				return;
			}
			Pick(view, items[index], index, -1, null, Renderer.RowText(view, items[index]), t.Kind == "autocomplete");
		}

		/// <summary>A row tapped: ListView → ItemTapped/ItemSelected; CollectionView → SelectedItem; other views → SelectedItem/SelectedIndex and their item events.</summary>
		void Pick(Element view, object item, int row, int group, Cell cell, string text, bool suggestion)
		{
			switch (view)
			{
				case ListView lv:
					if (group >= 0)
						lv.NotifyRowTapped(group, row, cell);
					else
						lv.NotifyRowTapped(row, cell ?? lv.TemplatedItems[row]);
					return;
				case SelectableItemsView sv:
					if (sv.SelectionMode == SelectionMode.Single)
						sv.SelectedItem = item;
					else if (sv.SelectionMode == SelectionMode.Multiple)
					{
						if (sv.SelectedItems.Contains(item))
							sv.SelectedItems.Remove(item);
						else
							sv.SelectedItems.Add(item);
					}
					else
						Output.WriteLine("(this list does not select rows)");
					return;
			}
			var type = view.GetType();
			var select = type.GetMethods().FirstOrDefault(mi => (mi.Name == "SelectItem" || mi.Name == "SelectSuggestion") && mi.GetParameters().Length == 1);
			if (select != null)
			{
				select.Invoke(view, new[] { item });
				return;
			}
			// the user's gesture events, raised below unless setting the values raised them already
			var probes = new List<(EventInfo Event, EventProbe Probe, Delegate Handler)>();
			foreach (var name in new[] { "SuggestionItemSelected", "ItemTapped" })
			{
				var ev = type.GetEvent(name);
				var probe = new EventProbe();
				var handler = ev == null ? null : probe.For(ev.EventHandlerType);
				if (handler != null)
				{
					ev.AddEventHandler(view, handler);
					probes.Add((ev, probe, handler));
				}
			}
			try
			{
				var textProp = type.GetProperty("Text", typeof(string));
				if (suggestion && textProp != null && textProp.CanWrite && text != null)
					textProp.SetValue(view, text);
				var selectedItem = type.GetProperty("SelectedItem");
				var selectedIndex = type.GetProperty("SelectedIndex", typeof(int));
				if (selectedItem != null && selectedItem.CanWrite)
					selectedItem.SetValue(view, item);
				else if (selectedIndex != null && selectedIndex.CanWrite)
					selectedIndex.SetValue(view, row);
			}
			finally
			{
				foreach (var (ev, _, handler) in probes)
					ev.RemoveEventHandler(view, handler);
			}
			foreach (var (ev, probe, _) in probes)
				if (!probe.Fired)
					RaiseEvent(view, ev, item);
		}

		sealed class EventProbe
		{
			public bool Fired;
			public void On<T>(object sender, T args) => Fired = true;

			public Delegate For(Type handlerType)
			{
				var parameters = handlerType.GetMethod("Invoke")?.GetParameters();
				if (parameters == null || parameters.Length != 2 || parameters[1].ParameterType.IsByRef)
					return null;
				var method = typeof(EventProbe).GetMethod(nameof(On)).MakeGenericMethod(parameters[1].ParameterType);
				return Delegate.CreateDelegate(handlerType, this, method, false);
			}
		}

		void GenericClick(Element e)
		{
			var type = e.GetType();
			var send = type.GetMethod("SendClicked", Type.EmptyTypes);
			if (send != null)
			{
				send.Invoke(e, null);
				return;
			}
			var clicked = type.GetEvent("Clicked");
			if (clicked != null)
				RaiseEvent(e, clicked, null);
			var command = type.GetProperty("Command")?.GetValue(e) as System.Windows.Input.ICommand;
			var parameter = type.GetProperty("CommandParameter")?.GetValue(e);
			if (command != null && command.CanExecute(parameter))
				command.Execute(parameter);
		}

		/// <summary>Raises a field-like event of a control (as its platform part would) with arguments built around the item.</summary>
		void RaiseEvent(object target, EventInfo ev, object item)
		{
			FieldInfo field = null;
			for (var t = target.GetType(); t != null && field == null; t = t.BaseType)
				field = t.GetField(ev.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (!(field?.GetValue(target) is Delegate handler))
				return; // nobody listens (or not a field-like event)
			var argsType = ev.EventHandlerType.GetMethod("Invoke").GetParameters().ElementAtOrDefault(1)?.ParameterType;
			object args = null;
			if (argsType == typeof(EventArgs))
				args = EventArgs.Empty;
			else if (argsType != null)
			{
				foreach (var ctor in argsType.GetConstructors().OrderBy(c => c.GetParameters().Length == 1 ? 0 : 1))
				{
					var ps = ctor.GetParameters();
					if (ps.Length == 1 && (item == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(item)))
					{
						args = ctor.Invoke(new[] { item });
						break;
					}
					if (ps.Length == 0)
					{
						args = ctor.Invoke(null);
						foreach (var name in new[] { "DataItem", "Item", "SelectedItem", "Value" })
						{
							var p = argsType.GetProperty(name);
							if (p != null && p.CanWrite && (item == null || p.PropertyType.IsInstanceOfType(item)))
							{
								p.SetValue(args, item);
								break;
							}
						}
						break;
					}
				}
			}
			if (args == null && argsType != null)
			{
				Output.WriteLine($"(cannot build {argsType.Name} to raise {ev.Name})");
				return;
			}
			try
			{
				handler.DynamicInvoke(target, args);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ConsolePlatform.ReportError(ex.InnerException);
			}
		}

		static bool? GetBool(object e) =>
			ConsoleRenderer.GetBool(e, "IsToggled") ?? ConsoleRenderer.GetBool(e, "IsChecked");

		static bool? ParseBool(string value)
		{
			switch (value.Trim().ToLowerInvariant())
			{
				case "on": case "true": case "1": case "si": case "sí": case "s": case "yes": case "y": case "x":
					return true;
				case "off": case "false": case "0": case "no": case "n": case "":
					return false;
				default:
					return null;
			}
		}

		// ---------------------------------------------------------------- dialogs

		void OnDialog(ConsoleDialog dialog)
		{
			if (Answers.Count > 0)
			{
				var answer = Answers.Dequeue();
				Output.Write(dialog.Text);
				Output.WriteLine("> " + answer);
				dialog.Answer(answer);
			}
			else
				_pending.Add(dialog);
		}

		static void Complete(Action action) => ConsolePlatform.BeginInvokeOnMainThread(action);

		static string Head(string kind, string title) => $"-- {kind}{(string.IsNullOrEmpty(title) ? "" : ": " + title)} --\n";

		static ConsoleDialog Alert(AlertArguments a)
		{
			var buttons = new List<string>();
			if (a.Accept != null)
				buttons.Add(a.Accept);
			if (a.Cancel != null)
				buttons.Add(a.Cancel);
			var text = Head("alert", a.Title) + (string.IsNullOrEmpty(a.Message) ? "" : a.Message + "\n")
				+ "answer: " + string.Join("  ", buttons.Select((b, i) => $"[{i + 1}] {b}")) + "\n";
			return new ConsoleDialog
			{
				Kind = "alert", Title = a.Title, Message = a.Message, Buttons = buttons, Text = text, Arguments = a,
				Answer = answer =>
				{
					var s = answer.Trim().ToLowerInvariant();
					bool accept = a.Accept != null && (s == "1" || s == "si" || s == "sí" || s == "s" || s == "yes" || s == "y" || s == "accept"
						|| string.Equals(answer.Trim(), a.Accept, StringComparison.OrdinalIgnoreCase));
					Complete(() => a.SetResult(accept));
				},
			};
		}

		static ConsoleDialog ActionSheet(ActionSheetArguments a)
		{
			var buttons = new List<string>();
			if (a.Destruction != null)
				buttons.Add(a.Destruction);
			buttons.AddRange(a.Buttons ?? Enumerable.Empty<string>());
			if (a.Cancel != null)
				buttons.Add(a.Cancel);
			var text = Head("choose", a.Title) + string.Join("\n", buttons.Select((b, i) => $"[{i + 1}] {b}")) + "\n";
			return new ConsoleDialog
			{
				Kind = "actionsheet", Title = a.Title, Buttons = buttons, Text = text, Arguments = a,
				Answer = answer =>
				{
					answer = answer.Trim();
					string result = a.Cancel;
					if (int.TryParse(answer, out var n) && n >= 1 && n <= buttons.Count)
						result = buttons[n - 1];
					else
						result = buttons.FirstOrDefault(b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase)) ?? a.Cancel;
					Complete(() => a.SetResult(result));
				},
			};
		}

		static ConsoleDialog Prompt(PromptArguments a)
		{
			var text = Head("prompt", a.Title) + (string.IsNullOrEmpty(a.Message) ? "" : a.Message + "\n")
				+ $"type the text{(string.IsNullOrEmpty(a.Placeholder) ? "" : " (" + a.Placeholder + ")")}{(string.IsNullOrEmpty(a.InitialValue) ? "" : ", now \"" + a.InitialValue + "\"")}; '{a.Cancel}' cancels\n";
			return new ConsoleDialog
			{
				Kind = "prompt", Title = a.Title, Message = a.Message, Buttons = new[] { a.Accept, a.Cancel }, Text = text, Arguments = a,
				Answer = answer =>
				{
					// A typed answer that matches the cancel button's text, ignoring case, cancels
					// the prompt and gives null, whereas a phone's prompt would return that text
					// like any other input.
					string result = string.Equals(answer.Trim(), a.Cancel, StringComparison.OrdinalIgnoreCase) ? null : answer;
					if (result != null && a.MaxLength > 0 && result.Length > a.MaxLength)
						result = result.Substring(0, a.MaxLength);
					Complete(() => a.SetResult(result));
				},
			};
		}

		// ---------------------------------------------------------------- output

		/// <summary>Runs the main loop until the app is idle (or Timeout passes, which it prints); Execute does this after each command.</summary>
		public bool RunUntilIdle()
		{
			if (ConsolePlatform.RunUntilIdle(Timeout))
				return true;
			Output.WriteLine($"(still working after {Timeout.TotalSeconds:0} s)");
			return false;
		}

		void Print(ConsoleScreen screen, bool force)
		{
			if (force || !PrintOnlyChanges || screen.Text != _lastPrinted)
				Output.Write(screen.Text);
			_lastPrinted = screen.Text;
			Output.Flush();
		}

		void OnError(Exception ex)
		{
			var lines = ex.ToString().Split('\n');
			Output.WriteLine("!! unhandled exception: " + string.Join("\n", lines.Take(12)).TrimEnd() + (lines.Length > 12 ? "\n   ..." : ""));
		}

		void OnUri(Uri uri) => Output.WriteLine("(open " + uri + ")");
	}
}
