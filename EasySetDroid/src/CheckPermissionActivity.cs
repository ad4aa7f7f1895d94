/*
 * Makes sure the app holds both the contact-reading and the SMS-sending permission. A subclass
 * calls CheckPermissions, which asks for both in one request whenever either is missing. The
 * system answers in OnRequestPermissionsResult, and any refusal leads to a dialog that ends the
 * process.
 */
using System;
using System.Linq;
using Android;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Widget;


using ServerConector;
using EasySetDroid.Services;
using EasySetDroid.Utils;

using I18NPortable;

using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using String = System.String;

namespace EasySetDroid
{

	public class CheckPermissionActivity : BaseActivity{

		public const int REQUEST_CODE_ASK_PERMISSIONS = 123;
		readonly string[] Permissions = new string[] { Manifest.Permission.ReadContacts, Manifest.Permission.SendSms };

		protected void CheckPermissions()
		{
			var readContacts = ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadContacts);
            var sendSms = ContextCompat.CheckSelfPermission(this, Manifest.Permission.SendSms);
            // If either permission is missing, both are requested together under request code 123.
            if (readContacts != Permission.Granted || sendSms != Permission.Granted)
			{
				RequestPermissions(Permissions, REQUEST_CODE_ASK_PERMISSIONS);
			}
		}
		private void ShowPermissionDeniedDialog(Android.App.Activity context, string message){
			var builder = new AlertDialog.Builder(this, Resource.Style.AlertDialogCustom);
			builder.SetMessage(message);
			// Non-cancelable, so the OK button is the only way to leave the dialog.
			builder.SetCancelable(false);
			builder.SetPositiveButton("OK".Translate(),
				delegate {
                    // Ends the whole process through Java's System.exit, not just this activity.
                    Java.Lang.JavaSystem.Exit(0);
				});
			AlertDialog dialog = builder.Create();
			dialog.Show();
		}
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if(requestCode==REQUEST_CODE_ASK_PERMISSIONS)
            {
                // Any entry other than Granted shows the dialog; an empty result array shows
                // nothing.
                if(grantResults.Any(x=>x != Permission.Granted))
                    ShowPermissionDeniedDialog(this, "AppRequiresPermissionToContacts".Translate());
            }

        }
    }
}
