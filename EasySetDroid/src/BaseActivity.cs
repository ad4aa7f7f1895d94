/*
 * Base for activities that run a device sync through SyncService and show its progress in a
 * dialog. StartService is overridden so each start also binds a SyncServiceConnection, which the
 * progress handler and the abort logic read. StartMonitorProgress should run before the service
 * starts broadcasting. It shows a spinner with an abort button and registers a receiver for
 * "OP_PROGRESS" that updates the dialog until a finished event arrives, then calls OnSyncComplete.
 * OnDestroy unregisters the receiver and unbinds the connection.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Widget;
using Android.Views;

using EasySetDroid.Services;

using ServerConector;
using EasySetDroid.Utils;
using I18NPortable;

namespace EasySetDroid
{
    public abstract class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// Receiver for progress broadcasts; it is set by StartMonitorProgress and cleared on a
        /// finished event or in OnDestroy.
        /// </summary>
        protected SyncService.ProgressReceiver rcv;
        protected ProgressDialog progressDialog;
        protected SyncServiceConnection servConnection;
        protected int deviceId = 0;
        /// <summary>
        /// Set by a first abort tap and cleared after two seconds; a second tap inside that window
        /// aborts the service.
        /// </summary>
        bool abortButtonPressedOnce = false;

        protected void ShowProgressDialog(string message, bool showProgress, bool abortButton = false)
        {
            var progressStyle = showProgress ? ProgressDialogStyle.Horizontal : ProgressDialogStyle.Spinner;
            // The abort callback reaches the dialog only when abortButton is set; otherwise null
            // is passed.
            System.Action func = null;
            if (abortButton)
            {
                func = OnAbort;
            }
            progressDialog = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate(), message,
                                                               !showProgress, func);
            progressDialog.SetProgressStyle(progressStyle);
            progressDialog.Show();
        }

        protected void StartMonitorProgress()
        {
            ShowProgressDialog("WaitingForDeviceConnection".Translate(), false, abortButton: true);

            // Drops a receiver left from an earlier run, so two receivers never handle the same
            // broadcasts.
            UnregisterProgressReceiver();
            rcv = new SyncService.ProgressReceiver();

            RegisterReceiver(rcv, new IntentFilter("OP_PROGRESS"));

            rcv.ProgressEvent += (sender, e) =>
            {
                if (e.Finished)
                {
                    UnregisterProgressReceiver();
                    progressDialog.Dismiss();
                    if (!e.Success)
                    {
                        Toast.MakeText(this, e.Operation, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(this, "OperationComplete".Translate(), ToastLength.Long).Show();
                    }

                    OnSyncComplete();
                }
                else
                if (servConnection.IsAbortRequested)
                {
                    return;
                }
                else
                {
                    // Example: Operation "Write" with DataTransferred 512 gives the title "Write
                    // ... ( 512 bytes )". With 0 bytes the device status is shown instead.
                    var message = e.DataTransferred > 0 ? $"{e.Operation} ... ( {e.DataTransferred} bytes )" : e.DeviceStatus;
                    progressDialog.SetMessage("PleaseWait".Translate());
                    progressDialog.SetTitle(message);
                    progressDialog.Show();
                }
            };
        }

        public override ComponentName StartService(Intent service)
        {
            // Binding comes first so servConnection exists as the service starts; any earlier
            // connection is unbound and replaced.
            BindService(service);
            return base.StartService(service);
        }

        private void BindService(Intent intent)
        {
            if (servConnection != null)
                UnbindService(servConnection);
            servConnection = new SyncServiceConnection(null);
            BindService(intent, servConnection, default(Bind));
        }

        protected virtual void OnSyncComplete()
        {
        }

        protected virtual void OnAbort()
        {
            if (servConnection != null)
            {
                if (abortButtonPressedOnce)
                {
                    servConnection.AbortService();
                    abortButtonPressedOnce = false;
                    progressDialog.Dismiss();

                }
                else
                {
                    abortButtonPressedOnce = true;
                    // Runs on a background task so the tap handler returns at once; after two
                    // seconds a single tap no longer aborts.
                    Task.Run(async () => {
                        await Task.Delay(2000);
                        abortButtonPressedOnce = false;
                    });
                    Toast.MakeText(this, "TapAgainToAbort".Translate(), ToastLength.Short).Show();
                }
            }
        }

        void UnregisterProgressReceiver()
        {
            if(rcv!=null)
            {
                UnregisterReceiver(rcv);
                // Disposed only after it is unregistered, and the field is nulled so a repeated
                // call does nothing.
                rcv.Dispose();
                rcv = null;
            }
        }

        protected override void OnDestroy()
        {
            UnregisterProgressReceiver();
            if (servConnection != null)
                UnbindService(servConnection);
            base.OnDestroy();
        }
    }
}
