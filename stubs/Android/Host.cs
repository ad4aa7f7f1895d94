// Plain stand-in for the Android host (Mono.Android): Android.Runtime and the host that runs EasySet on plain .NET -
// one UI thread, the activity stack, services, broadcasts, shown dialogs, toasts, sent SMS and the app's resources.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Stopwatch = System.Diagnostics.Stopwatch;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public static class AndroidHost
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly object _gate = new object();
        static readonly List<Activity> _activities = new List<Activity>();
        static readonly List<Dialog> _dialogs = new List<Dialog>();
        static readonly List<string> _toasts = new List<string>();
        static readonly List<(string Destination, string Text)> _sms = new List<(string, string)>();
        static readonly List<Exception> _errors = new List<Exception>();
        static readonly Dictionary<Type, ServiceRecord> _services = new Dictionary<Type, ServiceRecord>();
        static readonly List<(Type Type, Intent Intent, IServiceConnection Connection)> _pendingBinds = new List<(Type, Intent, IServiceConnection)>();
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> _receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();

        static BlockingCollection<Action> _queue;
        static Thread _thread;
        static int _pending;
        static int _operations;
        static int _runningServices;
        static Assembly _app;
        static Dictionary<int, string> _layouts;
        static Dictionary<int, string> _menus;
        static Dictionary<string, int> _ids;
        static HashSet<string> _permissions = new HashSet<string>();

        internal static string DataDir { get; private set; }
        internal static Application Application { get; private set; }

        public static void Start(Assembly app, string dataDir)
        {
            Stop();
            lock (_gate)
            {
                _activities.Clear();
                _dialogs.Clear();
                _toasts.Clear();
                _sms.Clear();
                _errors.Clear();
                _services.Clear();
                _pendingBinds.Clear();
                _receivers.Clear();
            }
            _operations = 0;
            _runningServices = 0;
            _pending = 0;
            _app = app;
            _layouts = _menus = null;
            _ids = null;
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            Android.Preferences.PreferenceManager.Reset();
            var manifest = Path.Combine(AppDir, "Properties", "AndroidManifest.xml");
            // Every permission listed under uses-permission counts as granted for the whole run,
            // and nothing else does. Android 6 and later also asks the user at run time for
            // dangerous permissions, and the user can refuse; this stub has no such step.
            _permissions = File.Exists(manifest)
                ? new HashSet<string>(XDocument.Load(manifest).Descendants("uses-permission")
                    .Select(e => (string)e.Attribute(XName.Get("name", AndroidNs))).Where(n => n != null))
                : new HashSet<string>();
            _queue = new BlockingCollection<Action>();
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
            Post(() =>
            {
                var types = AppTypes();
                var appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
                Application = appType == null ? new Application() : CreateApplication(appType);
                Application.OnCreate();
                var launcher = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher != null)
                {
                    Launch(new Intent(Application, launcher) { Action = Intent.ActionMain }, null, -1);
                }
            });
        }

        public static void Stop()
        {
            var queue = _queue;
            if (queue == null)
            {
                return;
            }
            _queue = null;
            queue.CompleteAdding();
            if (!IsUiThread)
            {
                _thread.Join(TimeSpan.FromSeconds(5));
            }
        }

        public static bool WaitIdle(TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            var quietSince = TimeSpan.MinValue;
            while (clock.Elapsed < timeout)
            {
                bool idle = Volatile.Read(ref _pending) == 0 && Volatile.Read(ref _operations) == 0 && Volatile.Read(ref _runningServices) == 0;
                if (!idle)
                {
                    quietSince = TimeSpan.MinValue;
                }
                else if (quietSince == TimeSpan.MinValue)
                {
                    quietSince = clock.Elapsed;
                }
                else if (clock.Elapsed - quietSince >= TimeSpan.FromMilliseconds(60))
                {
                    return true;
                }
                Thread.Sleep(5);
            }
            return false;
        }

        public static void Post(Action action)
        {
            var queue = _queue;
            if (queue == null && _thread == null)
            {
                throw new InvalidOperationException("The Android host is not running.");
            }
            // Work posted after Stop() is dropped, as it would be once the app's process has ended.
            Interlocked.Increment(ref _pending);
            try
            {
                (queue ?? throw new InvalidOperationException()).Add(action);
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref _pending);
            }
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (IsUiThread)
            {
                return func();
            }
            if (_queue == null)
            {
                throw new InvalidOperationException("The Android host is not running.");
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }

        public static Activity TopActivity
        {
            get
            {
                lock (_gate)
                {
                    return _activities.LastOrDefault();
                }
            }
        }

        public static IReadOnlyList<Activity> Activities => Snapshot(_activities);
        public static IReadOnlyList<Dialog> ShownDialogs => Snapshot(_dialogs);
        public static IReadOnlyList<string> Toasts => Snapshot(_toasts);
        public static IReadOnlyList<(string Destination, string Text)> SentSms => Snapshot(_sms);
        public static IReadOnlyList<Exception> Errors => Snapshot(_errors);
        public static IMenu OptionsMenu(Activity activity) => activity.OptionsMenu;
        public static View CurrentPage(ViewPager pager) => pager.CurrentPageView;

        // The back key: cancels the top dialog when it is cancelable, otherwise goes to the top activity.
        public static void Back()
        {
            Invoke(() =>
            {
                var dialog = ShownDialogs.LastOrDefault();
                if (dialog != null)
                {
                    if (dialog.Cancelable)
                    {
                        dialog.Cancel();
                    }
                    return;
                }
                TopActivity?.OnBackPressed();
            });
        }

        // The Up arrow of the action bar.
        public static bool Up()
        {
            return Invoke(() => TopActivity?.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home, null)) ?? false);
        }

        // What the phone's user does outside the app's own views: turns a number wheel to an entry, drags a slider, adds a contact.
        public static bool TurnWheel(Android.Widget.NumberPicker wheel, string entry) => Invoke(() => wheel.TurnTo(entry));
        public static bool Drag(Android.Widget.SeekBar slider, int progress) => Invoke(() => slider.Drag(progress));
        public static void AddContact(string name, string number) => Android.Provider.ContactsBook.Add(name, number);

        internal static bool IsUiThread => _thread != null && Thread.CurrentThread == _thread;

        // Runs on the UI thread later; inline when no host is running (views used on their own).
        internal static void Schedule(Action action)
        {
            if (_thread == null)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        internal static void RunOnUi(Action action)
        {
            if (IsUiThread || _thread == null)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            var queue = _queue;
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    ReportError(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        static void ReportError(Exception e)
        {
            lock (_gate)
            {
                _errors.Add(e);
            }
            Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => AndroidHost.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref _operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
            public override SynchronizationContext CreateCopy() => this;
        }

        static IReadOnlyList<T> Snapshot<T>(List<T> list)
        {
            lock (_gate)
            {
                return list.ToArray();
            }
        }

        static Type[] AppTypes()
        {
            try
            {
                return _app.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        static T Create<T>(Type type, params object[] args)
        {
            try
            {
                return (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static Application CreateApplication(Type type)
        {
            return type.GetConstructor(Type.EmptyTypes) != null
                ? Create<Application>(type)
                : Create<Application>(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        }

        // Activities
        internal static void Launch(Intent intent, Activity caller, int requestCode)
        {
            Post(() =>
            {
                var type = intent.ComponentType;
                if (type == null && intent.Action == Intent.ActionPick && intent.Data?.ToString() == Android.Provider.ContactsContract.Contacts.ContentUri.ToString()
                    && Android.Provider.ContactsBook.All().Count > 0)
                {
                    type = typeof(Android.Provider.ContactPickerActivity);
                }
                if (type == null)
                {
                    // No other activity answers an implicit intent here (nor a contacts pick with no contacts): it comes back cancelled.
                    if (caller == null || requestCode < 0)
                    {
                        throw new ActivityNotFoundException("No Activity found to handle " + intent);
                    }
                    // When no activity matches, Android throws ActivityNotFoundException even if a
                    // result was requested. Here the exception is thrown only when no result is
                    // wanted; otherwise the caller gets Canceled with null data.
                    caller.DispatchActivityResult(requestCode, Result.Canceled, null);
                    return;
                }
                var activity = Create<Activity>(type);
                activity.Intent = intent;
                activity.Caller = caller;
                activity.RequestCode = requestCode;
                lock (_gate)
                {
                    _activities.Add(activity);
                }
                activity.PerformCreate();
            });
        }

        internal static void Destroy(Activity activity)
        {
            bool wasTop;
            lock (_gate)
            {
                if (!_activities.Contains(activity))
                {
                    return;
                }
                wasTop = _activities.LastOrDefault() == activity;
                _activities.Remove(activity);
            }
            var caller = activity.Caller;
            if (caller != null && activity.RequestCode >= 0 && !caller.IsDestroyed)
            {
                caller.DispatchActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            var top = TopActivity;
            if (wasTop && top != null && !top.IsFinishing)
            {
                top.PerformResume();
            }
            foreach (var dialog in ShownDialogs.Where(d => d.OwnerActivity == activity))
            {
                dialog.Dismiss();
            }
            lock (_gate)
            {
                _receivers.RemoveAll(r => r.Context == activity);
            }
            activity.PerformDestroy();
        }

        internal static void FinishAll()
        {
            foreach (var activity in Activities)
            {
                activity.Finish();
            }
        }

        // Dialogs, toasts and SMS
        internal static void AddDialog(Dialog dialog)
        {
            lock (_gate)
            {
                _dialogs.Remove(dialog);
                _dialogs.Add(dialog);
            }
        }

        internal static void RemoveDialog(Dialog dialog)
        {
            lock (_gate)
            {
                _dialogs.Remove(dialog);
            }
        }

        internal static void AddToast(string text)
        {
            lock (_gate)
            {
                _toasts.Add(text);
            }
        }

        internal static void AddSms(string destination, string text)
        {
            lock (_gate)
            {
                _sms.Add((destination, text));
            }
        }

        // Permissions come from the app's Properties/AndroidManifest.xml.
        internal static bool IsGranted(string permission) => _permissions.Contains(permission);

        // Services
        sealed class ServiceRecord
        {
            public Service Service;
            public bool Started;
            public int StartId;
            public IBinder Binder;
            public bool Bound;
            public readonly List<IServiceConnection> Connections = new List<IServiceConnection>();
            public readonly List<IServiceConnection> KeepAlive = new List<IServiceConnection>();
        }

        static ServiceRecord CreateService(Type type)
        {
            var record = new ServiceRecord { Service = Create<Service>(type) };
            lock (_gate)
            {
                _services[type] = record;
            }
            record.Service.OnCreate();
            (Type, Intent, IServiceConnection)[] waiting;
            lock (_gate)
            {
                waiting = _pendingBinds.Where(p => p.Type == type).ToArray();
                _pendingBinds.RemoveAll(p => p.Type == type);
            }
            foreach (var (_, intent, connection) in waiting)
            {
                Bind(record, intent, connection);
            }
            return record;
        }

        static ServiceRecord FindService(Type type)
        {
            lock (_gate)
            {
                return _services.TryGetValue(type, out var record) ? record : null;
            }
        }

        static void Bind(ServiceRecord record, Intent intent, IServiceConnection connection)
        {
            if (!record.Bound)
            {
                record.Bound = true;
                record.Binder = record.Service.OnBind(intent);
            }
            record.Connections.Add(connection);
            var binder = record.Binder;
            if (binder != null)
            {
                Post(() => connection.OnServiceConnected(new ComponentName(record.Service.GetType()), binder));
            }
        }

        internal static ComponentName StartService(Intent intent)
        {
            var type = intent.ComponentType ?? throw new ArgumentException("Service Intent must be explicit: " + intent);
            Post(() =>
            {
                var record = FindService(type) ?? CreateService(type);
                if (!record.Started)
                {
                    record.Started = true;
                    Interlocked.Increment(ref _runningServices);
                }
                // Start flags are always 0 here, so redelivery and retry flags never reach the
                // service.
                record.Service.OnStartCommand(intent, 0, ++record.StartId);
            });
            return new ComponentName(type);
        }

        internal static void StopService(Type type)
        {
            RunOnUi(() =>
            {
                var record = FindService(type);
                if (record == null || !record.Started)
                {
                    return;
                }
                record.Started = false;
                Interlocked.Decrement(ref _runningServices);
                DestroyIfUnused(type, record);
            });
        }

        internal static void BindService(Intent intent, IServiceConnection connection, Bind flags)
        {
            var type = intent.ComponentType ?? throw new ArgumentException("Service Intent must be explicit: " + intent);
            Post(() =>
            {
                var record = FindService(type);
                if (record == null && flags.HasFlag(Android.Content.Bind.AutoCreate))
                {
                    record = CreateService(type);
                }
                if (record == null)
                {
                    lock (_gate)
                    {
                        _pendingBinds.Add((type, intent, connection));
                    }
                    return;
                }
                if (flags.HasFlag(Android.Content.Bind.AutoCreate))
                {
                    record.KeepAlive.Add(connection);
                }
                Bind(record, intent, connection);
            });
        }

        internal static void UnbindService(IServiceConnection connection)
        {
            RunOnUi(() =>
            {
                lock (_gate)
                {
                    _pendingBinds.RemoveAll(p => p.Connection == connection);
                }
                foreach (var pair in _services.ToArray())
                {
                    var record = pair.Value;
                    if (record.Connections.Remove(connection))
                    {
                        record.KeepAlive.Remove(connection);
                        if (record.Connections.Count == 0)
                        {
                            // Android passes OnUnbind the Intent that was used to bind; this stub
                            // passes null. Only the last connection to leave triggers the call.
                            record.Service.OnUnbind(null);
                            record.Bound = false;
                        }
                        DestroyIfUnused(pair.Key, record);
                    }
                }
            });
        }

        static void DestroyIfUnused(Type type, ServiceRecord record)
        {
            if (record.Started || record.KeepAlive.Count > 0)
            {
                return;
            }
            lock (_gate)
            {
                _services.Remove(type);
            }
            record.Service.OnDestroy();
        }

        // Broadcasts
        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, Context context)
        {
            lock (_gate)
            {
                _receivers.Add((receiver, filter, context));
            }
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_gate)
            {
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new ArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        internal static void SendBroadcast(Intent intent)
        {
            (BroadcastReceiver Receiver, IntentFilter Filter, Context Context)[] targets;
            lock (_gate)
            {
                // Only the filter's action is compared. Android's IntentFilter matching also
                // checks categories and data, so a filter that names those can receive broadcasts
                // here that Android would not deliver to it.
                targets = _receivers.Where(r => r.Filter.HasAction(intent.Action)).ToArray();
            }
            foreach (var target in targets)
            {
                Post(() =>
                {
                    bool registered;
                    lock (_gate)
                    {
                        registered = _receivers.Contains(target);
                    }
                    if (registered)
                    {
                        target.Receiver.OnReceive(target.Context, intent);
                    }
                });
            }
        }

        // The app's resources: the Resource class named by its ResourceDesignerAttribute and the files beside its assembly.
        static Assembly App => _app ??= AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(a => a.GetCustomAttribute<ResourceDesignerAttribute>() != null);
        static string AppDir => Path.GetDirectoryName(App.Location);

        static Dictionary<string, int> ResourceFields(string kind)
        {
            var name = App?.GetCustomAttribute<ResourceDesignerAttribute>()?.FullName;
            var type = name == null ? null : App.GetType(name)?.GetNestedType(kind);
            var result = new Dictionary<string, int>();
            if (type != null)
            {
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    result[field.Name] = (int)field.GetValue(null);
                }
            }
            return result;
        }

        static Dictionary<int, string> ByValue(string kind)
        {
            var result = new Dictionary<int, string>();
            foreach (var pair in ResourceFields(kind))
            {
                result[pair.Value] = pair.Key;
            }
            return result;
        }

        internal static int ResolveId(string value)
        {
            var slash = value.IndexOf('/');
            var name = slash < 0 ? value : value.Substring(slash + 1);
            if (value.StartsWith("@android:id/"))
            {
                var field = typeof(Android.Resource.Id).GetFields()
                    .FirstOrDefault(f => string.Equals(f.Name, name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
                return field == null ? View.NoId : (int)field.GetValue(null);
            }
            _ids ??= ResourceFields("Id");
            return _ids.TryGetValue(name, out var id) ? id : View.NoId;
        }

        internal static int ResolveLayout(string value)
        {
            var name = value.Substring(value.IndexOf('/') + 1);
            return ResourceFields("Layout").TryGetValue(name, out var id) ? id : throw new InvalidOperationException("Unknown layout " + value);
        }

        internal static string LayoutFile(int id)
        {
            _layouts ??= ByValue("Layout");
            return ResourceFile("layout", _layouts, id);
        }

        internal static string MenuFile(int id)
        {
            _menus ??= ByValue("Menu");
            return ResourceFile("menu", _menus, id);
        }

        static string ResourceFile(string kind, Dictionary<int, string> names, int id)
        {
            if (!names.TryGetValue(id, out var name))
            {
                throw new InvalidOperationException($"No {kind} resource with id 0x{id:x8} in the app's Resource class.");
            }
            var folder = Path.Combine(AppDir, "Resources", kind);
            var file = Directory.Exists(folder)
                ? Directory.EnumerateFiles(folder)
                    .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => Path.GetFileNameWithoutExtension(f) == name ? 0 : 1)
                    .ThenBy(f => f.EndsWith(".axml") ? 0 : 1)
                    .FirstOrDefault()
                : null;
            return file ?? throw new FileNotFoundException($"Resources/{kind}/{name}.axml is not beside the app.", Path.Combine(folder, name + ".axml"));
        }
    }
}
