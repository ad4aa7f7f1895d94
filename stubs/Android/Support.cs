// Plain stand-in for the Android host: the Android Support libraries EasySet uses (v4 fragments, pager, compat helpers;
// v7 AppCompat activity, action bar, alert dialog, toolbar, RecyclerView; design TabLayout and TextInputLayout).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class FragmentActivity : Activity
    {
        FragmentManager _fragments;

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);

        // Results asked for by a fragment carry the fragment's index in the high bits and go back to that fragment.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            var index = requestCode >> 16;
            if (index != 0)
            {
                SupportFragmentManager.FindByIndex(index)?.OnActivityResult(requestCode & 0xffff, resultCode, data);
                return;
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStack())
            {
                base.OnBackPressed();
            }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal FragmentManager Manager { get; set; }
        internal int Index { get; set; }
        internal int ContainerId { get; set; }
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public View View { get; internal set; }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if ((requestCode & 0xffff0000) != 0)
            {
                throw new ArgumentException("Can only use lower 16 bits for requestCode");
            }
            Activity.StartActivityForResult(intent, Index << 16 | requestCode);
        }

        internal virtual void PerformCreateView(ViewGroup container)
        {
            // Saved state never comes back in this stub: each lifecycle call gets a null bundle,
            // whereas Android passes the saved bundle to a fragment recreated along with its
            // activity.
            View = OnCreateView(LayoutInflater.From(Activity), container, null);
            if (View != null && container != null)
            {
                container.Attach(View, -1);
            }
            OnActivityCreated(null);
        }

        internal virtual void PerformDestroyView()
        {
            View?.ParentGroup?.Detach(View);
            View = null;
        }
    }

    public class DialogFragment : Fragment
    {
        bool _cancelable = true;

        public Android.App.Dialog Dialog { get; private set; }

        public bool Cancelable
        {
            get => _cancelable;
            set
            {
                _cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity, 0);
        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
        public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        public virtual void Dismiss()
        {
            if (Dialog != null && Dialog.IsShowing)
            {
                Dialog.Dismiss();
            }
            else
            {
                Manager?.DismissFragment(this);
            }
        }

        public virtual void OnDismiss(IDialogInterface dialog) => Manager?.DismissFragment(this);

        // A dialog fragment's view goes into its dialog, which is shown once the fragment is created.
        internal override void PerformCreateView(ViewGroup container)
        {
            // The dialog is made even for a fragment added to a container, whereas Android's
            // DialogFragment shows its view in that container instead of a dialog when it has a
            // container id.
            var dialog = OnCreateDialog(null);
            Dialog = dialog;
            View = OnCreateView(LayoutInflater.From(Activity), null, null);
            if (View != null)
            {
                dialog.SetContentView(View);
            }
            dialog.SetCancelable(_cancelable);
            dialog.OwnerActivity = Activity;
            dialog.Dismissed = () => OnDismiss(dialog);
            OnActivityCreated(null);
            dialog.Show();
        }

        internal override void PerformDestroyView()
        {
            var dialog = Dialog;
            if (dialog != null)
            {
                dialog.Dismissed = null;
                dialog.Dismiss();
            }
            base.PerformDestroyView();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        int _nextIndex;
        int _nextBackStackId;

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => tag == null ? null : _added.LastOrDefault(f => f.Tag == tag);
        internal Fragment FindByIndex(int index) => _added.FirstOrDefault(f => f.Index == index);
        internal int NextBackStackId() => _nextBackStackId++;

        internal void Execute(FragmentTransaction transaction)
        {
            foreach (var op in transaction.Ops)
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add:
                        AddFragment(op.Fragment, op.ContainerId, op.Tag, null);
                        break;
                    case FragmentTransaction.OpKind.Remove:
                        RemoveFragment(op.Fragment);
                        break;
                    default:
                        op.Replaced = _added.Where(f => f.ContainerId == op.ContainerId).ToList();
                        op.Replaced.ForEach(RemoveFragment);
                        AddFragment(op.Fragment, op.ContainerId, op.Tag, null);
                        break;
                }
            }
            if (transaction.OnBackStack)
            {
                _backStack.Add(transaction);
            }
        }

        internal bool PopBackStack()
        {
            if (_backStack.Count == 0)
            {
                return false;
            }
            var transaction = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            foreach (var op in Enumerable.Reverse(transaction.Ops))
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add:
                        RemoveFragment(op.Fragment);
                        break;
                    case FragmentTransaction.OpKind.Remove:
                        AddFragment(op.Fragment, op.Fragment.ContainerId, op.Fragment.Tag, null);
                        break;
                    default:
                        RemoveFragment(op.Fragment);
                        op.Replaced.ForEach(f => AddFragment(f, f.ContainerId, f.Tag, null));
                        break;
                }
            }
            return true;
        }

        // A dismissed dialog fragment leaves, and so does the back stack entry that showed it.
        internal void DismissFragment(DialogFragment fragment)
        {
            _backStack.RemoveAll(t => t.Ops.Any(op => op.Kind == FragmentTransaction.OpKind.Add && op.Fragment == fragment));
            RemoveFragment(fragment);
        }

        internal void AddFragment(Fragment fragment, int containerId, string tag, ViewGroup container)
        {
            if (_added.Contains(fragment))
            {
                throw new InvalidOperationException("Fragment already added: " + fragment);
            }
            container ??= containerId == 0 ? null : _activity.FindViewById(containerId) as ViewGroup
                ?? throw new InvalidOperationException($"No view found for id 0x{containerId:x} for fragment {fragment.GetType().Name}");
            fragment.Manager = this;
            fragment.Activity = _activity;
            fragment.Tag = tag ?? fragment.Tag;
            fragment.ContainerId = containerId;
            if (fragment.Index == 0)
            {
                fragment.Index = ++_nextIndex;
            }
            _added.Add(fragment);
            fragment.OnCreate(null);
            fragment.PerformCreateView(container);
        }

        internal void RemoveFragment(Fragment fragment)
        {
            if (_added.Remove(fragment))
            {
                fragment.PerformDestroyView();
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal enum OpKind
        {
            Add,
            Remove,
            Replace
        }

        internal sealed class Op
        {
            public OpKind Kind;
            public int ContainerId;
            public Fragment Fragment;
            public string Tag;
            public List<Fragment> Replaced;
        }

        readonly FragmentManager _manager;
        bool _committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        internal List<Op> Ops { get; } = new List<Op>();
        internal bool OnBackStack { get; private set; }

        FragmentTransaction Push(OpKind kind, int containerId, Fragment fragment, string tag)
        {
            Ops.Add(new Op { Kind = kind, ContainerId = containerId, Fragment = fragment, Tag = tag });
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag) => Push(OpKind.Add, 0, fragment, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Push(OpKind.Add, containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Push(OpKind.Add, containerViewId, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Push(OpKind.Replace, containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Push(OpKind.Replace, containerViewId, fragment, tag);
        public FragmentTransaction Remove(Fragment fragment) => Push(OpKind.Remove, 0, fragment, null);

        public FragmentTransaction AddToBackStack(string name)
        {
            // The name is not kept, whereas Android stores it so the back stack can be popped back
            // to the entry of that name, which this manager does not offer.
            OnBackStack = true;
            return this;
        }

        // As on Android, the transaction runs on the UI thread after the current work.
        public int Commit()
        {
            if (_committed)
            {
                throw new InvalidOperationException("commit already called");
            }
            _committed = true;
            AndroidHost.Schedule(() => _manager.Execute(this));
            return OnBackStack ? _manager.NextBackStackId() : -1;
        }
    }

    public abstract class FragmentStatePagerAdapter : PagerAdapter
    {
        readonly FragmentManager _manager;

        public FragmentStatePagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // The page's fragment is added at once, outside any transaction, and no state is kept
            // for destroyed pages, whereas Android's FragmentStatePagerAdapter saves each removed
            // page's fragment state and hands it back when the page is made again.
            var fragment = GetItem(position);
            _manager.AddFragment(fragment, container.Id, null, container);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => _manager.RemoveFragment((Fragment)@object);
        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        public abstract int Count { get; }
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);
        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object);
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToArray())
            {
                observer.OnChanged();
            }
        }

        public void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);
        public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);
    }

    public class ViewPager : ViewGroup
    {
        readonly Dictionary<int, Java.Lang.Object> _items = new Dictionary<int, Java.Lang.Object>();
        readonly ChangeObserver _observer;
        PagerAdapter _adapter;
        int _current;
        int _limit = 1;
        bool _populateRequested;

        public ViewPager(Context context) : base(context)
        {
            _observer = new ChangeObserver(DataSetChanged);
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _observer = new ChangeObserver(DataSetChanged);
        }

        internal event Action AdapterChanged;
        internal event Action<int> PageSelected;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.UnregisterDataSetObserver(_observer);
                    foreach (var item in _items)
                    {
                        _adapter.DestroyItem(this, item.Key, item.Value);
                    }
                    _items.Clear();
                }
                _adapter = value;
                _current = 0;
                _adapter?.RegisterDataSetObserver(_observer);
                RequestPopulate();
                AdapterChanged?.Invoke();
            }
        }

        public int OffscreenPageLimit
        {
            get => _limit;
            set
            {
                _limit = Math.Max(1, value);
                RequestPopulate();
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // smoothScroll is ignored, so the page changes without animation, whereas Android
            // scrolls to the new page.
            if (_adapter == null || _adapter.Count == 0)
            {
                return;
            }
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            if (item != _current)
            {
                _current = item;
                RequestPopulate();
                PageSelected?.Invoke(item);
            }
        }

        internal Android.Views.View CurrentPageView => _adapter != null && _items.TryGetValue(_current, out var item)
            ? Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(c => _adapter.IsViewFromObject(c, item))
            : null;

        void RequestPopulate()
        {
            if (!_populateRequested)
            {
                _populateRequested = true;
                AndroidHost.Schedule(Populate);
            }
        }

        // Pages within OffscreenPageLimit of the current one are instantiated; the others are destroyed.
        void Populate()
        {
            _populateRequested = false;
            if (_adapter == null)
            {
                return;
            }
            var count = _adapter.Count;
            _current = count == 0 ? 0 : Math.Clamp(_current, 0, count - 1);
            int first = Math.Max(0, _current - _limit), last = Math.Min(count - 1, _current + _limit);
            foreach (var item in _items.Where(i => i.Key < first || i.Key > last).ToArray())
            {
                _items.Remove(item.Key);
                _adapter.DestroyItem(this, item.Key, item.Value);
            }
            for (int i = first; i <= last; i++)
            {
                if (!_items.ContainsKey(i))
                {
                    _items[i] = _adapter.InstantiateItem(this, i);
                }
            }
        }

        void DataSetChanged()
        {
            var kept = new Dictionary<int, Java.Lang.Object>();
            foreach (var item in _items)
            {
                var position = _adapter.GetItemPosition(item.Value);
                if (position == PagerAdapter.PositionNone)
                {
                    _adapter.DestroyItem(this, item.Key, item.Value);
                }
                else
                {
                    kept[position == PagerAdapter.PositionUnchanged ? item.Key : position] = item.Value;
                }
            }
            _items.Clear();
            foreach (var item in kept)
            {
                _items[item.Key] = item.Value;
            }
            RequestPopulate();
        }
    }
}

namespace Android.Support.V7.App
{
    using Android.Support.V4.App;
    using Android.Support.V7.Widget;

    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar, this);
        internal override void TitleChanged() => SupportActionBar?.ShowTitle();
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Toolbar _toolbar;
        readonly Activity _activity;
        bool _showTitle = true;
        bool _homeAsUp;
        Drawable _upIndicator;

        internal ActionBar(Toolbar toolbar, Activity activity)
        {
            _toolbar = toolbar;
            _activity = activity;
            ShowTitle();
        }

        internal void ShowTitle() => _toolbar.Title = _showTitle ? _activity.Title : null;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            _homeAsUp = showHomeAsUp;
            // Until SetHomeAsUpIndicator is called, a blank Drawable is shown, whereas AppCompat
            // shows the up arrow from the theme.
            _toolbar.NavigationIcon = showHomeAsUp ? _upIndicator ?? new Drawable() : null;
        }

        // A toolbar's navigation button is enabled whenever it is shown.
        public void SetHomeButtonEnabled(bool enabled) { }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
            _showTitle = showTitle;
            ShowTitle();
        }

        public void SetHomeAsUpIndicator(int resId)
        {
            // AppCompat takes 0 to mean the theme's default indicator, whereas here 0 goes to
            // GetDrawable like any other id.
            _upIndicator = _activity.Resources.GetDrawable(resId);
            if (_homeAsUp)
            {
                _toolbar.NavigationIcon = _upIndicator;
            }
        }
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    public class AlertDialog : AppCompatDialog
    {
        internal readonly AlertController Alert;

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
            Alert = new AlertController(this);
        }

        public Button GetButton(int whichButton) => Alert.GetButton(whichButton);
        protected override void OnCreate(Bundle savedInstanceState) => Alert.Install();

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly int _theme;
            readonly List<Action<AlertDialog>> _setup = new List<Action<AlertDialog>>();

            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId)
            {
                _context = context;
                _theme = themeResId;
            }

            Builder With(Action<AlertDialog> step)
            {
                _setup.Add(step);
                return this;
            }

            public Builder SetTitle(string title) => With(d => d.SetTitle(title));
            public Builder SetMessage(string message) => With(d => d.Alert.SetMessage(message));
            public Builder SetView(Android.Views.View view) => With(d => d.Alert.View = view);
            public Builder SetCancelable(bool cancelable) => With(d => d.SetCancelable(cancelable));
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => With(d => d.Alert.SetItems(items, handler));

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
                => With(d => d.Alert.SetSingleChoiceItems(items, checkedItem, handler));

            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
                => With(d => d.Alert.SetMultiChoiceItems(items, checkedItems, handler));

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
                => With(d => d.Alert.SetButton((int)DialogButtonType.Positive, text, handler));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
                => With(d => d.Alert.SetButton((int)DialogButtonType.Negative, text, handler));

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
                => With(d => d.Alert.SetButton((int)DialogButtonType.Neutral, text, handler));

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context, _theme);
                _setup.ForEach(step => step(dialog));
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
        public Drawable NavigationIcon { get; set; }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        /// <summary>
        /// The context is ignored and there is no orientation or scrolling, so the rows are simply
        /// attached in adapter order.
        /// </summary>
        public LinearLayoutManager(Context context) { }
    }

    public class RecyclerView : ViewGroup
    {
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        Adapter _adapter;
        LayoutManager _layout;
        bool _layoutRequested;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            RequestRows();
        }

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Recyclers.Remove(this);
            _holders.Clear();
            RemoveAllViews();
            _adapter = adapter;
            _adapter?.Recyclers.Add(this);
            RequestRows();
        }

        internal void RequestRows()
        {
            if (!_layoutRequested)
            {
                _layoutRequested = true;
                AndroidHost.Schedule(LayoutRows);
            }
        }

        // One holder per position: a holder of the same view type is rebound, otherwise the adapter creates one.
        void LayoutRows()
        {
            _layoutRequested = false;
            if (_adapter == null || _layout == null)
            {
                return;
            }
            var count = _adapter.ItemCount;
            // Each item gets a holder and an attached view at once, whereas Android's RecyclerView
            // creates holders only for the rows on screen and recycles them while scrolling.
            for (int i = 0; i < count; i++)
            {
                var type = _adapter.GetItemViewType(i);
                if (i >= _holders.Count || _holders[i].ItemViewType != type)
                {
                    var holder = _adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                    if (i < _holders.Count)
                    {
                        _holders[i] = holder;
                    }
                    else
                    {
                        _holders.Add(holder);
                    }
                }
                _holders[i].AdapterPosition = i;
                _adapter.OnBindViewHolder(_holders[i], i);
            }
            foreach (var stale in _holders.Skip(count))
            {
                stale.AdapterPosition = NoPosition;
            }
            _holders.RemoveRange(count, _holders.Count - count);
            RemoveAllViews();
            foreach (var holder in _holders)
            {
                holder.ItemView.ParentGroup?.Detach(holder.ItemView);
                Attach(holder.ItemView, -1);
            }
        }

        public const int NoPosition = -1;

        public abstract class LayoutManager : Java.Lang.Object { }

        public abstract class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(Android.Views.View itemView)
            {
                ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView), "itemView may not be null");
            }

            public Android.Views.View ItemView { get; set; }
            public int AdapterPosition { get; internal set; } = NoPosition;
            public int ItemViewType { get; internal set; }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal List<RecyclerView> Recyclers { get; } = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public virtual long GetItemId(int position) => NoPosition;
            public virtual int GetItemViewType(int position) => 0;
            /// <summary>
            /// Each notify call, whatever positions it names, rebinds every row at the next
            /// scheduled layout, whereas Android updates just the named items and animates the
            /// change.
            /// </summary>
            void Relayout() => Recyclers.ForEach(r => r.RequestRows());
            public void NotifyDataSetChanged() => Relayout();
            public void NotifyItemChanged(int position) => Relayout();
            public void NotifyItemInserted(int position) => Relayout();
            public void NotifyItemRemoved(int position) => Relayout();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Relayout();
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class TabLayout : FrameLayout
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;
        readonly List<Tab> _tabs = new List<Tab>();
        readonly ChangeObserver _observer;
        ViewPager _pager;
        PagerAdapter _adapter;
        int _selected = -1;

        public TabLayout(Context context) : base(context)
        {
            _observer = new ChangeObserver(BuildTabs);
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _observer = new ChangeObserver(BuildTabs);
        }

        /// <summary>
        /// TabMode is only stored and changes nothing here, and tabs are plain objects with no
        /// views, whereas the design library lays out tab views according to the mode.
        /// </summary>
        public int TabMode { get; set; } = ModeFixed;
        public int TabCount => _tabs.Count;
        public int SelectedTabPosition => _selected;
        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        // One tab per page with the page's title; selecting a tab turns the pager to it, and turning the pager selects the tab.
        public void SetupWithViewPager(ViewPager viewPager)
        {
            if (_pager != null)
            {
                _pager.PageSelected -= OnPageSelected;
                _pager.AdapterChanged -= OnAdapterChanged;
            }
            _pager = viewPager;
            if (_pager != null)
            {
                _pager.PageSelected += OnPageSelected;
                _pager.AdapterChanged += OnAdapterChanged;
            }
            OnAdapterChanged();
        }

        void OnAdapterChanged()
        {
            _adapter?.UnregisterDataSetObserver(_observer);
            _adapter = _pager?.Adapter;
            _adapter?.RegisterDataSetObserver(_observer);
            BuildTabs();
        }

        void BuildTabs()
        {
            _tabs.Clear();
            var count = _adapter?.Count ?? 0;
            for (int i = 0; i < count; i++)
            {
                _tabs.Add(new Tab(this, i, _adapter.GetPageTitle(i)));
            }
            _selected = count == 0 ? -1 : Math.Min(_pager.CurrentItem, count - 1);
        }

        void OnPageSelected(int position) => _selected = position;

        void Select(Tab tab)
        {
            _selected = tab.Position;
            _pager?.SetCurrentItem(tab.Position, true);
        }

        public sealed class Tab : Java.Lang.Object
        {
            readonly TabLayout _owner;

            internal Tab(TabLayout owner, int position, string text)
            {
                _owner = owner;
                Position = position;
                Text = text;
            }

            public string Text { get; }
            public int Position { get; }
            public bool IsSelected => _owner._selected == Position;
            public void Select() => _owner.Select(this);
        }
    }

    public class TextInputLayout : LinearLayout
    {
        string _hint;

        public TextInputLayout(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            _hint = Attr(attrs, "hint");
        }

        public EditText EditText => Descendants().OfType<EditText>().FirstOrDefault();

        public string Hint
        {
            // The design library moves the EditText's hint into the layout and clears it on the
            // EditText, whereas here the EditText keeps its hint and it is read through when no
            // hint is set on the layout.
            get => _hint ?? EditText?.Hint;
            set => _hint = value;
        }
    }
}
