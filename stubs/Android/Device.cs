// Stand-in for the Android host: the device. It starts the app by its attributes as Android does, keeps
// its activities, services, dialogs and notifications, runs its code on one main thread, takes the user's
// commands one a line and shows the screen after each.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Android.Emulation
{
    public sealed class Device
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        readonly Assembly app;
        readonly Type resource;
        readonly Looper looper = new();
        readonly List<Activity> activities = new();
        readonly Dictionary<Type, Service> services = new();
        readonly Dictionary<int, Notification> notifications = new();
        readonly Dictionary<string, XElement> resourceFiles = new();
        int startId;

        internal readonly List<AlertDialog> Dialogs = new();
        internal readonly Dictionary<string, string> Channels = new();
        internal readonly List<string> Events = new();

        public static Device Current { get; private set; }
        public string AppName => app.GetName().Name;
        Activity Top => activities.LastOrDefault();
        AlertDialog Dialog => Dialogs.LastOrDefault(d => d.Owner == Top);

        /// <summary>Starts the app in a new process: its static state anew, the Application created and
        /// the MainLauncher activity started.</summary>
        public Device(Assembly app)
        {
            Current = this;
            this.app = app;
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            Geolocation.Fix = null;
            // As on a phone, the app's files folder exists before the app starts.
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            var types = app.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
            foreach (var type in types)
            {
                // Android starts the app in a new process, but here the app's types stay loaded.
                // Each static field that is neither constant nor readonly is reset to its default,
                // and then the type's static initializer is called again.
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    field.SetValue(null, null);
                if (type.TypeInitializer != null)
                    unsafe { ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
            }
            var appType = types.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            resource = app.GetType(appType.Namespace + ".Resource", true);
            Run(() =>
            {
                var application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
                application.StartActivity(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            });
        }

        public void Run(TextReader input, TextWriter output)
        {
            output.Write(Screen());
            for (string line; (line = input.ReadLine()) != null && line.Trim() != "quit";)
                output.Write(Do(line));
        }

        /// <summary>Runs one command, then what the app posts until its work has ended; gives the screen.</summary>
        public string Do(string line)
        {
            string said = null;
            Run(() => said = Command(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries)));
            return (said == null ? "" : said + "\n") + Screen();
        }

        void Run(Action action)
        {
            var outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(looper);
            try
            {
                looper.Post(_ => action(), null);
                // An exception from posted work is recorded as a crash event and the pump goes on
                // with the next item. On Android, an uncaught exception on the main thread ends
                // the app's process.
                looper.Pump(e => Events.Add("app crashed: " + e));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(outer);
            }
        }

        string Command(string[] words)
        {
            string Arg(int i) => words.Length > i ? words[i] : "";
            View view;
            switch (Arg(0))
            {
                case "type":
                    if ((view = Find(Arg(1))) is not EditText edit) return "no text field " + Arg(1);
                    edit.Text = Arg(2);
                    return null;
                case "tap":
                    if ((view = Find(Arg(1))) == null) return "no view " + Arg(1);
                    if (!view.Enabled || !view.Clickable) return Arg(1) + " is unavailable";
                    view.PerformClick();
                    return null;
                case "check":
                    if ((view = Find(Arg(1))) is not RadioButton radio) return "no radio button " + Arg(1);
                    radio.Checked = true;
                    return null;
                case "item":
                    var list = Top?.ContentView?.Tree(true).OfType<ListView>().FirstOrDefault();
                    if (Dialog != null || list?.Adapter == null || !int.TryParse(Arg(1), out var row) || row < 0 || row >= list.Adapter.Count) return "no row " + Arg(1);
                    list.PerformItemClick(row);
                    return null;
                case "menu":
                    var item = Dialog == null ? Top?.Menu?.Items.FirstOrDefault(i => Name("Id", i.ItemId) == Arg(1)) : null;
                    if (item == null) return "no menu item " + Arg(1);
                    Top.OnOptionsItemSelected(item);
                    return null;
                case "ok":
                case "cancel":
                    if (Dialog == null) return "no dialog";
                    Dialog.Press(Arg(0) == "ok");
                    return null;
                case "back":
                    if (Dialog != null) Dialog.Dismiss();
                    else Top?.OnBackPressed();
                    return null;
                case "notification":
                    var action = notifications.Values.LastOrDefault()?.Actions.FirstOrDefault();
                    if (action == null) return "no notification";
                    action.ActionIntent.Send();
                    return null;
                case "gps":
                    if (!double.TryParse(Arg(1), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                        || !double.TryParse(Arg(2), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)) return "gps LAT LON";
                    Geolocation.Fix = new Location(lat, lon);
                    return null;
                case "net" when Arg(1) is "on" or "off":
                    Connectivity.NetworkAccess = Arg(1) == "on" ? NetworkAccess.Internet : NetworkAccess.None;
                    return null;
                default:
                    return "unknown command: " + string.Join(' ', words);
            }
        }

        // A view of the dialog on top, else of the top activity, by id name or, for a view with no id, by kind.
        View Find(string name)
        {
            var id = resource.GetNestedType("Id")?.GetField(name);
            return (Dialog != null ? Dialog.View : Top?.ContentView)?.Tree(true)
                .FirstOrDefault(v => id != null ? v.Id == (int)id.GetRawConstantValue() : v.Id == 0 && v.GetType().Name == name);
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            // Android throws during layout when an adapter's data changes without a notification.
            // Here the check runs only when the screen is drawn, and the app keeps running.
            if (Top?.ContentView?.Tree(true).OfType<ListView>().Any(list => !list.Notified) == true)
                Events.Add("app crashed: the content of the adapter has changed but ListView did not receive a notification");
            foreach (var e in Events) screen.Append("* ").AppendLine(e);
            Events.Clear();
            if (Top == null) return screen.AppendLine("== home screen").ToString();
            screen.AppendLine($"== {Top.GetType().Name}: {Top.Title}");
            Draw(Top.ContentView, "  ", screen);
            foreach (var item in Top.Menu?.Items ?? new List<IMenuItem>())
                screen.AppendLine($"  menu {Name("Id", item.ItemId)}: {item.Title}");
            if (Dialog is AlertDialog dialog)
            {
                screen.AppendLine($"  [dialog] {dialog.Title}");
                if (dialog.Message != null) screen.AppendLine("    " + dialog.Message);
                Draw(dialog.View, "    ", screen);
                if (dialog.Positive != null) screen.AppendLine("    [ok] " + dialog.Positive.Value.Text);
                if (dialog.Negative != null) screen.AppendLine("    [cancel] " + dialog.Negative.Value.Text);
            }
            return screen.ToString();
        }

        void Draw(View view, string indent, StringBuilder screen)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return;
            screen.Append(indent).Append(view.GetType().Name);
            if (view.Id != 0) screen.Append(" #").Append(Name("Id", view.Id));
            if (view is TextView text) screen.Append(" \"").Append(text.Text).Append('"');
            if (view is RadioButton { Checked: true }) screen.Append(" (checked)");
            if (!view.Enabled || view.Listened && !view.Clickable) screen.Append(" (unavailable)");
            if (view.Background != null) screen.Append(" [").Append(view.Background.Name).Append(']');
            screen.AppendLine();
            if (view is ListView { Adapter: not null } list)
                for (int i = 0; i < list.Adapter.Count; i++)
                {
                    screen.AppendLine($"{indent}  row {i}:");
                    Draw(list.Adapter.GetView(i, null, list), indent + "    ", screen);
                }
            foreach (var child in (view as ViewGroup)?.Children ?? new List<View>()) Draw(child, indent + "  ", screen);
        }

        internal void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                // An intent with no component class is not resolved to any other app here; it is
                // only recorded.
                Events.Add($"intent for another app: {intent.Action} {intent.Data}");
                return;
            }
            var below = Top;
            // Android pauses the old activity, then creates, starts and resumes the new one, and
            // only then stops the old one. Here the old activity is stopped before the new one is
            // created.
            below?.OnPause();
            below?.OnStop();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Title = Text(intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label);
            activities.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            var menu = new Menu();
            if (activity.OnCreateOptionsMenu(menu)) activity.Menu = menu;
        }

        internal void Finish(Activity activity)
        {
            // Unlike on Android, the finished activity gets no OnPause, OnStop or OnDestroy. The
            // activity shown again gets OnStart and OnResume without OnRestart.
            bool wasTop = activity == Top;
            activities.Remove(activity);
            Dialogs.RemoveAll(d => d.Owner == activity);
            if (!wasTop || Top == null) return;
            Top.OnStart();
            Top.OnResume();
        }

        internal void StartService(Intent intent)
        {
            if (!services.TryGetValue(intent.Component, out var service))
                services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
            service.OnStartCommand(intent, 0, ++startId);
        }

        /// <summary>
        /// The service is only dropped here; Android would also call its OnDestroy.
        /// </summary>
        internal void StopService(Type type) => services.Remove(type);

        internal void Notify(int id, Notification notification)
        {
            notifications[id] = notification;
            Channels.TryGetValue(notification.Channel ?? "", out var channel);
            Events.Add($"notification ({channel}): {notification.Title} - {notification.Text} [{string.Join(", ", notification.Actions.Select(a => a.Title))}]");
        }

        internal void Cancel(int id)
        {
            if (notifications.Remove(id)) Events.Add("notification removed");
        }

        internal string Name(string kind, int id) =>
            resource.GetNestedType(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name
            ?? throw new InvalidOperationException($"no {kind} resource {id}");

        int Id(string kind, string name) =>
            (int)(resource.GetNestedType(kind)?.GetField(name) ?? throw new InvalidOperationException($"no {kind} resource {name}")).GetRawConstantValue();

        // Each resource file is read from the app's assembly once.
        XElement Xml(string path)
        {
            if (resourceFiles.TryGetValue(path, out var xml)) return xml;
            using var stream = app.GetManifestResourceStream(path) ?? throw new InvalidOperationException("no resource file " + path);
            return resourceFiles[path] = XElement.Load(stream);
        }

        internal string GetString(int id) => Text("@string/" + Name("String", id));

        string Text(string value) => value == null || !value.StartsWith("@string/") ? value
            : Xml("values/strings.xml").Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == value[8..])?.Value
              ?? throw new InvalidOperationException("no string " + value);

        internal View Inflate(int layout, Context context) => Build(Xml($"layout/{Name("Layout", layout)}.xml"), context);

        View Build(XElement element, Context context)
        {
            var type = typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName)
                ?? throw new InvalidOperationException("no view class " + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, context);
            string Attribute(string name) => (string)element.Attribute(A + name);
            if (Attribute("id") is string id) view.Id = Id("Id", id.Split('/')[1]);
            if (view is TextView text && Attribute("text") is string value) text.Text = Text(value);
            view.Visibility = Attribute("visibility") switch { "invisible" => ViewStates.Invisible, "gone" => ViewStates.Gone, _ => ViewStates.Visible };
            if (Attribute("background") is string background) view.Background = context.GetDrawable(Id("Drawable", background.Split('/')[1]));
            foreach (var child in element.Elements()) ((ViewGroup)view).AddView(Build(child, context));
            if (view is RadioButton radio) radio.Checked = Attribute("checked") == "true";
            return view;
        }

        internal void InflateMenu(int menu, Menu into)
        {
            foreach (var item in Xml($"menu/{Name("Menu", menu)}.xml").Elements("item"))
                into.Add(Id("Id", ((string)item.Attribute(A + "id")).Split('/')[1]), Text((string)item.Attribute(A + "title")));
        }

        /// <summary>The main thread: runs what is posted to it, one at a time. Pump returns when no async
        /// operation is left or, while one waits (the location service sleeps for minutes), once nothing has
        /// been posted for a second.</summary>
        sealed class Looper : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
            int operations;

            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public void Pump(Action<Exception> crashed)
            {
                while (queue.TryTake(out var work, Volatile.Read(ref operations) > 0 ? 1000 : 0))
                {
                    try { work.Callback(work.State); }
                    catch (Exception e) { crashed(e); }
                }
            }
        }
    }
}
