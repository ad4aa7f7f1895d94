// Plain stand-in for the Android host (Mono.Android): Android.Views - views keep their state and raise their events when
// tapped; the layout and menu inflaters build from the app's own Resources/layout and Resources/menu files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 0x20000,
        AfterDescendants = 0x40000,
        BlockDescendants = 0x60000
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        EventHandler _click;

        public View(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// Only id and visibility are read from the attributes here; Android's View constructor
        /// also applies attributes such as padding, background, clickable and enabled, which this
        /// stub leaves at their defaults.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context)
        {
            var id = Attr(attrs, "id");
            if (id != null)
            {
                Id = AndroidHost.ResolveId(id);
            }
            switch (Attr(attrs, "visibility"))
            {
                case "invisible":
                    Visibility = ViewStates.Invisible;
                    break;
                case "gone":
                    Visibility = ViewStates.Gone;
                    break;
            }
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        internal static string Attr(IAttributeSet attrs, string name) => attrs?.GetAttributeValue(AndroidHost.AndroidNs, name);
        internal ViewGroup ParentGroup { get; set; }
        public IViewParent Parent => ParentGroup;

        // A click action of the framework's own (a dialog button's); subscribing Click replaces it.
        internal Action OwnClick { get; set; }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; } = NoId;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public event EventHandler Click
        {
            add
            {
                _click += value;
                OwnClick = null;
            }
            remove => _click -= value;
        }

        public event EventHandler<LongClickEventArgs> LongClick;

        public virtual bool PerformClick()
        {
            if (_click != null)
            {
                _click(this, EventArgs.Empty);
                return true;
            }
            if (OwnClick != null)
            {
                OwnClick();
                return true;
            }
            return false;
        }

        public bool PerformLongClick()
        {
            var handler = LongClick;
            if (handler == null)
            {
                return false;
            }
            var args = new LongClickEventArgs(true);
            handler(this, args);
            return args.Handled;
        }

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public virtual void ClearFocus() { }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    public interface IViewParent
    {
    }

    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public int ChildCount => _children.Count;
        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public virtual void AddView(View child) => Attach(child, -1);
        public virtual void RemoveView(View view) => Detach(view);
        public virtual void RemoveViewAt(int index) => Detach(_children[index]);

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToArray())
            {
                Detach(child);
            }
        }

        // The framework adds and removes children through these, never through the virtual AddView/RemoveView*,
        // as Android's own addView(View, LayoutParams) does, so app views that override AddView keep their own lists.
        internal void Attach(View child, int index)
        {
            if (child.ParentGroup != null)
            {
                // Android throws Java.Lang.IllegalStateException with this message; this stub
                // throws InvalidOperationException instead.
                throw new InvalidOperationException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
            }
            child.ParentGroup = this;
            _children.Insert(index < 0 ? _children.Count : index, child);
        }

        internal void Detach(View child)
        {
            if (_children.Remove(child))
            {
                child.ParentGroup = null;
            }
        }

        internal IEnumerable<View> Descendants()
        {
            foreach (var child in _children)
            {
                yield return child;
                if (child is ViewGroup group)
                {
                    foreach (var descendant in group.Descendants())
                    {
                        yield return descendant;
                    }
                }
            }
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(View decorView)
        {
            DecorView = decorView;
        }

        public View DecorView { get; }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetTitle(string title);
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal List<MenuItem> Items { get; } = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        string _title;

        internal MenuItem(int id, string title)
        {
            ItemId = id;
            _title = title;
        }

        public int ItemId { get; }
        public Java.Lang.ICharSequence TitleFormatted => _title == null ? null : new Java.Lang.String(_title);

        public IMenuItem SetTitle(string title)
        {
            _title = title;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            var target = (Menu)menu;
            // Items are gathered from anywhere in the file, so the items of a nested submenu land
            // flat in this one menu, whereas Android's MenuInflater builds a submenu for them;
            // only id and title are read, and the cast above means only menus made by this stub
            // can be filled.
            foreach (var item in XDocument.Load(AndroidHost.MenuFile(menuRes)).Descendants("item"))
            {
                var id = (string)item.Attribute(XName.Get("id", AndroidHost.AndroidNs));
                var title = (string)item.Attribute(XName.Get("title", AndroidHost.AndroidNs));
                target.Items.Add(new MenuItem(id == null ? View.NoId : AndroidHost.ResolveId(id), title));
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        // The AppCompat inflater puts its own widgets in place of these, as it does on Android.
        static readonly HashSet<string> AppCompatWidgets = new HashSet<string> { "TextView", "Button", "EditText", "CheckBox", "ImageView", "ImageButton", "Spinner" };

        static Dictionary<string, Type> _viewTypes;
        readonly Context _context;

        LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view;
            if ((resource >> 24) == 0x01)
            {
                // The framework's list-item layouts are each a single TextView with the id text1.
                view = new TextView(_context) { Id = Android.Resource.Id.Text1 };
            }
            else
            {
                var element = XDocument.Load(AndroidHost.LayoutFile(resource)).Root;
                if (element.Name.LocalName == "merge")
                {
                    if (root == null || !attachToRoot)
                    {
                        // Android raises InflateException with this message; this stub raises
                        // InvalidOperationException.
                        throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                    }
                    InflateChildren(element, root);
                    return root;
                }
                view = Build(element);
            }
            // The layout_width, layout_height and margin attributes never become LayoutParameters,
            // which stays null on inflated views; Android's inflater sets them from the root or
            // parent even when attachToRoot is false.
            if (root != null && attachToRoot)
            {
                root.Attach(view, -1);
                return root;
            }
            return view;
        }

        View Build(XElement element)
        {
            var view = Create(element);
            if (view is ViewGroup group)
            {
                InflateChildren(element, group);
            }
            return view;
        }

        void InflateChildren(XElement parent, ViewGroup group)
        {
            foreach (var element in parent.Elements())
            {
                switch (element.Name.LocalName)
                {
                    // The tag is dropped with no change of focus, whereas Android gives focus to
                    // the enclosing view.
                    case "requestFocus":
                        break;
                    case "include":
                        var layout = AndroidHost.ResolveLayout((string)element.Attribute("layout") ?? View.Attr(new XmlAttributeSet(element), "layout"));
                        var included = XDocument.Load(AndroidHost.LayoutFile(layout)).Root;
                        if (included.Name.LocalName == "merge")
                        {
                            InflateChildren(included, group);
                            break;
                        }
                        var view = Build(included);
                        // Only the include tag's id overrides the included root here; Android's
                        // include also applies its visibility and its layout_ attributes.
                        var id = View.Attr(new XmlAttributeSet(element), "id");
                        if (id != null)
                        {
                            view.Id = AndroidHost.ResolveId(id);
                        }
                        group.Attach(view, -1);
                        break;
                    default:
                        group.Attach(Build(element), -1);
                        break;
                }
            }
        }

        View Create(XElement element)
        {
            var type = ViewType(element.Name.LocalName);
            var constructor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })
                ?? throw new InvalidOperationException($"{type.FullName} has no ({nameof(Context)}, {nameof(IAttributeSet)}) constructor to inflate <{element.Name.LocalName}>.");
            try
            {
                return (View)constructor.Invoke(new object[] { _context, new XmlAttributeSet(element) });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        Type ViewType(string name)
        {
            var framework = typeof(View).Assembly;
            if (!name.Contains('.'))
            {
                if (_context is Android.Support.V7.App.AppCompatActivity && AppCompatWidgets.Contains(name))
                {
                    return framework.GetType("Android.Support.V7.Widget.AppCompat" + name);
                }
                return framework.GetType("Android.Widget." + name) ?? framework.GetType("Android.Views." + name)
                    ?? throw new InvalidOperationException($"Unknown view <{name}>.");
            }
            if (name.StartsWith("com.daimajia.swipe."))
            {
                name = "AndroidSwipeLayout." + name.Substring("com.daimajia.swipe.".Length);
            }
            var key = name.ToLowerInvariant();
            if (_viewTypes == null || !_viewTypes.ContainsKey(key))
            {
                _viewTypes = new Dictionary<string, Type>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var type in types.Where(t => typeof(View).IsAssignableFrom(t) && t.FullName != null))
                    {
                        _viewTypes[type.FullName.ToLowerInvariant()] = type;
                    }
                }
            }
            return _viewTypes.TryGetValue(key, out var found) ? found : throw new InvalidOperationException($"Unknown view <{name}>.");
        }

        sealed class XmlAttributeSet : IAttributeSet
        {
            readonly XElement _element;

            public XmlAttributeSet(XElement element)
            {
                _element = element;
            }

            public string GetAttributeValue(string namespaceUri, string name) => (string)_element.Attribute(XName.Get(name, namespaceUri ?? ""));
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }
}
