/*
 * Uploads one device's pending changes to the server in the background. OnStartCommand runs Sync
 * on the thread pool with the current abort token. Sync sends the settings posts and the pending
 * device record if enabled, then every put and put-multiple operation of each table manager. It
 * stops at the first failure and clears the changed flags only after everything succeeded. Each
 * step is broadcast as an OP_PROGRESS intent that ProgressReceiver turns into ProgressEvent.
 * Subclasses limit the upload to clips or groups, and SyncServiceConnection reaches Abort through
 * the binder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using DeviceStorage;
using I18NPortable;
using Newtonsoft.Json;
using ServerConector;

namespace EasySetDroid.Services
{
    public class ProgressEventArgs : EventArgs
    {
        public bool Finished { get; set; }
        public bool Success { get; set; }
        public string Operation { get; set; }
        public long DataTransferred { get; set; }
        public string DeviceStatus { get; set; }
    }

    /// <summary>
    /// Sends a device's changed settings and tables to the server and reports each step with the OP_PROGRESS broadcast.
    /// </summary>
    [Service]
    public class SyncService : Service
    {
        public const string EXTRA_DEVICE_ID = "deviceId";
        public const string ACTION_PROGRESS = "OP_PROGRESS";

        CancellationTokenSource _abort = new CancellationTokenSource();

        public class ProgressReceiver : BroadcastReceiver
        {
            public event EventHandler<ProgressEventArgs> ProgressEvent;

            public override void OnReceive(Context context, Intent intent)
            {
                // The extra keys must match those written in Report. Missing extras become false,
                // 0 or null.
                ProgressEvent?.Invoke(this, new ProgressEventArgs
                {
                    Finished = intent.GetBooleanExtra("finished", false),
                    Success = intent.GetBooleanExtra("success", false),
                    Operation = intent.GetStringExtra("operation"),
                    DataTransferred = intent.GetLongExtra("dataTransfered", 0),
                    DeviceStatus = intent.GetStringExtra("deviceStatus")
                });
            }
        }

        public class SyncBinder : Binder
        {
            public SyncService Service { get; }

            public SyncBinder(SyncService service)
            {
                Service = service;
            }
        }

        public override IBinder OnBind(Intent intent)
        {
            // The binder hands out the service instance itself, so a bound client can call Abort
            // directly.
            return new SyncBinder(this);
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A missing extra gives device id 0.
            var deviceId = intent.GetIntExtra(EXTRA_DEVICE_ID, 0);
            // The token is captured now, so only a later Abort can cancel this run.
            var abort = _abort.Token;
            Task.Run(() => Sync(deviceId, abort));
            return StartCommandResult.NotSticky;
        }

        public void Abort()
        {
            // Cancels every run holding the old token, then swaps in a fresh source so later
            // starts are not born cancelled.
            _abort.Cancel();
            _abort = new CancellationTokenSource();
        }

        protected virtual bool SyncSettings { get { return true; } }

        protected virtual IEnumerable<IDbTableManager> TableManagers
        {
            get
            {
                var app = EasySetApp.Current;
                return new IDbTableManager[] { app.AdminManager, app.PinCodeManager, app.TempPinCodeManager, app.VideoPinCodeManager,
                                               app.ClipsManager, app.GroupManager, app.TimerManager };
            }
        }

        protected virtual void ResetAllChanged(int deviceId)
        {
            EasySetApp.Current.ResetAllChanged(deviceId);
        }

        async Task Sync(int deviceId, CancellationToken abort)
        {
            var rest = new Rest(EasySetApp.Current.AuthToken);
            try
            {
                if (SyncSettings)
                {
                    var settings = EasySetApp.Current.SettingsManager;
                    // Reset-timer operations are sent before the other settings posts.
                    var posts = settings.GetPostResetTimerOperations(deviceId).Concat(settings.GetPostOperations(deviceId)).ToList();
                    foreach (var post in posts)
                    {
                        // Cancellation is checked only between requests, so a request already sent
                        // is awaited to its end.
                        abort.ThrowIfCancellationRequested();
                        // The size reported is the character length of the serialized JSON.
                        Report(false, true, "SendingSettings".Translate(post.UrlGroup), JsonConvert.SerializeObject(post.Data).Length);
                        var response = await rest.PostSettings(deviceId, post);
                        // Any code other than 200 ends the whole sync, and the URL group becomes
                        // the failure message.
                        if (response.ResponseCode != 200)
                            throw new InvalidOperationException(post.UrlGroup);
                        settings.UpdateFromResponse(new[] { response });
                    }
                    var devices = EasySetApp.Current.DeviceManager;
                    // The pending record is looked up by the phone number of the stored device
                    // with this id.
                    var device = devices.GetPendingDeviceJson(devices.GetDevice(deviceId).PhoneNumber);
                    Report(false, true, "SendingTable".Translate(ServerUrl.Devices), device.ToString().Length);
                    if (!await rest.PutDevice(deviceId, device))
                        throw new InvalidOperationException(ServerUrl.Devices);
                }
                foreach (var manager in TableManagers)
                {
                    foreach (var put in manager.GetPutOperations(deviceId))
                    {
                        abort.ThrowIfCancellationRequested();
                        Report(false, true, "SendingTable".Translate(put.Url), JsonConvert.SerializeObject(put.JsonData).Length);
                        if (!await rest.Put(put))
                            throw new InvalidOperationException(put.Url);
                    }
                    foreach (var put in manager.GetPutMultipleOperations(deviceId))
                    {
                        abort.ThrowIfCancellationRequested();
                        Report(false, true, "SendingTable".Translate(put.Url), JsonConvert.SerializeObject(put.Items).Length);
                        if (!await rest.PutMultiple(put))
                            throw new InvalidOperationException(put.Url);
                    }
                }
                // Reached only when every send succeeded, so a failed or aborted run leaves all
                // changes marked for the next attempt.
                ResetAllChanged(deviceId);
                Report(true, true, "OperationComplete".Translate(), 0);
            }
            catch (OperationCanceledException)
            {
                Report(true, false, "SyncAborted".Translate(), 0);
            }
            catch (Exception e)
            {
                Report(true, false, "SyncFailed".Translate(e.Message), 0);
            }
            // The service stops itself after success, abort or failure alike.
            StopSelf();
        }

        void Report(bool finished, bool success, string operation, long dataTransferred)
        {
            var intent = new Intent(ACTION_PROGRESS);
            intent.PutExtra("finished", finished);
            intent.PutExtra("success", success);
            intent.PutExtra("operation", operation);
            intent.PutExtra("dataTransfered", dataTransferred);
            // The device status carries the same text as the operation.
            intent.PutExtra("deviceStatus", operation);
            SendBroadcast(intent);
        }
    }

    [Service]
    public class SyncUserClipsService : SyncService
    {
        /// <summary>
        /// This variant skips settings, sends only the clips table and resets only the clips'
        /// changed flags.
        /// </summary>
        protected override bool SyncSettings { get { return false; } }

        protected override IEnumerable<IDbTableManager> TableManagers { get { return new[] { EasySetApp.Current.ClipsManager }; } }

        protected override void ResetAllChanged(int deviceId)
        {
            EasySetApp.Current.ClipsManager.ResetAllChanged(deviceId);
        }
    }

    [Service]
    public class SyncGroupsService : SyncService
    {
        /// <summary>
        /// This variant skips settings, sends only the groups table and resets only the groups'
        /// changed flags.
        /// </summary>
        protected override bool SyncSettings { get { return false; } }

        protected override IEnumerable<IDbTableManager> TableManagers { get { return new[] { EasySetApp.Current.GroupManager }; } }

        protected override void ResetAllChanged(int deviceId)
        {
            EasySetApp.Current.GroupManager.ResetAllChanged(deviceId);
        }
    }

    public class SyncServiceConnection : Java.Lang.Object, IServiceConnection
    {
        SyncService.SyncBinder _binder;

        /// <summary>
        /// Set on every abort request, even when no binder is held.
        /// </summary>
        public bool IsAbortRequested { get; private set; }

        public SyncServiceConnection(SyncService.SyncBinder binder)
        {
            _binder = binder;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // A binder of another type leaves this null.
            _binder = service as SyncService.SyncBinder;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            _binder = null;
        }

        public void AbortService()
        {
            IsAbortRequested = true;
            // Without a binder the request is only recorded.
            _binder?.Service.Abort();
        }
    }
}
