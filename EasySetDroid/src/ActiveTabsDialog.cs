/*
 * Shows a multi-choice list of the main screen's device tabs, ticked from its comma-separated
 * active-tabs string. On OK it rebuilds that string and saves it for the device when it differs,
 * then raises DialogClosed with DataChanged set; Cancel raises DialogClosed with DataChanged
 * false.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using I18NPortable;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace EasySetDroid
{
    public class ActiveTabsDialogEventArgs : EventArgs
    {
        public bool DataChanged { get; set; }
    }

    /// <summary>
    /// Lets the user tick which of the device's tabs are shown.
    /// </summary>
    public class ActiveTabsDialog : Android.Support.V4.App.DialogFragment
    {
        public const string EXTRA_ID = "deviceId";

        public event EventHandler<ActiveTabsDialogEventArgs> DialogClosed;

        public static ActiveTabsDialog NewInstance(int deviceId)
        {
            var f = new ActiveTabsDialog();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            f.Arguments = args;
            return f;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var activity = (MainActivity)Activity;
            var tabs = activity.DeviceTabs;
            var active = activity.ActiveTabsString.Split(',');
            // One flag per tab in tab order; the item callback writes into this same array, so the
            // OK handler reads the user's final choice.
            var ticked = tabs.Select(t => active.Contains(t.Identifier)).ToArray();

            return new AlertDialog.Builder(Activity, Resource.Style.AlertDialogCustom)
                .SetTitle("ActiveTabs".Translate())
                .SetMultiChoiceItems(tabs.Select(t => t.Title).ToArray(), ticked, (s, e) => ticked[e.Which] = e.IsChecked)
                .SetPositiveButton("OK".Translate(), (s, e) =>
                {
                    // Ids in the saved string that match no shown tab are kept and empty entries
                    // are dropped; an empty saved string, for example, splits into one empty id.
                    var others = active.Where(id => id.Length > 0 && tabs.All(t => t.Identifier != id));
                    // Ticked tabs come first in tab order, then the kept ids: tabs A, B and C with
                    // "B,X" saved and A also ticked give "A,B,X".
                    var csv = string.Join(",", tabs.Where((t, i) => ticked[i]).Select(t => t.Identifier).Concat(others));
                    var changed = csv != activity.ActiveTabsString;
                    if (changed)
                        EasySetApp.Current.DeviceManager.UpdateActiveTabs(Arguments.GetInt(EXTRA_ID), csv);
                    DialogClosed?.Invoke(this, new ActiveTabsDialogEventArgs { DataChanged = changed });
                })
                .SetNegativeButton("Cancel".Translate(), (s, e) => DialogClosed?.Invoke(this, new ActiveTabsDialogEventArgs()))
                .Create();
        }
    }
}
