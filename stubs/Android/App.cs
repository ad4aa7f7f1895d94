// Plain stand-in for the Android host (Mono.Android): Android.App - activities, the application, services and dialogs -
// and the framework's own Manifest and Resource constants.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string SendSms = "android.permission.SEND_SMS";
        }
    }

    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Content = 0x01020002;
            public const int Custom = 0x0102002b;
            public const int Home = 0x0102002c;
            public const int List = 0x0102000a;
            public const int Message = 0x0102000b;
            public const int Text1 = 0x01020014;
            public const int Title = 0x01020016;
        }

        public sealed class Layout
        {
            public const int SelectDialogItem = 0x01090011;
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            public const int SimpleSpinnerItem = 0x01090008;
        }
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public bool Exported { get; set; }
    }

    public class Application : Context
    {
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }
        public static Context Context => AndroidHost.Application;
        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        readonly FrameLayout _content;
        string _title;

        public Activity()
        {
            _content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
            Window = new Window(_content);
            _title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name;
        }

        internal Activity Caller { get; set; }
        internal int RequestCode { get; set; } = -1;
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }
        internal IMenu OptionsMenu { get; private set; }
        internal bool IsDestroyed { get; private set; }
        public Window Window { get; }
        public Intent Intent { get; set; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                TitleChanged();
            }
        }

        public bool IsFinishing { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater(this);

        public void SetContentView(int layoutResID)
        {
            _content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, _content, true);
        }

        public void SetContentView(View view)
        {
            _content.RemoveAllViews();
            _content.AddView(view);
        }

        public View FindViewById(int id) => _content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => _content.FindViewById<T>(id);

        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            AndroidHost.Schedule(() => AndroidHost.Destroy(this));
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.Launch(intent, this, requestCode);
        public void RunOnUiThread(Action action) => AndroidHost.RunOnUi(action);

        public ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // The cursor comes straight from the resolver and is not tied to the activity, unlike
            // Android's managed query, where the activity manages the cursor over its own
            // lifecycle.
            return ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Each permission is answered at once from the host's list of granted ones, with no
            // prompt shown, whereas Android asks the user about any permission not yet granted
            // before it calls back.
            var results = Array.ConvertAll(permissions, p => AndroidHost.IsGranted(p) ? Permission.Granted : Permission.Denied);
            AndroidHost.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnLowMemory() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();
        internal virtual void TitleChanged() { }

        internal void PerformCreate()
        {
            // The saved state is always null here, even where Android would pass the bundle saved
            // before the activity was recreated.
            OnCreate(null);
            if (IsFinishing)
            {
                return;
            }
            var menu = new Menu();
            OptionsMenu = OnCreateOptionsMenu(menu) ? menu : null;
            OnResume();
        }

        internal void PerformResume() => OnResume();

        internal void PerformDestroy()
        {
            IsDestroyed = true;
            OnDestroy();
        }

        internal void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnDestroy() { }
        public void StopSelf() => AndroidHost.StopService(GetType());
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent() { }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly TextView _title;
        readonly FrameLayout _content;
        bool _created;
        bool _showing;
        bool _hidden;

        public Dialog(Context context) : this(context, 0) { }

        /// <summary>
        /// The theme id is ignored here, whereas Android styles the dialog with that theme.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            OwnerActivity = context as Activity;
            var decor = new LinearLayout(context) { Orientation = Orientation.Vertical };
            _title = new TextView(context) { Id = Android.Resource.Id.Title, Visibility = ViewStates.Gone };
            _content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(_title);
            decor.AddView(_content);
            Window = new Window(decor);
        }

        public Context Context { get; }
        public Activity OwnerActivity { get; set; }
        public Window Window { get; }
        public bool IsShowing => _showing && !_hidden;
        internal bool Cancelable { get; private set; } = true;
        internal FrameLayout ContentFrame => _content;
        internal Action Dismissed { get; set; }
        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;

        public void SetTitle(string title)
        {
            _title.Text = title;
            _title.Visibility = string.IsNullOrEmpty(title) ? ViewStates.Gone : ViewStates.Visible;
        }

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetContentView(View view)
        {
            _content.RemoveAllViews();
            _content.AddView(view);
        }

        public void Show()
        {
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
            if (_showing)
            {
                if (_hidden)
                {
                    _hidden = false;
                    AndroidHost.AddDialog(this);
                }
                return;
            }
            _showing = true;
            AndroidHost.AddDialog(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Hide()
        {
            if (_showing && !_hidden)
            {
                _hidden = true;
                AndroidHost.RemoveDialog(this);
            }
        }

        public void Dismiss()
        {
            if (!_showing)
            {
                return;
            }
            _showing = false;
            _hidden = false;
            AndroidHost.RemoveDialog(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
            Dismissed?.Invoke();
        }

        /// <summary>
        /// Cancel only dismisses here, whereas Android first sends the cancel to any cancel
        /// listener and then dismisses.
        /// </summary>
        public void Cancel() => Dismiss();
        protected virtual void OnCreate(Bundle savedInstanceState) { }
    }

    public class AlertDialog : Dialog
    {
        internal readonly AlertController Alert;

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
            Alert = new AlertController(this);
        }

        public Button GetButton(int whichButton) => Alert.GetButton(whichButton);
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton(whichButton, text, handler);
        public void SetMessage(string message) => Alert.SetMessage(message);
        protected override void OnCreate(Bundle savedInstanceState) => Alert.Install();
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1
    }

    public class ProgressDialog : AlertDialog
    {
        readonly ProgressBar _progress;
        bool _indeterminate;
        ProgressDialogStyle _style;

        public ProgressDialog(Context context, int theme) : base(context, theme)
        {
            _progress = new ProgressBar(context) { Indeterminate = true };
            Alert.View = _progress;
        }

        public bool Indeterminate
        {
            get => _indeterminate;
            set
            {
                _indeterminate = value;
                _progress.Indeterminate = value || _style == ProgressDialogStyle.Spinner;
            }
        }

        // A spinner always turns; a horizontal bar shows its progress unless it is indeterminate.
        public void SetProgressStyle(ProgressDialogStyle style)
        {
            _style = style;
            _progress.Indeterminate = _indeterminate || style == ProgressDialogStyle.Spinner;
        }
    }

    // Builds the content of an alert dialog as a view tree: message, custom view, item list and the three buttons.
    internal sealed class AlertController
    {
        readonly Dialog _dialog;
        readonly string[] _buttonText = new string[3];
        readonly EventHandler<DialogClickEventArgs>[] _buttonHandler = new EventHandler<DialogClickEventArgs>[3];
        readonly Button[] _buttons = new Button[3];
        TextView _messageView;
        string _message;
        string[] _items;
        int _choiceMode;
        int _checkedItem = -1;
        bool[] _checkedItems;
        EventHandler<DialogClickEventArgs> _itemHandler;
        EventHandler<DialogMultiChoiceClickEventArgs> _multiHandler;

        public AlertController(Dialog dialog)
        {
            _dialog = dialog;
        }

        public View View { get; set; }
        static int Slot(int which) => which == (int)DialogButtonType.Positive ? 0 : which == (int)DialogButtonType.Negative ? 1 : which == (int)DialogButtonType.Neutral ? 2 : -1;

        public void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            // A number other than the three button types gives slot -1, which throws
            // IndexOutOfRangeException here, where Android throws IllegalArgumentException.
            var slot = Slot(which);
            _buttonText[slot] = text;
            _buttonHandler[slot] = handler;
        }

        public Button GetButton(int which)
        {
            var slot = Slot(which);
            return slot < 0 ? null : _buttons[slot];
        }

        public void SetMessage(string message)
        {
            _message = message;
            if (_messageView != null)
            {
                _messageView.Text = message;
                _messageView.Visibility = string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
        {
            _items = items;
            _itemHandler = handler;
        }

        public void SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
        {
            SetItems(items, handler);
            _choiceMode = 1;
            _checkedItem = checkedItem;
        }

        public void SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
        {
            _items = items;
            _multiHandler = handler;
            _choiceMode = 2;
            _checkedItems = checkedItems ?? new bool[items.Length];
        }

        public void Install()
        {
            var context = _dialog.Context;
            var panel = new LinearLayout(context) { Orientation = Orientation.Vertical };
            _messageView = new TextView(context) { Id = Android.Resource.Id.Message };
            SetMessage(_message);
            panel.AddView(_messageView);
            if (View != null)
            {
                var custom = new FrameLayout(context) { Id = Android.Resource.Id.Custom };
                custom.AddView(View);
                panel.AddView(custom);
            }
            if (_items != null)
            {
                var list = new ListView(context) { Id = Android.Resource.Id.List };
                var adapter = new ChoiceAdapter(this);
                list.Adapter = adapter;
                list.ItemClick += (sender, e) => OnItemClick(e.Position, adapter);
                panel.AddView(list);
            }
            var bar = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            int[] ids = { Android.Resource.Id.Button1, Android.Resource.Id.Button2, Android.Resource.Id.Button3 };
            int[] which = { (int)DialogButtonType.Positive, (int)DialogButtonType.Negative, (int)DialogButtonType.Neutral };
            for (int i = 0; i < 3; i++)
            {
                if (_buttonText[i] == null)
                {
                    continue;
                }
                var handler = _buttonHandler[i];
                var code = which[i];
                var button = new Button(context) { Id = ids[i], Text = _buttonText[i] };
                // The button's own click runs the handler and dismisses; subscribing Click replaces this, as on Android.
                button.OwnClick = () =>
                {
                    handler?.Invoke(_dialog, new DialogClickEventArgs(code));
                    _dialog.Dismiss();
                };
                _buttons[i] = button;
                bar.AddView(button);
            }
            panel.AddView(bar);
            _dialog.ContentFrame.AddView(panel);
        }

        void OnItemClick(int position, BaseAdapter adapter)
        {
            switch (_choiceMode)
            {
                case 0:
                    _itemHandler?.Invoke(_dialog, new DialogClickEventArgs(position));
                    _dialog.Dismiss();
                    break;
                case 1:
                    _checkedItem = position;
                    adapter.NotifyDataSetChanged();
                    _itemHandler?.Invoke(_dialog, new DialogClickEventArgs(position));
                    break;
                default:
                    _checkedItems[position] = !_checkedItems[position];
                    adapter.NotifyDataSetChanged();
                    _multiHandler?.Invoke(_dialog, new DialogMultiChoiceClickEventArgs(position, _checkedItems[position]));
                    break;
            }
        }

        sealed class ChoiceAdapter : BaseAdapter
        {
            readonly AlertController _owner;

            public ChoiceAdapter(AlertController owner)
            {
                _owner = owner;
            }

            public override int Count => _owner._items.Length;
            public override Java.Lang.Object GetItem(int position) => _owner._items[position];
            public override long GetItemId(int position) => position;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                if (_owner._choiceMode == 0)
                {
                    var item = convertView as TextView ?? new TextView(parent.Context) { Id = Android.Resource.Id.Text1 };
                    item.Text = _owner._items[position];
                    return item;
                }
                var row = convertView as CheckedTextView ?? new CheckedTextView(parent.Context) { Id = Android.Resource.Id.Text1 };
                row.Text = _owner._items[position];
                row.Checked = _owner._choiceMode == 1 ? position == _owner._checkedItem : _owner._checkedItems[position];
                return row;
            }
        }
    }
}
