// Plain stand-in for the Android host (Mono.Android): Android.Content, Android.OS, preferences, contacts, cursors,
// connectivity, SMS, graphics and display metrics as EasySet uses them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";

        public Context ApplicationContext => AndroidHost.Application;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Resources Resources { get; } = new Resources();
        public Java.IO.File FilesDir => new Java.IO.File(AndroidHost.DataDir);
        public void StartActivity(Intent intent) => AndroidHost.Launch(intent, null, -1);
        public virtual ComponentName StartService(Intent service) => AndroidHost.StartService(service);

        public bool StopService(Intent service)
        {
            // This always returns true here, whatever was running, whereas Android returns true
            // only when a matching service was running and is stopped.
            AndroidHost.StopService(service.ComponentType);
            return true;
        }

        public bool BindService(Intent service, IServiceConnection conn, [GeneratedEnum] Bind flags)
        {
            // This always returns true here, whereas Android returns false when the service cannot
            // be found or bound.
            AndroidHost.BindService(service, conn, flags);
            return true;
        }

        public void UnbindService(IServiceConnection conn) => AndroidHost.UnbindService(conn);

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            AndroidHost.RegisterReceiver(receiver, filter, this);
            // This always returns null here, since no sticky broadcasts are kept, whereas Android
            // returns the current sticky intent that matches the filter, if there is one.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver) => AndroidHost.UnregisterReceiver(receiver);
        public void SendBroadcast(Intent intent) => AndroidHost.SendBroadcast(intent);
        /// <summary>
        /// Only the connectivity name gives a manager here, and every other name gives null,
        /// whereas Android returns system services for many other names.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;
        public Permission CheckSelfPermission(string permission) => AndroidHost.IsGranted(permission) ? Permission.Granted : Permission.Denied;
    }

    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionPick = "android.intent.action.PICK";
        Bundle _extras;

        public Intent() { }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        internal Type ComponentType { get; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        Bundle Put => _extras ??= new Bundle();

        public Intent PutExtra(string name, int value)
        {
            Put.PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            Put.PutLong(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            Put.PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Put.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int[] value)
        {
            Put.PutIntArray(name, value);
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => _extras == null ? defaultValue : _extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public int[] GetIntArrayExtra(string name) => _extras?.GetIntArray(name);
        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={ComponentType?.FullName} }}";
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly string _action;

        public IntentFilter(string action)
        {
            _action = action;
        }

        internal bool HasAction(string action) => _action == action;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        internal ComponentName(Type type)
        {
            ClassName = type.FullName;
        }

        public string ClassName { get; }
        public override string ToString() => ClassName;
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class DialogMultiChoiceClickEventArgs : EventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked)
        {
            Which = which;
            IsChecked = isChecked;
        }

        public int Which { get; }
        public bool IsChecked { get; }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }

    public class ContentResolver : Java.Lang.Object
    {
        static readonly string[] ContactColumns = { "_id", "contact_id", "display_name", "has_phone_number", "data1" };

        // The contacts provider over the phone's address book: the contacts, one contact by its uri, or their phone rows.
        // A selection of the form "column = ?" keeps the rows holding its argument; other uris answer an empty cursor.
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var contacts = Android.Provider.ContactsContract.Contacts.ContentUri.ToString();
            var text = uri.ToString();
            var rows = Android.Provider.ContactsBook.All()
                .Where(c => text == contacts || text == contacts + "/" + c.Id
                    || text == Android.Provider.ContactsContract.CommonDataKinds.Phone.ContentUri.ToString() && c.Number != "")
                .Select(c => new[] { c.Id.ToString(), c.Id.ToString(), c.Name, c.Number == "" ? "0" : "1", c.Number });
            // Any selection of another form, and the sort order, is ignored here, whereas the
            // contacts provider applies them as SQL.
            var where = selection?.Split('=', 2);
            if (where != null && where.Length == 2 && where[1].Trim() == "?")
            {
                var column = Array.IndexOf(ContactColumns, where[0].Trim());
                rows = rows.Where(r => column >= 0 && r[column] == selectionArgs[0]);
            }
            var columns = projection ?? ContactColumns;
            return new ListCursor(columns, rows.Select(r => Array.ConvertAll(columns, c => Array.IndexOf(ContactColumns, c) is int i && i >= 0 ? r[i] : null)).ToList());
        }

        sealed class ListCursor : Java.Lang.Object, ICursor
        {
            readonly string[] _columns;
            readonly List<string[]> _rows;
            int _position = -1;

            public ListCursor(string[] columns, List<string[]> rows)
            {
                _columns = columns;
                _rows = rows;
            }

            public int Count => _rows.Count;
            public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

            public int GetColumnIndexOrThrow(string columnName)
            {
                var index = GetColumnIndex(columnName);
                return index >= 0 ? index : throw new ArgumentException($"column '{columnName}' does not exist");
            }

            /// <summary>
            /// Reading while off a row throws InvalidOperationException here, where Android throws
            /// CursorIndexOutOfBoundsException.
            /// </summary>
            public string GetString(int columnIndex) => _position >= 0 && _position < _rows.Count
                ? _rows[_position][columnIndex]
                : throw new InvalidOperationException($"Index {_position} requested, with a size of {_rows.Count}");

            public bool MoveToFirst() => Move(0);
            public bool MoveToNext() => Move(_position + 1);
            /// <summary>
            /// Close does nothing here, so the rows stay readable afterwards, unlike Android, where
            /// reading a closed cursor throws.
            /// </summary>
            public void Close() { }

            bool Move(int position)
            {
                _position = Math.Min(position, _rows.Count);
                return _position < _rows.Count;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        // Drawables and colours are ids only here: each answers a blank drawable.
        public Drawable GetDrawable(int id) => new Drawable();
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        bool MoveToFirst();
        bool MoveToNext();
        void Close();
    }

    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _map = new Dictionary<string, object>();

        T Get<T>(string key, T defaultValue) => _map.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
        public void PutInt(string key, int value) => _map[key] = value;
        public void PutLong(string key, long value) => _map[key] = value;
        public void PutBoolean(string key, bool value) => _map[key] = value;
        public void PutString(string key, string value) => _map[key] = value;
        public void PutIntArray(string key, int[] value) => _map[key] = value;
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key) => Get(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
    }

    public interface IBinder { }
    public class Binder : Java.Lang.Object, IBinder { }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        static SharedPreferences _default;

        internal static void Reset() => _default = null;

        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return _default ??= new SharedPreferences(Path.Combine(AndroidHost.DataDir, "shared_prefs.json"));
        }

        // Kept as one JSON object in the files folder; each commit rewrites the file.
        sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
        {
            readonly string _file;
            readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public SharedPreferences(string file)
            {
                _file = file;
                if (File.Exists(file))
                {
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                    {
                        _values[pair.Key] = pair.Value.ValueKind switch
                        {
                            JsonValueKind.True => true,
                            JsonValueKind.False => false,
                            JsonValueKind.Number => pair.Value.GetInt32(),
                            _ => pair.Value.GetString()
                        };
                    }
                }
            }

            object Get(string key)
            {
                lock (_values)
                {
                    return _values.TryGetValue(key, out var value) ? value : null;
                }
            }

            /// <summary>
            /// A key that holds another type gives the default here in all three getters, whereas
            /// Android's preferences throw ClassCastException.
            /// </summary>
            public bool GetBoolean(string key, bool defValue) => Get(key) is bool b ? b : defValue;
            public int GetInt(string key, int defValue) => Get(key) is int i ? i : defValue;
            public string GetString(string key, string defValue) => Get(key) as string ?? defValue;
            public ISharedPreferencesEditor Edit() => new Editor(this);

            sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
            {
                readonly SharedPreferences _owner;
                readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

                public Editor(SharedPreferences owner)
                {
                    _owner = owner;
                }

                ISharedPreferencesEditor Set(string key, object value)
                {
                    _changes[key] = value;
                    return this;
                }

                public ISharedPreferencesEditor PutBoolean(string key, bool value) => Set(key, value);
                public ISharedPreferencesEditor PutInt(string key, int value) => Set(key, value);
                public ISharedPreferencesEditor PutString(string key, string value) => Set(key, value);

                public bool Commit()
                {
                    lock (_owner._values)
                    {
                        foreach (var change in _changes)
                        {
                            _owner._values[change.Key] = change.Value;
                        }
                        _changes.Clear();
                        File.WriteAllText(_owner._file, JsonSerializer.Serialize(_owner._values));
                    }
                    return true;
                }

                /// <summary>
                /// Apply writes the file at once on the calling thread, whereas Android updates
                /// memory at once and writes to disk in the background.
                /// </summary>
                public void Apply() => Commit();
            }
        }
    }
}

namespace Android.Provider
{
    using Android.App;
    using Android.Content;
    using Android.Widget;

    public sealed class ContactsContract
    {
        public sealed class Contacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/contacts");
        }

        public sealed class CommonDataKinds
        {
            public sealed class Phone
            {
                public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");

                public sealed class InterfaceConsts
                {
                    public const string ContactId = "contact_id";
                }
            }
        }
    }

    internal sealed record Contact(int Id, string Name, string Number);

    // The phone's address book, kept as contacts.json in its data folder.
    internal static class ContactsBook
    {
        static readonly object _gate = new object();
        static string BookFile => Path.Combine(AndroidHost.DataDir, "contacts.json");

        internal static List<Contact> All()
        {
            lock (_gate)
            {
                return File.Exists(BookFile) ? JsonSerializer.Deserialize<List<Contact>>(File.ReadAllText(BookFile)) : new List<Contact>();
            }
        }

        internal static void Add(string name, string number)
        {
            lock (_gate)
            {
                var contacts = All();
                contacts.Add(new Contact(contacts.Select(c => c.Id).DefaultIfEmpty(0).Max() + 1, name, number));
                File.WriteAllText(BookFile, JsonSerializer.Serialize(contacts));
            }
        }
    }

    // The contacts app's pick screen: a tapped contact comes back as the pick's result, by its contact uri.
    internal sealed class ContactPickerActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = "Contacts";
            var contacts = ContactsBook.All();
            var list = new ListView(this) { Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, contacts.Select(c => c.Name).ToList()) };
            list.ItemClick += (sender, e) =>
            {
                SetResult(Result.Ok, new Intent { Data = Android.Net.Uri.Parse(ContactsContract.Contacts.ContentUri + "/" + contacts[e.Position].Id) });
                Finish();
            };
            SetContentView(list);
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        /// <summary>
        /// Two uris parsed from the same text are not Equal here, since this class keeps object
        /// equality, whereas Android's Uri compares uris by their string form.
        /// </summary>
        sealed class StringUri : Uri
        {
            readonly string _text;

            public StringUri(string text)
            {
                _text = text;
            }

            public override string ToString() => _text;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager() { }

        // Connected when any network interface is up; loopback counts, since the app's server is reached through it.
        public NetworkInfo ActiveNetworkInfo => NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up)
            ? new NetworkInfo()
            : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo() { }
        /// <summary>
        /// This is always true once a network info is given, whereas Android reports the network's
        /// actual state.
        /// </summary>
        public bool IsConnected => true;
    }
}

namespace Android.Telephony
{
    public sealed class SmsManager : Java.Lang.Object
    {
        SmsManager() { }
        public static SmsManager Default { get; } = new SmsManager();

        public void SendTextMessage(string destinationAddress, string scAddress, string text, Android.App.PendingIntent sentIntent, Android.App.PendingIntent deliveryIntent)
        {
            if (string.IsNullOrEmpty(destinationAddress))
            {
                throw new ArgumentException("Invalid destinationAddress");
            }
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentException("Invalid message body");
            }
            // The message is only recorded with the host, and both pending intents are ignored,
            // whereas Android sends any it is given when the message is sent and when it is
            // delivered.
            AndroidHost.AddSms(destinationAddress, text);
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a)
        {
            _argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public int ToArgb() => _argb;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Android.Graphics.Color color)
        {
            Color = color;
        }

        public Android.Graphics.Color Color { get; }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Density stays 1 unless it is set, whereas Android gives the device's own screen density.
        /// </summary>
        public float Density { get; set; } = 1f;
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator
    {
        float GetInterpolation(float input);
    }
}
