// Stand-in for the phone: what Android's renderers do for the app's pages, as text. It keeps the
// shown pages platform-enabled and sends them Appearing and Disappearing, shows alerts, web views
// and the views that have a renderer, and prints the current screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evbelio.Phone
{
    partial class Screen
    {
        public Evbelio.Mobile.Droid.MainActivity Activity { get; set; }
        public DateTime WaitUntil { get; set; } = DateTime.MinValue;
        public bool Quitting { get; set; }

        readonly List<string> Events = new List<string>();
        readonly List<AlertArguments> Alerts = new List<AlertArguments>();
        readonly List<ActionSheetArguments> ActionSheets = new List<ActionSheetArguments>();
        List<Page> ShownPages = new List<Page>();
        readonly Dictionary<Element, object> Renderers = new Dictionary<Element, object>();
        readonly Dictionary<Xamarin.Forms.WebView, (WebViewSource Source, string Text)> WebPages = new Dictionary<Xamarin.Forms.WebView, (WebViewSource, string)>();
        bool Subscribed;

        public void AddEvent(string text)
        {
            lock (Events)
                Events.Add(text);
        }

        static Application App => Application.Current;

        Page TopModal => App?.NavigationProxy.ModalStack.LastOrDefault();

        /// <summary>The pages on the screen, outermost first.</summary>
        IEnumerable<Page> Shown(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            IEnumerable<Page> inner = Enumerable.Empty<Page>();
            if (page is MasterDetailPage md)
                inner = md.IsPresented ? Shown(md.Master) : Shown(md.Detail);
            else if (page is NavigationPage nav)
                inner = Shown(nav.CurrentPage);
            foreach (var p in inner)
                yield return p;
        }

        /// <summary>The pages Android renders: the shown ones, and those under and in each modal page.</summary>
        IEnumerable<Page> RenderedPages => Shown(App.MainPage).Concat(App.NavigationProxy.ModalStack.SelectMany(Shown));

        /// <summary>What Android's platform does after each piece of work: enable the pages, send Appearing and Disappearing.</summary>
        public void Update()
        {
            if (App == null)
                return;
            if (!Subscribed)
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Alerts.Add(alert));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => ActionSheets.Add(sheet));
                Subscribed = true;
            }

            // Pages under a modal page are rendered too: their web views load and their renderers are made.
            foreach (var page in RenderedPages.ToList())
            {
                if (!page.IsPlatformEnabled)
                    page.IsPlatformEnabled = true;
                foreach (var view in Descendants((page as ContentPage)?.Content).OfType<View>())
                {
                    if (view is Xamarin.Forms.WebView web)
                        ShowWebPage(web);
                    else if (Registrar.Registered.GetHandlerTypeForObject(view) is Type rendererType)
                        ShowRendered(view, rendererType);
                }
            }

            var shown = Shown(TopModal ?? App.MainPage).ToList();
            foreach (var page in ShownPages.Except(shown).Reverse())
                page.SendDisappearing();
            ShownPages = shown;
            foreach (var page in shown)
                page.SendAppearing();
        }

        /// <summary>The page the user sees: the menu when open, else the innermost shown page.</summary>
        Page CurrentPage
        {
            get
            {
                var shown = Shown(TopModal ?? App.MainPage).ToList();
                return shown.LastOrDefault(p => !(p is NavigationPage) && !(p is MasterDetailPage)) ?? shown.LastOrDefault();
            }
        }

        public void Print()
        {
            var text = new StringBuilder();
            lock (Events)
            {
                Events.ForEach(e => text.AppendLine(e));
                Events.Clear();
            }

            var page = CurrentPage;
            if (page != null)
            {
                text.AppendLine($"----- {page.Title} ({page.GetType().Name}) -----");
                var toolbar = page.ToolbarItems.Select(t => t.Text + (t.IsEnabled ? "" : " (disabled)")).ToList();
                if (toolbar.Count > 0)
                    text.AppendLine("[toolbar] " + string.Join(" | ", toolbar));
                if (page is ContentPage content)
                    Render(content.Content, page, text, "");
            }

            var pending = Android.Host.Phone.PendingActivity;
            if (pending != null)
                text.AppendLine($"[phone asks] {Describe(pending.Value.Intent)}: answer with file PATH, folder PATH, unlock or cancel");
            if (Android.Host.Phone.PendingPermission != null)
                text.AppendLine($"[phone asks] permission {string.Join(", ", Android.Host.Phone.PendingPermission.Value.Permissions)}: allow, deny or cancel");
            foreach (var sheet in ActionSheets)
                text.AppendLine($"[action sheet] {sheet.Title}: {string.Join(" | ", sheet.Buttons)} [{sheet.Cancel}]");
            foreach (var alert in Alerts)
                text.AppendLine($"[alert] {alert.Title}: {alert.Message} " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]")));

            text.Append("> ");
            Console.WriteLine(text.ToString());
        }

        static string Describe(Android.Content.Intent intent)
        {
            var target = intent.Target ?? intent;
            if (target.Action == Android.Content.Intent.ActionGetContent) return "pick a file";
            if (target.Action == Android.Content.Intent.ActionOpenDocumentTree) return "pick a folder";
            return "confirm the screen lock";
        }

        static string NameOf(Element element, Page page)
        {
            if (!string.IsNullOrEmpty(element.StyleId))
                return element.StyleId;
            for (var type = page.GetType(); type != null && type != typeof(Page); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (ReferenceEquals(field.GetValue(page), element))
                        return field.Name;
            // A button with neither name nor text: its position among the page's buttons
            if (element is Button button && string.IsNullOrEmpty(TextOf(button)))
                return "#" + Descendants((page as ContentPage)?.Content).OfType<Button>().ToList().IndexOf(button);
            return "";
        }

        static string Named(string name) => name.Length > 0 ? " " + name : "";

        static string ColorName(Color color)
        {
            if (color == Color.Default || color.A == 0)
                return null;
            return typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(Color) && f.Name != "Default" && f.Name != "Accent")
                .FirstOrDefault(f => (Color)f.GetValue(null) == color)?.Name ?? color.ToHex();
        }

        static string ImageFile(ImageSource source) => (source as FileImageSource)?.File;

        /// <summary>The visible views under element, one line each.</summary>
        void Render(Element element, Page page, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string name = NameOf(element, page);
            switch (element)
            {
                case Label label:
                    string labelText = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(labelText))
                        text.AppendLine(indent + labelText);
                    return;
                case Entry entry:
                    text.AppendLine($"{indent}[entry{Named(name)}] \"{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}\"" + (string.IsNullOrEmpty(entry.Text) && entry.Placeholder != null ? $" ({entry.Placeholder})" : "") + (entry.IsEnabled ? "" : " (disabled)"));
                    return;
                case Editor editor:
                    text.AppendLine($"{indent}[editor{Named(name)}] \"{editor.Text}\"" + (string.IsNullOrEmpty(editor.Text) && editor.Placeholder != null ? $" ({editor.Placeholder})" : ""));
                    return;
                case SearchBar search:
                    text.AppendLine($"{indent}[search{Named(name)}] \"{search.Text}\"" + (search.IsEnabled ? "" : " (disabled)"));
                    return;
                case Button button:
                    text.AppendLine($"{indent}[button{Named(name)}] {button.Text ?? ImageFile(button.ImageSource)}" + (button.IsEnabled ? "" : " (disabled)"));
                    return;
                case ImageButton imageButton:
                    text.AppendLine($"{indent}[imagebutton{Named(name)}] {ImageFile(imageButton.Source)}" + (imageButton.IsEnabled ? "" : " (disabled)"));
                    return;
                case Image image:
                    if (ImageFile(image.Source) != null)
                        text.AppendLine($"{indent}[image {ImageFile(image.Source)}]");
                    return;
                case Switch toggle:
                    text.AppendLine($"{indent}[switch{Named(name)}] {(toggle.IsToggled ? "on" : "off")}" + (toggle.IsEnabled ? "" : " (disabled)"));
                    return;
                case Picker picker:
                    text.AppendLine($"{indent}[picker{Named(name)}] {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")")}: "
                        + string.Join(", ", picker.Items.Select((item, i) => $"{i}={item}")));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        text.AppendLine(indent + "[busy]");
                    return;
                case ListView list:
                    RenderList(list, name, page, text, indent);
                    return;
                case Xamarin.Forms.WebView web:
                    text.AppendLine($"{indent}[web{Named(name)}] {ShowWebPage(web)}");
                    return;
            }

            if (Registrar.Registered.GetHandlerTypeForObject(element) is Type rendererType && element is View rendered)
            {
                text.AppendLine($"{indent}[web{Named(name)}] {ShowRendered(rendered, rendererType)}");
                return;
            }

            foreach (var child in Children(element))
                Render(child, page, text, indent);
        }

        static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case Layout<View> layout: return layout.Children;
                case ScrollView scroll: return new[] { scroll.Content };
                case ContentView contentView: return new[] { contentView.Content };
                case ViewCell cell: return new[] { cell.View };
                default: return Enumerable.Empty<Element>();
            }
        }

        void RenderList(ListView list, string name, Page page, StringBuilder text, string indent)
        {
            text.AppendLine($"{indent}[list{Named(name)}]" + (list.IsRefreshing ? " (refreshing)" : "") + (list.IsEnabled ? "" : " (disabled)"));
            var cells = list.TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var row = new StringBuilder();
                RenderRow(cell, page, row);
                var actions = cell.ContextActions.Select(a => a.Text).ToList();
                text.AppendLine($"{indent}  #{i} {Regex.Replace(row.ToString(), @"[\s|]+$", "").Trim()}" + (actions.Count > 0 ? $" (actions: {string.Join(", ", actions)})" : ""));
            }
        }

        void RenderRow(Element element, Page page, StringBuilder row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case TextCell textCell:
                    row.Append(textCell.Text + " | " + textCell.Detail + " | ");
                    return;
                case Label label:
                    if (!string.IsNullOrWhiteSpace(label.Text))
                        row.Append(label.Text + " | ");
                    return;
                case BoxView box:
                    if (ColorName(box.BackgroundColor) is string color)
                        row.Append("{" + color + "} ");
                    return;
                case Image image:
                    if (ImageFile(image.Source) != null)
                        row.Append("[" + ImageFile(image.Source) + "] ");
                    return;
                case Switch toggle:
                    row.Append($"[switch {(toggle.IsToggled ? "on" : "off")}] ");
                    return;
                case Button button:
                    row.Append($"[button {button.Text ?? ImageFile(button.ImageSource)}] ");
                    return;
            }
            foreach (var child in Children(element))
                RenderRow(child, page, row);
        }

        /// <summary>A web view loads its source as Android's does: the page is fetched, then Navigated is raised.</summary>
        string ShowWebPage(Xamarin.Forms.WebView web)
        {
            if (WebPages.TryGetValue(web, out var shown) && shown.Source == web.Source)
                return shown.Text;

            var source = web.Source;
            WebPages[web] = (source, "(loading)");
            switch (source)
            {
                case HtmlWebViewSource html:
                    Loaded(web, source, null, html.Html);
                    break;
                case UrlWebViewSource url:
                    Task.Run(async () =>
                    {
                        string page = await Android.Webkit.WebView.Fetch(url.Url);
                        Android.Host.Phone.Post(() => Loaded(web, source, url.Url, page));
                    });
                    break;
            }
            return WebPages[web].Text;
        }

        void Loaded(Xamarin.Forms.WebView web, WebViewSource source, string url, string html)
        {
            WebPages[web] = (source, Android.Webkit.WebView.TextOf(html));
            web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        }

        /// <summary>A view with a renderer of the app's: the renderer is made and given the view, and its native web view is shown.</summary>
        string ShowRendered(View view, Type rendererType)
        {
            if (!Renderers.TryGetValue(view, out object renderer))
            {
                renderer = Activator.CreateInstance(rendererType, Xamarin.Forms.Forms.Context);
                Renderers[view] = renderer;
                rendererType.GetMethod("SetElement").Invoke(renderer, new object[] { view });
            }
            return (rendererType.GetProperty("Control").GetValue(renderer) as Android.Webkit.WebView)?.PageText;
        }
    }
}
