/*
 * Launcher screen that signs a user in. It shows translated user name and password fields and, on
 * sign-in, checks the network and posts the credentials without a token. On success it stores the
 * returned token, downloads the device list into the device manager and opens the devices screen.
 * A refused login or an unreachable server shows an alert instead.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using EasySetDroid.Utils;
using Flurl.Http;
using I18NPortable;
using ServerConector;

namespace EasySetDroid
{
    [Activity(Label = "EasySet", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : CheckPermissionActivity
    {
        EditText _userName;
        EditText _password;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Login);
            Title = "SignIn".Translate();
            _userName = FindViewById<EditText>(Resource.Id.userName);
            _password = FindViewById<EditText>(Resource.Id.password);
            _userName.Hint = "UserName".Translate();
            _password.Hint = "Password".Translate();
            var signIn = FindViewById<Button>(Resource.Id.signIn);
            signIn.Text = "SignIn".Translate();
            signIn.Click += OnSignIn;
            CheckPermissions();
        }

        async void OnSignIn(object sender, EventArgs e)
        {
            if (!NetworkUtils.IsNetworkAvailable(this))
            {
                Toast.MakeText(this, "NoNetworkConnection".Translate(), ToastLength.Short).Show();
                return;
            }
            // Every exit below the network check dismisses this progress dialog before alerting or
            // navigating.
            ShowProgressDialog(string.Empty, false);
            try
            {
                var login = await new Rest(null).Login(_userName.Text, _password.Text);
                // A null token marks a refused login, and the error fields of the same response
                // explain why.
                if (login.Token == null)
                {
                    progressDialog.Dismiss();
                    DialogHelper.AlertDialog(this, "SignInFailed".Translate(), GetError(login));
                    return;
                }
                EasySetApp.Current.AuthToken = login.Token;
                var devices = await new Rest(login.Token).GetDevices();
                // A null device list is replaced by an empty sequence, so the device manager
                // always gets a sequence.
                EasySetApp.Current.DeviceManager.UpdateDevices(devices ?? Enumerable.Empty<DeviceJson>());
                progressDialog.Dismiss();
                StartActivity(new Intent(this, typeof(DevicesActivity)));
            }
            catch (FlurlHttpException)
            {
                progressDialog.Dismiss();
                DialogHelper.AlertDialog(this, "SignInFailed".Translate(), "ServerNotReachable".Translate());
            }
        }

        /// <summary>
        /// Picks one message in a fixed order: user-name error, then password error, then non-field
        /// errors, then detail. If both field errors are set, only the user-name one is shown. If
        /// all four are null, the result is null.
        /// </summary>
        static string GetError(LoginJson login)
        {
            if (login.UserName != null)
                return "UserName".Translate() + ": " + login.UserName;
            if (login.Password != null)
                return "Password".Translate() + ": " + login.Password;
            return login.NonFieldErrors ?? login.Detail;
        }
    }
}
