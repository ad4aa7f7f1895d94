/*
 * Builds a rename dialog with two text fields, prefilled with the current on and off button
 * labels, and reports the edited labels to the caller. NewInstance stores the labels in the
 * fragment's Arguments bundle, and OnCreateDialog reads them back when it builds the view.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;
using I18NPortable;

namespace EasySetDroid
{
    public class OutputDialog : DialogFragment
    {
        /// <summary>
        /// Raised only from the OK button, carrying the field contents at that moment. Cancel
        /// raises nothing, so the caller keeps the old labels.
        /// </summary>
        public event DialogEventHandler Dismissed;

        public static OutputDialog NewInstance(string btnOnText, string btnOffText, int outputNumber)
        {
            var dialog = new OutputDialog();

            var args = new Bundle();
            args.PutString("btnON", btnOnText);
            args.PutString("btnOFF", btnOffText);
            dialog.Arguments = args;
            return dialog;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The labels are read from Arguments rather than fields, which lets them survive when
            // Android recreates the fragment.
            var btnON = Arguments.GetString("btnON");
            var btnOFF = Arguments.GetString("btnOFF");

            // The parent is null because the AlertDialog, not a container, hosts this view.
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.edit_output_title, null);
            var textBtnON = view.FindViewById<TextInputLayout>(Resource.Id.input_output_title_on);
            textBtnON.Hint = "ButtonONText".Translate();
            textBtnON.EditText.Text = btnON;
            var textBtnOFF = view.FindViewById<TextInputLayout>(Resource.Id.input_output_title_off);
            textBtnOFF.Hint = "ButtonOFFText".Translate();
            textBtnOFF.EditText.Text = btnOFF;

            var builder = new AlertDialog.Builder(Activity, Resource.Style.CustomDialogThemeRounded);
            builder.SetTitle("RenameButtons".Translate());
            builder.SetView(view);

            builder.SetPositiveButton("OK".Translate(), (sender, e) =>
            {
                if (Dismissed != null)
                    Dismissed(this, new DialogEventArgs { ButtonONText = textBtnON.EditText.Text, ButtonOFFText = textBtnOFF.EditText.Text });
            });
            builder.SetNegativeButton("Cancel".Translate(), delegate { });

            return builder.Create();
        }
    }

    public class DialogEventArgs : EventArgs
    {
        public string ButtonONText { get; set; }
        public string ButtonOFFText { get; set; }
    }
}
