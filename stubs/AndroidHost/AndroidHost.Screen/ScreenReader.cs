// Stand-in for Android's screen (the launcher's reading of it): the pages on top, what each visible element shows, the dialog,
// toasts, other apps opened and what Android waits for, and the elements a typed command names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.Provider;
using TextView = Android.Widget.TextView;
using Toast = Android.Widget.Toast;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public sealed partial class Screen
    {
        private static readonly ConditionalWeakTable<ItemsView, ConditionalWeakTable<object, View>> RealizedItems = new ConditionalWeakTable<ItemsView, ConditionalWeakTable<object, View>>();

        private readonly List<Target> _numbered = new List<Target>();
        private int _toastsSeen;
        private int _intentsSeen;

        /// <summary>
        /// What the phone shows now, one element a line, numbered for "tap #n".
        /// </summary>
        public string Describe() => Run(DescribeOnMain);

        /// <summary>
        /// The page the user sees: a popup, else the top modal or main page followed down to its current page.
        /// </summary>
        public Page TopPage => Run(() => Popups().LastOrDefault() ?? PageChain().LastOrDefault());

        private void MarkSeen()
        {
            _toastsSeen = Toast.Shown.Count;
            _intentsSeen = Instrumentation.StartedIntents.Count;
        }

        private string DescribeOnMain()
        {
            var text = new StringBuilder();
            _numbered.Clear();
            if (Activity.Lifecycle == ActivityLifecycle.Destroyed)
                return "(the app has ended)";
            if (Activity.Lifecycle == ActivityLifecycle.Stopped && Instrumentation.PendingRequest == null)
                text.AppendLine("(the app is in the background; open brings it back)");
            else
                DescribePages(text);
            DescribeAndroid(text);
            return text.ToString().TrimEnd();
        }

        private void DescribePages(StringBuilder text)
        {
            var chain = PageChain().ToList();
            var page = chain.LastOrDefault();
            if (page == null)
            {
                text.AppendLine("(no page)");
                return;
            }
            var navigation = chain.OfType<NavigationPage>().LastOrDefault();
            var flyout = chain.OfType<FlyoutPage>().LastOrDefault();
            text.Append("== ").Append(page.GetType().Name);
            if (!string.IsNullOrEmpty(page.Title))
                text.Append(" \"").Append(page.Title).Append('"');
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetHasBackButton(page))
                text.Append(" (back arrow)");
            if (page.IsBusy)
                text.Append(" (busy)");
            text.AppendLine();
            if (flyout != null)
            {
                Line(text, new Target(flyout), 0, "menu", flyout.IsPresented ? "(open)" : "(closed)");
                if (flyout.IsPresented && flyout.Flyout != null)
                {
                    text.AppendLine("-- menu " + Menu(flyout).GetType().Name);
                    DescribeElements(text, Walk(Menu(flyout), 0, false));
                    text.AppendLine("-- " + page.GetType().Name);
                }
            }
            foreach (var item in page.ToolbarItems)
                Line(text, new Target(item), 0, "toolbar", Quote(item.Text) + (item.IsEnabled ? string.Empty : " (disabled)"));
            DescribeElements(text, TitleBar(page));
            DescribeElements(text, Walk(page, 0, false));
            foreach (var popup in Popups())
            {
                text.AppendLine("== popup " + popup.GetType().Name);
                DescribeElements(text, Walk(popup, 0, false));
            }
        }

        private void DescribeAndroid(StringBuilder text)
        {
            var alert = AlertManager.Pending;
            if (alert != null)
            {
                text.Append(alert.Kind == AlertKind.Alert ? "alert: " : "choose: ").Append(alert.Title);
                if (!string.IsNullOrEmpty(alert.Message))
                    text.Append(" / ").Append(alert.Message);
                text.Append(" [").Append(string.Join("] [", alert.Buttons)).AppendLine("]");
            }
            var toasts = Toast.Shown;
            foreach (var toast in toasts.Skip(_toastsSeen))
                text.AppendLine("toast: " + toast);
            _toastsSeen = toasts.Count;
            var intents = Instrumentation.StartedIntents;
            foreach (var intent in intents.Skip(_intentsSeen).Select(Asked))
                text.AppendLine("opened: " + (intent.Data != null ? intent.Action + " " + intent.Data : intent.Action) + (intent.Type != null ? " (" + intent.Type + ")" : ""));
            _intentsSeen = intents.Count;
            var request = Instrumentation.PendingRequest;
            if (request != null)
            {
                var asked = Asked(request.Intent);
                if (asked.Action == MediaStore.ActionImageCapture)
                    text.AppendLine("android: the camera is open; answer with file <photo> or back");
                else if (asked.Action == Intent.ActionGetContent || asked.Action == Intent.ActionPick)
                    text.AppendLine($"android: pick {(asked.GetBooleanExtra(Intent.ExtraAllowMultiple, false) ? "files" : "a file")} ({asked.Type ?? "*/*"}); answer with file <path>... or back");
                else
                    text.AppendLine($"android: {asked.Action} is open; answer with ok, cancel or fail");
            }
            if (FingerprintManager.IsWaitingForFinger)
                text.AppendLine("android: touch the fingerprint sensor; answer with finger yes|no");
        }

        private void DescribeElements(StringBuilder text, IEnumerable<Shown> elements)
        {
            foreach (var shown in elements)
            {
                Line(text, new Target(shown.Element), shown.Depth, shown.Kind, shown.Text);
                if (shown.Items != null)
                {
                    for (int i = 0; i < shown.Items.Count; i++)
                        text.Append(new string(' ', shown.Depth * 2 + 6)).Append(i + 1).Append(". ").Append(shown.Items[i].Text).AppendLine(IsSelected(shown.Element, shown.Items[i].Data) ? " (selected)" : string.Empty);
                }
            }
        }

        private void Line(StringBuilder text, Target target, int depth, string kind, string value)
        {
            _numbered.Add(target);
            text.Append(new string(' ', depth * 2)).Append('[').Append(_numbered.Count).Append("] ").Append(kind);
            string id = target.Element != null ? Id(target.Element) : null;
            if (id != null)
                text.Append(' ').Append(id);
            if (!string.IsNullOrEmpty(value))
                text.Append(id != null ? ": " : " ").Append(value);
            text.AppendLine();
        }

        /// <summary>
        /// The pages on screen from the top modal (or main page) down to the current one.
        /// </summary>
        private static IEnumerable<Page> PageChain()
        {
            var application = Xamarin.Forms.Application.Current;
            if (application == null)
                yield break;
            var modals = application.NavigationProxy.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;
            while (page != null)
            {
                yield return page;
                switch (page)
                {
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case FlyoutPage flyout:
                        page = flyout.Detail;
                        break;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Rg.Plugins.Popup's popup stack, read when that assembly is loaded.
        /// </summary>
        private static IEnumerable<Page> Popups()
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Rg.Plugins.Popup");
            var navigation = assembly?.GetType("Rg.Plugins.Popup.Services.PopupNavigation");
            var instance = navigation?.GetProperty("Instance")?.GetValue(null);
            var property = instance?.GetType().GetProperty("PopupStack") ?? instance?.GetType().GetInterfaces().Select(i => i.GetProperty("PopupStack")).FirstOrDefault(p => p != null);
            var stack = property?.GetValue(instance) as IEnumerable;
            return stack?.OfType<Page>().ToList() ?? Enumerable.Empty<Page>();
        }

        /// <summary>
        /// The root the user's touches reach: the top popup, else the page on screen (with its menu and
        /// toolbar).
        /// </summary>
        private IEnumerable<Target> TouchTargets()
        {
            var popup = Popups().LastOrDefault();
            if (popup != null)
                return Targets(popup);
            var chain = PageChain().ToList();
            var targets = new List<Target>();
            var flyout = chain.OfType<FlyoutPage>().LastOrDefault();
            if (flyout != null)
            {
                targets.Add(new Target(flyout));
                if (flyout.IsPresented && flyout.Flyout != null)
                    targets.AddRange(Targets(Menu(flyout)));
            }
            var page = chain.LastOrDefault();
            if (page != null)
            {
                targets.AddRange(page.ToolbarItems.Select(t => new Target(t)));
                targets.AddRange(TitleBar(page, true).Select(s => new Target(s.Element)));
                targets.AddRange(Targets(page));
            }
            return targets;
        }

        /// <summary>
        /// What the navigation bar shows of the page's NavigationPage.TitleView (not among its logical children).
        /// </summary>
        private static IEnumerable<Shown> TitleBar(Page page, bool all = false)
        {
            if (!(NavigationPage.GetTitleView(page) is View title) || !title.IsVisible || !NavigationPage.GetHasNavigationBar(page) || !(page.Parent is NavigationPage))
                return Enumerable.Empty<Shown>();
            var shown = Show(title, 0);
            return shown == null ? Walk(title, 0, all) : new[] { shown }.Concat(Walk(title, 1, all));
        }

        /// <summary>
        /// The menu's page on screen: a menu held in a navigation page shows that page's current page.
        /// </summary>
        private static Page Menu(FlyoutPage flyout) => flyout.Flyout is NavigationPage navigation ? navigation.CurrentPage : flyout.Flyout;

        private static IEnumerable<Target> Targets(Element root) => Walk(root, 0, true).Select(s => new Target(s.Element));

        private Target FindTarget(string key)
        {
            key = key.Trim();
            if (key.StartsWith("#", StringComparison.Ordinal) && int.TryParse(key.Substring(1), out int number))
            {
                if (number < 1 || number > _numbered.Count)
                    throw new ScreenException($"There is no #{number}; show numbers the elements.");
                return _numbered[number - 1];
            }
            var targets = TouchTargets().ToList();
            var found = targets.FirstOrDefault(t => t.Element != null && Id(t.Element) == key)
                ?? targets.FirstOrDefault(t => t.Element != null && string.Equals(Id(t.Element), key, StringComparison.OrdinalIgnoreCase))
                ?? targets.FirstOrDefault(t => string.Equals(t.Text?.Trim(), key, StringComparison.OrdinalIgnoreCase) && t.IsTappable)
                ?? targets.FirstOrDefault(t => string.Equals(t.Text?.Trim(), key, StringComparison.OrdinalIgnoreCase));
            if (found != null)
                return found;
            foreach (var list in targets.Select(t => t.Element).Where(e => e is ListView || e is ItemsView))
            {
                var item = ListItems((VisualElement)list).FirstOrDefault(i => string.Equals(i.Text, key, StringComparison.OrdinalIgnoreCase) || i.Texts.Any(t => string.Equals(t, key, StringComparison.OrdinalIgnoreCase)));
                if (item != null)
                    return new Target((VisualElement)list, item);
            }
            foreach (var web in targets.Select(t => t.Element).OfType<WebView>())
            {
                // Links are found only in an HtmlWebViewSource's markup, so a page loaded from a
                // URL offers nothing to tap here, unlike Android's WebView, which renders and lets
                // the user follow links on any loaded page.
                var link = Regex.Matches((web.Source as HtmlWebViewSource)?.Html ?? string.Empty, @"<a\s[^>]*href\s*=\s*['""]([^'""]*)['""][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                    .Cast<Match>().FirstOrDefault(m => string.Equals(PageText(m.Groups[2].Value)?.Trim('"'), key, StringComparison.OrdinalIgnoreCase));
                if (link != null)
                    return new Target(web) { Href = System.Net.WebUtility.HtmlDecode(link.Groups[1].Value) };
            }
            return targets.FirstOrDefault(t => t.IsTappable && t.Text != null && t.Text.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ScreenException($"Nothing on the screen is called \"{key}\".");
        }

        private VisualElement FindElement(string key, Func<VisualElement, bool> kind, string what)
        {
            var target = FindTarget(key);
            if (!(target.Element is VisualElement element) || !kind(element))
                throw new ScreenException($"\"{key}\" is not a {what}.");
            return element;
        }

        private static bool Matches(Target target, string key) =>
            target.Element != null && string.Equals(Id(target.Element), key, StringComparison.OrdinalIgnoreCase)
            || string.Equals(target.Text?.Trim(), key, StringComparison.OrdinalIgnoreCase);

        private void TapTarget(Target target)
        {
            if (target.Toolbar != null)
            {
                // A disabled toolbar item makes the tap throw ScreenException here, unlike
                // Android, where a tap on a disabled menu item is ignored without any error.
                if (!target.Toolbar.IsEnabled)
                    throw new ScreenException($"{target.Toolbar.Text} is disabled.");
                ((IMenuItemController)target.Toolbar).Activate();
                return;
            }
            if (target.Menu != null)
            {
                target.Menu.IsPresented = !target.Menu.IsPresented;
                return;
            }
            if (target.Item != null)
            {
                TapItem((VisualElement)target.Element, target.Item);
                return;
            }
            if (target.Href != null)
            {
                // A link in a web page: the page may take the navigation, else the web view follows it.
                var web = (WebView)target.Element;
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, target.Href);
                ((IWebViewController)web).SendNavigating(navigating);
                if (!navigating.Cancel)
                    web.Source = new UrlWebViewSource { Url = target.Href };
                return;
            }
            var element = (VisualElement)target.Element;
            // A disabled element makes the tap throw ScreenException, unlike Android, where a
            // disabled control ignores the touch without any error.
            if (!element.IsEnabled)
                throw new ScreenException($"{Name(element)} is disabled.");
            switch (element)
            {
                case Button button:
                    button.SendClicked();
                    return;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    return;
                case Switch toggle:
                    toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    return;
                case CheckBox check:
                    check.SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
                    return;
                case RadioButton radio:
                    radio.SetValueFromRenderer(RadioButton.IsCheckedProperty, true);
                    return;
                case InputView _:
                    throw new ScreenException($"{Name(element)} is a text field; use type.");
                case Picker _:
                case Xamarin.Forms.DatePicker _:
                case Xamarin.Forms.TimePicker _:
                    throw new ScreenException($"{Name(element)} is a picker; use pick.");
            }
            for (Element hit = element; hit is View view; hit = hit.Parent)
            {
                var taps = Taps(view).ToList();
                if (view is Label label && taps.Count == 0)
                    taps = SpanTaps(label).ToList();
                if (taps.Count > 0)
                {
                    if (!view.IsEnabled)
                        throw new ScreenException($"{Name(view)} is disabled.");
                    foreach (var tap in taps)
                        tap.SendTapped(view);
                    return;
                }
            }
            // When nothing up the parent chain handles the tap, this throws ScreenException,
            // whereas on Android a touch on such a view just has no effect.
            throw new ScreenException($"{Name(element)} does nothing when tapped.");
        }

        private static void TapItem(VisualElement list, ListItem item)
        {
            if (!list.IsEnabled)
                throw new ScreenException($"{Name(list)} is disabled.");
            // A tap gesture on the item's view (or a view filling it) takes the touch, as on Android; else
            // the list gets it. A list that handles item taps itself keeps them from a smaller view's
            // gesture (such as a delete icon in the row); another list hands them to the first one.
            var root = item.View ?? (item.Cell as ViewCell)?.View;
            var tappable = root;
            while (tappable != null && !Taps(tappable).Any())
            {
                var children = ((IElementController)tappable).LogicalChildren.OfType<View>().Where(v => v.IsVisible).ToList();
                tappable = children.Count == 1 ? children[0] : null;
            }
            var ownsTaps = list is ListView rows ? typeof(ListView).GetField(nameof(ListView.ItemTapped), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(rows) != null
                : list is SelectableItemsView selecting && selecting.SelectionMode != SelectionMode.None;
            if (tappable == null && root != null && !ownsTaps)
                tappable = new Element[] { root }.Concat(Walk(root, 0, true).Select(s => s.Element)).OfType<View>().FirstOrDefault(v => Taps(v).Any());
            if (tappable != null && !(list is CarouselView))
            {
                foreach (var tap in Taps(tappable).ToList())
                    tap.SendTapped(tappable);
                return;
            }
            switch (list)
            {
                case ListView listView:
                    listView.NotifyRowTapped(item.Group, item.Index, item.Cell);
                    return;
                case CarouselView carousel:
                    carousel.Position = item.Index;
                    return;
                case ItemsView itemsView:
                    if (itemsView is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Single)
                    {
                        selectable.SelectedItem = item.Data;
                        return;
                    }
                    if (itemsView is SelectableItemsView multiple && multiple.SelectionMode == SelectionMode.Multiple)
                    {
                        var selected = multiple.SelectedItems.ToList();
                        if (!selected.Remove(item.Data))
                            selected.Add(item.Data);
                        multiple.UpdateSelectedItems(selected);
                        return;
                    }
                    throw new ScreenException($"The items of {Name(list)} do nothing when tapped.");
            }
        }

        private static bool IsSelected(Element list, object data) =>
            data != null && (list is ListView listView ? Equals(listView.SelectedItem, data)
                : list is SelectableItemsView selectable && (Equals(selectable.SelectedItem, data) || (selectable.SelectedItems?.Contains(data) ?? false)));

        private static IEnumerable<TapGestureRecognizer> Taps(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1);

        private static IEnumerable<TapGestureRecognizer> SpanTaps(Label label) => label.FormattedText?.Spans.SelectMany(s => s.GestureRecognizers.OfType<TapGestureRecognizer>()) ?? Enumerable.Empty<TapGestureRecognizer>();

        /// <summary>
        /// The items a list shows, each made from its template as the list makes them.
        /// </summary>
        private static List<ListItem> ListItems(VisualElement list)
        {
            var items = new List<ListItem>();
            if (list is ListView listView)
            {
                var templated = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                if (listView.IsGroupingEnabled)
                {
                    for (int g = 0; g < templated.Count; g++)
                    {
                        var group = templated.GetGroup(g);
                        for (int i = 0; i < group.Count; i++)
                            items.Add(new ListItem(group.ListProxy[i], null, group[i], g, i));
                    }
                }
                else
                {
                    for (int i = 0; i < templated.Count; i++)
                        items.Add(new ListItem(templated.ListProxy[i], null, templated[i], 0, i));
                }
                return items;
            }
            if (list is ItemsView itemsView && itemsView.ItemsSource != null)
            {
                var realized = RealizedItems.GetOrCreateValue(itemsView);
                var data = itemsView is GroupableItemsView groupable && groupable.IsGrouped
                    ? itemsView.ItemsSource.Cast<object>().SelectMany(g => (g as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    : itemsView.ItemsSource.Cast<object>();
                int index = 0;
                // Every entry of ItemsSource gets a view built from the template and kept per data
                // object, unlike Android's CollectionView, which builds views only for the rows in
                // sight and recycles them as the list scrolls.
                foreach (var datum in data.ToList())
                {
                    View view = null;
                    if (datum != null && itemsView.ItemTemplate != null && !realized.TryGetValue(datum, out view))
                    {
                        var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(datum, itemsView) : itemsView.ItemTemplate;
                        view = template.CreateContent() as View;
                        if (view != null)
                        {
                            view.BindingContext = datum;
                            view.Parent = itemsView;
                            realized.Add(datum, view);
                        }
                    }
                    items.Add(new ListItem(datum, view, null, 0, index++));
                }
            }
            return items;
        }

        /// <summary>
        /// The visible elements under the root in screen order; with all set, labels inside tappable
        /// containers and elements inside lists' items are given too.
        /// </summary>
        private static IEnumerable<Shown> Walk(Element root, int depth, bool all)
        {
            // A list's header shows above its items.
            foreach (var child in root.LogicalChildren.SelectMany(c => c is ListView list && list.HeaderElement != null ? new[] { list.HeaderElement, c } : new[] { c }).ToList())
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                if (child is Page)
                    continue;
                var shown = Show(child, depth);
                if (shown != null)
                    yield return shown;
                if (child is ListView || child is ItemsView || !(child is VisualElement))
                    continue;
                bool summarized = shown?.Kind == "tap";
                foreach (var inner in Walk(child, shown != null ? depth + 1 : depth, all))
                {
                    if (!all && summarized && inner.Kind == "label" && !Taps((View)inner.Element).Any() && !SpanTaps((Label)inner.Element).Any())
                        continue;
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// How an element shows on the screen, or null for a plain container.
        /// </summary>
        private static Shown Show(Element element, int depth)
        {
            string disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : string.Empty;
            switch (element)
            {
                case Label label:
                    bool tappable = Taps(label).Any() || SpanTaps(label).Any();
                    return new Shown(element, depth, "label", Quote(LabelText(label)) + (tappable ? " (tap)" : string.Empty));
                case Button button:
                    return new Shown(element, depth, "button", Quote(NativeText(button) ?? button.Text) + disabled);
                case ImageButton imageButton:
                    return new Shown(element, depth, "imagebutton", Source(imageButton.Source) + disabled);
                case Entry entry:
                    return new Shown(element, depth, "entry", Value(entry.Text, entry.IsPassword, entry.Placeholder) + disabled);
                case Editor editor:
                    return new Shown(element, depth, "editor", Value(NativeText(editor) ?? editor.Text, false, editor.Placeholder) + disabled);
                case SearchBar search:
                    return new Shown(element, depth, "search", Value(search.Text, false, search.Placeholder) + disabled);
                case Switch toggle:
                    return new Shown(element, depth, "switch", (toggle.IsToggled ? "on" : "off") + disabled);
                case CheckBox check:
                    return new Shown(element, depth, "checkbox", (check.IsChecked ? "checked" : "unchecked") + disabled);
                case RadioButton radio:
                    return new Shown(element, depth, "radio", Quote(radio.Content?.ToString()) + (radio.IsChecked ? " (checked)" : string.Empty) + disabled);
                case Picker picker:
                    string selected = NativeText(picker) ?? (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null);
                    return new Shown(element, depth, "picker", (selected != null ? Quote(selected) : "(" + picker.Title + ")") + $" [{picker.Items.Count} items]" + disabled);
                case Xamarin.Forms.DatePicker date:
                    return new Shown(element, depth, "date", Quote(NativeText(date) ?? date.Date.ToString(date.Format)) + disabled);
                case Xamarin.Forms.TimePicker time:
                    return new Shown(element, depth, "time", Quote(NativeText(time) ?? DateTime.Today.Add(time.Time).ToString(time.Format)) + disabled);
                case Slider slider:
                    return new Shown(element, depth, "slider", slider.Value.ToString() + disabled);
                case Stepper stepper:
                    return new Shown(element, depth, "stepper", stepper.Value.ToString() + disabled);
                case ActivityIndicator busy:
                    return busy.IsRunning ? new Shown(element, depth, "busy", null) : null;
                case ProgressBar progress:
                    return new Shown(element, depth, "progress", $"{progress.Progress:P0}");
                case WebView web:
                    // A URL source is shown only as its address and HTML only as its stripped
                    // text, unlike Android's WebView, which renders the page itself.
                    return new Shown(element, depth, "web", (web.Source as UrlWebViewSource)?.Url ?? PageText((web.Source as HtmlWebViewSource)?.Html));
                case ListView _:
                case ItemsView _:
                    var items = ListItems((VisualElement)element);
                    return new Shown(element, depth, "list", items.Count + " items" + disabled) { Items = items };
                case Image image:
                    return Taps(image).Any() || Id(image) != null ? new Shown(element, depth, "image", Source(image.Source) + (Taps(image).Any() ? " (tap)" : string.Empty)) : null;
                case View view when Taps(view).Any():
                    return new Shown(element, depth, "tap", string.Join(" | ", Texts(view)) + disabled);
                case View view when !(view is Layout) && !(view is ContentView) && !(view is ScrollView) && !(view is TemplatedView):
                    var text = view.GetType().GetProperty("Text")?.GetValue(view) as string;
                    return text != null ? new Shown(element, depth, view.GetType().Name, Quote(text) + disabled) : null;
                default:
                    return null;
            }
        }

        private static IEnumerable<string> Texts(Element root)
        {
            if (root is Label label)
                return new[] { LabelText(label) }.Where(t => !string.IsNullOrWhiteSpace(t));
            return Walk(root, 0, true).Select(s => s.Element is Label l ? LabelText(l) : s.Element is Button b ? b.Text : null).Where(t => !string.IsNullOrWhiteSpace(t));
        }

        /// <summary>
        /// The text a web page shows (its body without markup).
        /// </summary>
        private static string PageText(string html) => html == null ? null
            : Quote(System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<head>.*?</head>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), @"(<[^>]*>|\s)+", " ")).Trim());

        private static string LabelText(Label label) => NativeText(label) ?? (label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);

        /// <summary>
        /// The text the element's native control shows, when a renderer made one.
        /// </summary>
        private static string NativeText(VisualElement element)
        {
            var renderer = Xamarin.Forms.Platform.Android.Platform.GetRenderer(element);
            var group = renderer?.View as Android.Views.ViewGroup;
            var control = group != null && group.ChildCount > 0 ? group.GetChildAt(0) as TextView : null;
            return control?.Text;
        }

        private static string Value(string text, bool password, string placeholder)
        {
            string shown = password && text != null ? new string('*', text.Length) : text;
            return Quote(shown ?? string.Empty) + (string.IsNullOrEmpty(placeholder) ? string.Empty : " (" + placeholder + ")");
        }

        private static string Source(ImageSource source) => source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source != null ? "(image)" : null;

        private static string Quote(string text) => text == null ? null : "\"" + text.Replace("\r", string.Empty).Replace("\n", "\\n") + "\"";

        private static string Id(Element element) => !string.IsNullOrEmpty(element.AutomationId) ? element.AutomationId : !string.IsNullOrEmpty(element.StyleId) ? element.StyleId : null;

        private static string Name(Element element) => Id(element) ?? (Show(element, 0)?.Kind ?? element.GetType().Name) + " " + Show(element, 0)?.Text;

        private sealed class Shown
        {
            public Shown(Element element, int depth, string kind, string text)
            {
                Element = element;
                Depth = depth;
                Kind = kind;
                Text = text;
            }

            public Element Element { get; }

            public int Depth { get; }

            public string Kind { get; }

            public string Text { get; }

            public List<ListItem> Items { get; set; }
        }

        private sealed class ListItem
        {
            public ListItem(object data, View view, Cell cell, int group, int index)
            {
                Data = data;
                View = view;
                Cell = cell;
                Group = group;
                Index = index;
                Texts = (cell is ViewCell viewCell ? Screen.Texts(viewCell.View) : cell is TextCell textCell ? new[] { textCell.Text, textCell.Detail } : view != null ? Screen.Texts(view) : new[] { data?.ToString() })
                    .Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            }

            public object Data { get; }

            public View View { get; }

            public Cell Cell { get; }

            public int Group { get; }

            public int Index { get; }

            public List<string> Texts { get; }

            public string Text => string.Join(" | ", Texts);
        }

        private sealed class Target
        {
            public Target(Element element)
            {
                Element = element;
            }

            public Target(VisualElement list, ListItem item)
            {
                Element = list;
                Item = item;
            }

            public Target(ToolbarItem toolbar)
            {
                Toolbar = toolbar;
            }

            public Target(FlyoutPage menu)
            {
                Menu = menu;
            }

            public Element Element { get; }

            public ListItem Item { get; }

            public ToolbarItem Toolbar { get; }

            public FlyoutPage Menu { get; }

            /// <summary>The address of a link tapped in a web page.</summary>
            public string Href { get; set; }

            public string Text => Toolbar != null ? Toolbar.Text : Menu != null ? "menu" : Item != null ? Item.Text : Element is Label label ? LabelText(label) : Element is Button button ? button.Text : Element is View view && Taps(view).Any() ? string.Join(" | ", Screen.Texts(view)) : Element?.GetType().GetProperty("Text")?.GetValue(Element) as string;

            public bool IsTappable => Toolbar != null || Menu != null || Item != null || Element is Button || Element is ImageButton || Element is Switch || Element is CheckBox || Element is RadioButton
                || (Element is View view && (Taps(view).Any() || (view is Label label && SpanTaps(label).Any())));
        }
    }
}
