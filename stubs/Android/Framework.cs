// Stand-in for the Android host (Mono.Android and the support library): only the types and members the
// app calls, in their real namespaces. What they do on a phone is done here by Android.Emulation.Device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Emulation;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Java.Lang
{
    public class Object { }
}

namespace Android
{
    public static class Manifest { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public class JavaObject : Java.Lang.Object
    {
        public JavaObject(object instance) { Instance = instance; }
        public object Instance { get; }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new();
    }

    public interface IBinder { }

    public enum BuildVersionCodes { O = 26 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports API level 26 whatever the host is; on a phone it reports the device's
            /// own version.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, ClassNumber = 2 }
}

namespace Android.Util
{
    public static class Log { }
}

namespace Android.Graphics
{
    public sealed class Canvas { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string name) { Name = name; }
        internal string Name { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        public string GetString(int id) => Device.Current.GetString(id);
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartActivity(Intent intent) => Device.Current.StartActivity(intent);
        public void StartService(Intent service) => Device.Current.StartService(service);
        public void StartForegroundService(Intent service) => Device.Current.StartService(service);
        public string GetString(int resId) => Device.Current.GetString(resId);
        public string GetText(int resId) => Device.Current.GetString(resId);
        public Res.Resources Resources => new Res.Resources();
        public Drawable GetDrawable(int id) => new Drawable(Device.Current.Name("Drawable", id));
        /// <summary>
        /// Only the notification service exists here, and any other name gives null, where Android
        /// returns that service.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? new NotificationManager() : null;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly Dictionary<string, object> extras = new();

        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        internal Type Component { get; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtras(Bundle extras)
        {
            foreach (var pair in extras.Map) this.extras[pair.Key] = pair.Value;
            return this;
        }
        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var value) ? (int)value : defaultValue;
    }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        internal View ContentView;
        internal Menu Menu;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater();

        public void SetContentView(int layoutResID) => ContentView = Device.Current.Inflate(layoutResID, this);
        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);
        public void Finish() => Device.Current.Finish(this);

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Content.PM.Permission[] grantResults) { }
    }

    public enum StartCommandResult { Sticky = 1, NotSticky = 2 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : Context
    {
        int foregroundId;

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);

        public void StartForeground(int id, Notification notification)
        {
            foregroundId = id;
            Device.Current.Notify(id, notification);
        }
        public void StopForeground(bool removeNotification)
        {
            if (removeNotification) Device.Current.Cancel(foregroundId);
        }
        /// <summary>
        /// Only forgets the service; Android would also call its OnDestroy.
        /// </summary>
        public void StopSelf() => Device.Current.StopService(GetType());
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        internal string Id { get; }
        internal string Name { get; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) => Device.Current.Channels[channel.Id] = channel.Name;
    }

    public class Notification : Java.Lang.Object
    {
        internal string Channel, Title, Text;
        internal readonly List<Action> Actions = new();

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new();
            public Builder(Context context, string channelId) { notification.Channel = channelId; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// The icon and the ongoing flag are ignored here. On Android they are kept on the
            /// notification, and the ongoing flag stops the user from dismissing it.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                notification.Actions.Add(new Action(icon, title, intent));
                return this;
            }
            public Notification Build() => notification;
        }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent) { Title = title; ActionIntent = intent; }
            internal string Title { get; }
            public PendingIntent ActionIntent { get; }

            public class Builder : Java.Lang.Object
            {
                readonly Action action;
                public Builder(int icon, string title, PendingIntent intent) { action = new Action(icon, title, intent); }
                public Action Build() => action;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly Intent intent;
        readonly bool activity;

        PendingIntent(Context context, Intent intent, bool activity) { this.context = context; this.intent = intent; this.activity = activity; }

        /// <summary>
        /// The request code and flags are ignored, so each call gives a new pending intent. Android
        /// matches an existing one by its intent and request code and applies the flags to it.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(context, intent, true);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(context, intent, false);

        public void Send()
        {
            if (activity) context.StartActivity(intent);
            else context.StartService(intent);
        }
    }
}

namespace Android.Support.V4.App
{
    public static class NotificationCompat { }
}

namespace Android.Support.V7.Widget
{
    public static class RecyclerView { }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity { }

    public class AlertDialog : Java.Lang.Object
    {
        internal Context Owner;
        internal string Title, Message;
        internal View View;
        internal (string Text, EventHandler<DialogClickEventArgs> Handler)? Positive, Negative;
        int layout;

        public void SetTitle(string title) => Title = title;
        public T FindViewById<T>(int id) where T : View => View?.FindViewById<T>(id);
        public void Dismiss() => Device.Current.Dialogs.Remove(this);
        public void Show()
        {
            if (View == null && layout != 0) View = Device.Current.Inflate(layout, Owner);
            if (!Device.Current.Dialogs.Contains(this)) Device.Current.Dialogs.Add(this);
        }

        internal void Press(bool positive)
        {
            var button = positive ? Positive : Negative;
            Dismiss();
            button?.Handler?.Invoke(this, new DialogClickEventArgs());
        }

        public class Builder
        {
            readonly AlertDialog dialog = new();
            public Builder(Context context) { dialog.Owner = context; }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetView(View view) { dialog.View = view; return this; }
            public Builder SetView(int layoutResId) { dialog.layout = layoutResId; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Positive = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Negative = (text, handler); return this; }
            public AlertDialog Create() => dialog;
        }
    }
}
