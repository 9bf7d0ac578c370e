// Stand-in for the Android host's views and widgets (Android.Views, Android.Widget): only what the app
// calls. Layouts are built from the app's XML by Android.Emulation.Device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Emulation;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        EventHandler click;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public Drawable Background { get; set; }
        internal bool Listened => click != null;
        internal ViewGroup Parent { get; set; }

        // As on Android, giving a view a click listener makes it clickable.
        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove { click -= value; }
        }

        internal void PerformClick() => click?.Invoke(this, EventArgs.Empty);
        public T FindViewById<T>(int id) where T : View => Tree(false).OfType<T>().FirstOrDefault(v => v.Id == id);

        internal IEnumerable<View> Tree(bool shownOnly) =>
            shownOnly && Visibility != ViewStates.Visible ? Enumerable.Empty<View>()
                : new[] { this }.Concat((this as ViewGroup)?.Children.SelectMany(c => c.Tree(shownOnly)) ?? Enumerable.Empty<View>());
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new();
        public ViewGroup(Context context) : base(context) { }
        public void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
    }

    public interface IMenu { }

    internal sealed class Menu : IMenu
    {
        internal readonly List<IMenuItem> Items = new();
        sealed record Item(int ItemId, string Title) : IMenuItem;
        internal void Add(int id, string title) => Items.Add(new Item(id, title));
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu) => Device.Current.InflateMenu(menuRes, (Menu)menu);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root)
        {
            var view = Device.Current.Inflate(resource, context);
            root?.AddView(view);
            return root ?? view;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; } = "";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Clickable = true; }
        /// <summary>
        /// The input type is ignored in this stub, whereas Android applies it to how the field
        /// takes and shows input.
        /// </summary>
        public void SetRawInputType(Android.Text.InputTypes type) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
    }

    public class RadioButton : Button
    {
        bool isChecked;
        public RadioButton(Context context) : base(context) { }

        // One checked button per RadioGroup: checking one unchecks the others in its group.
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (value && Parent is RadioGroup group)
                    foreach (var other in group.Children.OfType<RadioButton>()) other.isChecked = false;
                isChecked = value;
            }
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        BaseAdapter adapter;
        int itemCount;
        public ListView(Context context) : base(context) { }
        public BaseAdapter Adapter
        {
            get => adapter;
            // Setting a null adapter throws here when its count is read, unlike Android's
            // ListView, which accepts a null adapter.
            set { adapter = value; itemCount = value.Count; value.Changed += () => itemCount = value.Count; }
        }
        // As on Android, the list can only be laid out when each change of its adapter's count was notified.
        internal bool Notified => adapter == null || adapter.Count == itemCount;
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public Java.Lang.Object GetItemAtPosition(int position) => Adapter.GetItem(position);
        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event System.Action Changed;
        public void NotifyDataSetChanged() => Changed?.Invoke();
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => new Android.Runtime.JavaObject(this[position]);
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string text;
        public Toast(Context context) { }
        /// <summary>
        /// The context and the duration are ignored in this stub; Android shows a toast on screen
        /// for a short or long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { text = text };
        /// <summary>
        /// Show only records the text as a device event here, while Android displays the toast over
        /// the app.
        /// </summary>
        public void Show() => Device.Current.Events.Add("toast: " + text);
    }
}
