// Stand-in for the phone: a user's taps and typing, and the phone's answers to the app, as
// commands. Each command is also a user interaction for the activity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evbelio.Phone
{
    partial class Screen
    {
        const string Help = "Commands: type NAME TEXT | focus NAME | tap NAME-or-TEXT | toggle NAME | toggle LIST INDEX | choose NAME INDEX | row LIST INDEX | "
            + "action LIST INDEX TEXT | refresh LIST | menu [INDEX] | back | answer TEXT | file PATH | folder PATH | cancel | unlock | "
            + "allow | deny | js TEXT | job | open PAGE | sleep | resume | idle MINUTES | wait SECONDS | quit";

        public void Execute(string line)
        {
            if (line.Length == 0)
                return;
            string[] words = line.Split(' ');
            string command = words[0];
            string Arg(int i) => words.Length > i ? words[i] : "";
            string Rest(int i) => string.Join(" ", words.Skip(i));

            // Letting time pass, coming back to the app, and what the phone does by itself, are no touch of the user's
            if (!new[] { "wait", "idle", "job", "resume", "quit" }.Contains(command))
                Activity.OnUserInteraction();

            if ((Alerts.Count > 0 || ActionSheets.Count > 0) && !new[] { "answer", "wait", "job", "idle", "quit" }.Contains(command))
            {
                AddEvent("[phone] an alert is open: answer it first");
                return;
            }

            switch (command)
            {
                // The whole text is set in one step, so TextChanged fires once rather than for
                // each character, as typing on a phone would.
                case "type": Enabled(Find<InputView>(Arg(1))).Text = Rest(2); break;
                case "focus": Focus(Find<VisualElement>(Arg(1))); break;
                case "tap": Tap(Rest(1)); break;
                case "toggle": Toggle(Arg(2).Length > 0 ? Descendants(Find<ListView>(Arg(1)).TemplatedItems[int.Parse(Arg(2))]).OfType<Switch>().First() : Find<Switch>(Arg(1))); break;
                case "choose": Enabled(Find<Picker>(Arg(1))).SelectedIndex = int.Parse(Arg(2)); break;
                case "row": var list = Find<ListView>(Arg(1)); list.NotifyRowTapped(int.Parse(Arg(2)), list.TemplatedItems[int.Parse(Arg(2))]); break;
                case "action": ContextAction(Find<ListView>(Arg(1)), int.Parse(Arg(2)), Rest(3)); break;
                case "refresh": Find<ListView>(Arg(1)).BeginRefresh(); break;
                case "menu": Menu(Arg(1)); break;
                case "back": Back(); break;
                case "answer": Answer(Rest(1)); break;
                case "file": ActivityResult(Result.Ok, Rest(1)); break;
                case "folder": Directory.CreateDirectory(Rest(1)); ActivityResult(Result.Ok, Rest(1)); break;
                case "cancel": if (Android.Host.Phone.PendingPermission != null) Permissions(null); else ActivityResult(Result.Canceled, null); break;
                case "unlock": ActivityResult(Result.Ok, null); break;
                case "allow": Permissions(true); break;
                case "deny": Permissions(false); break;
                case "js": Script(Rest(1)); break;
                case "job": RunJob(); break;
                case "open": Open(Arg(1)); break;
                case "sleep": Activity.PerformPause(); break;
                case "resume": Activity.PerformResume(); break;
                // No time passes: only the activity's record of the last interaction is set back
                // by that many minutes, so only code that reads it sees the idle time.
                case "idle": Evbelio.Mobile.Droid.MainActivity.LastUserInteraction = DateTime.UtcNow.AddMinutes(-double.Parse(Arg(1), CultureInfo.InvariantCulture)); break;
                case "wait": WaitUntil = DateTime.UtcNow.AddSeconds(double.Parse(Arg(1), CultureInfo.InvariantCulture)); break;
                case "quit": Quitting = true; break;
                default: AddEvent("[phone] " + Help); break;
            }
        }

        /// <summary>The element of that name, or text, on the screen.</summary>
        T Find<T>(string nameOrText) where T : Element
        {
            var page = CurrentPage;
            var found = Descendants(page is ContentPage content ? content.Content : null)
                .OfType<T>()
                .FirstOrDefault(e => NameOf(e, page) == nameOrText || TextOf(e) == nameOrText);
            if (found == null)
                throw new ArgumentException($"no {typeof(T).Name} named {nameOrText} on this screen");
            return found;
        }

        static string TextOf(Element element)
        {
            switch (element)
            {
                case Button button: return button.Text ?? Path.GetFileNameWithoutExtension(ImageFile(button.ImageSource) ?? "");
                case ImageButton imageButton: return Path.GetFileNameWithoutExtension(ImageFile(imageButton.Source) ?? "");
                default: return null;
            }
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in Children(element))
                foreach (var descendant in Descendants(child))
                    yield return descendant;
        }

        static void Toggle(Switch toggle) => Enabled(toggle).IsToggled = !toggle.IsToggled;

        static T Enabled<T>(T element) where T : VisualElement =>
            element.IsEnabled ? element : throw new InvalidOperationException($"{element.StyleId ?? element.GetType().Name} is disabled");

        void Focus(VisualElement element)
        {
            foreach (var focused in RenderedPages.SelectMany(p => Descendants((p as ContentPage)?.Content)).OfType<VisualElement>().Where(e => e.IsFocused))
                focused.SetValue(VisualElement.IsFocusedPropertyKey, false);
            element.SetValue(VisualElement.IsFocusedPropertyKey, true);
        }

        void Tap(string nameOrText)
        {
            var page = CurrentPage;
            var toolbarItem = page.ToolbarItems.FirstOrDefault(t => t.Text == nameOrText || NameOf(t, page) == nameOrText);
            if (toolbarItem != null)
            {
                if (toolbarItem.IsEnabled)
                    ((IMenuItemController)toolbarItem).Activate();
                else
                    AddEvent($"[phone] {nameOrText} is disabled");
                return;
            }
            var target = Find<View>(nameOrText);
            // Only disabled views and button controllers are handled: a view that answers taps
            // through a TapGestureRecognizer throws here instead of firing its gesture as it would
            // on a phone.
            if (!target.IsEnabled)
                AddEvent($"[phone] {nameOrText} is disabled");
            else if (target is IButtonController button)
                button.SendClicked();
            else
                throw new ArgumentException(nameOrText + " cannot be tapped");
        }

        static void ContextAction(ListView list, int index, string text)
        {
            var action = list.TemplatedItems[index].ContextActions.FirstOrDefault(a => a.Text == text)
                ?? throw new ArgumentException($"row {index} has no action {text}");
            ((IMenuItemController)action).Activate();
        }

        void Menu(string index)
        {
            var main = (MasterDetailPage)Application.Current.MainPage;
            main.IsPresented = true;
            if (index.Length == 0)
                return;
            var list = Descendants(((ContentPage)main.Master).Content).OfType<ListView>().First();
            list.NotifyRowTapped(int.Parse(index), list.TemplatedItems[int.Parse(index)]);
        }

        /// <summary>Android's back button: the page may handle it, else a modal page closes or the navigation goes back.</summary>
        async void Back()
        {
            var main = Application.Current.MainPage;
            var modal = TopModal;
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    await main.Navigation.PopModalAsync();
                return;
            }
            if (main is MasterDetailPage md && md.IsPresented)
            {
                md.IsPresented = false;
                return;
            }
            if (!main.SendBackButtonPressed())
                Quitting = true;
        }

        void Answer(string text)
        {
            var alert = Alerts.FirstOrDefault();
            if (alert != null && (text == alert.Accept || text == alert.Cancel))
            {
                Alerts.Remove(alert);
                alert.SetResult(text == alert.Accept);
                return;
            }
            var sheet = ActionSheets.FirstOrDefault();
            if (sheet != null && (sheet.Buttons.Contains(text) || text == sheet.Cancel || text == sheet.Destruction))
            {
                ActionSheets.Remove(sheet);
                sheet.SetResult(text);
                return;
            }
            AddEvent($"[phone] no alert button {text}");
        }

        void ActivityResult(Result result, string path)
        {
            var pending = Android.Host.Phone.PendingActivity ?? throw new InvalidOperationException("the app has asked nothing of the phone");
            Android.Host.Phone.PendingActivity = null;
            var data = path == null ? null : new Intent { Data = Android.Net.Uri.FromFile(path) };
            Activity.PerformActivityResult(pending.RequestCode, result, data);
        }

        /// <summary>Allows or denies what the app asked; null interrupts the request, which Android answers with empty arrays.</summary>
        void Permissions(bool? allow)
        {
            var pending = Android.Host.Phone.PendingPermission ?? throw new InvalidOperationException("the app has asked for no permission");
            Android.Host.Phone.PendingPermission = null;
            if (allow == true)
                Android.Host.Phone.Grant(pending.Permissions);
            var asked = allow == null ? new string[0] : pending.Permissions;
            Activity.OnRequestPermissionsResult(pending.RequestCode, asked,
                asked.Select(_ => allow == true ? Permission.Granted : Permission.Denied).ToArray());
        }

        void Script(string data)
        {
            var web = Descendants((CurrentPage as ContentPage)?.Content).Where(Renderers.ContainsKey).Select(v => Renderers[v])
                .Select(r => r.GetType().GetProperty("Control").GetValue(r)).OfType<Android.Webkit.WebView>().LastOrDefault();
            if (web == null || !web.CallFunction("invokeCSharpAction", data))
                AddEvent("[phone] no page on the screen defines invokeCSharpAction");
        }

        Android.App.Job.JobService RunningJob;

        /// <summary>The scheduled job has started and not yet called JobFinished.</summary>
        public bool IsJobRunning => RunningJob?.IsFinished == false;

        /// <summary>The job the app scheduled, run now as Android's job scheduler would.</summary>
        public void RunJob()
        {
            var job = Android.Host.Phone.ScheduledJob ?? throw new InvalidOperationException("no job is scheduled");
            // The service is built with its parameterless constructor and OnStartJob is called at
            // once, with no OnCreate first, where Android calls OnCreate on a service before it
            // starts a job.
            RunningJob = (Android.App.Job.JobService)Activator.CreateInstance(job.Service.Class.Type);
            RunningJob.OnStartJob(new Android.App.Job.JobParameters { JobId = job.Id });
        }

        /// <summary>Any page of the app by its type name, shown as a link would show it.</summary>
        void Open(string typeName)
        {
            var type = typeof(Evbelio.Mobile.App).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(Page).IsAssignableFrom(t))
                ?? throw new ArgumentException("no page " + typeName);
            var page = type.GetConstructor(Type.EmptyTypes) != null
                ? (Page)Activator.CreateInstance(type)
                : (Page)Activator.CreateInstance(type, new object[] { true });
            var main = (MasterDetailPage)Application.Current.MainPage;
            _ = main.Detail.Navigation.PushAsync(page);
        }
    }
}
