/*
 * Builds modal Android dialogs from the support-library AlertDialog builder, styled with
 * AlertControl. Each dialog is for one kind of input: free text, a calling code, choices, a
 * number, a range, a PIN code, a phone number, or a confirmation. Most methods store the caller's
 * callback in a static event and let the dialog's buttons invoke it with the entered value. Where
 * input must be checked, the positive button's Click is hooked after the dialog is shown, so
 * invalid input leaves the dialog open with a Toast. Dialogs are built and shown inside one call,
 * except the progress dialog, which is returned unshown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using I18NPortable;
using System.Linq;
using Android.Telephony;
using static Android.Content.Context;
using static Android.Support.V7.Widget.SwitchCompat;
using static Android.Widget.NumberPicker;
using Java.Lang;
using static EasySetDroid.UIHelper;

namespace EasySetDroid
{
    /// <summary>
    /// Stateless apart from the static events below; every member is static and needs a Context, or
    /// an Activity where a layout is inflated.
    /// </summary>
    public class DialogHelper
    {
        /// <summary>
        /// Each dialog method assigns its event with =, replacing any earlier handler. If two
        /// dialogs of the same family are open, OK on either reports to the callback of the one
        /// opened last. TextEntryCallBack is shared by the text, calling-code and number-entry
        /// dialogs.
        /// </summary>
        public static event Action<string> TextEntryCallBack;
        public static event Action<string, string> TextEntryCallBack2;
        public static event Action<int> SingleChoiceCallBack;
        public static event Action<bool[]> MultiChoiceCallBack;
        /// <summary>
        /// Shared by NumberPickerDialog, StringPickerDialog and SeekBarDialog. Each reports an int,
        /// either the picked value or the index.
        /// </summary>
        public static event Action<int> NumberPickCallBack;
        public static event Action<int, int> NumberRangeCallBack;
        /// <summary>
        /// Receives the parsed PIN and whether the "fill all" box was ticked. The flag is false
        /// when the box was not shown.
        /// </summary>
        public static event Action<long, bool> PinCodeCallBack;
        public static event Action NegativeCallBack;

        /// <summary>
        /// Receives the button pressed and the text. The text is null for the neutral contacts
        /// button.
        /// </summary>
        public static event Action<Android.Content.DialogButtonType, string> DialogButtonClicked;


        /// <summary>
        /// Single-line text entry. Options restrict the content to an IP-style digit-and-dot form,
        /// to a maximum length, or through AlphaNumericFilter. OK passes the raw text to callBack.
        /// Cancel passes nothing.
        /// </summary>
        public static void TextEntryDialog(Context context, string title, string value, string hint, Action<string> callBack,
            int maxChars = 0, Android.Text.InputTypes type = Android.Text.InputTypes.ClassText,
            bool isIpAddress = false, bool alphaNumeric = false, bool allCaps = false)
        {
            TextEntryCallBack = callBack;
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            // Side margin used for the field, applied as 15 on the left and right.
            int marg = context.GetDpUnit(15);
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(
               ViewGroup.LayoutParams.MatchParent,
               ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(marg, 0, marg, 0);

            var textEdit = new EditText(context) { ImeOptions = Android.Views.InputMethods.ImeAction.Done, InputType = type, Hint = hint, Text = value };
            // Overrides the requested input type: a numeric keyboard, with a key listener that
            // accepts only digits and dots. Octet ranges and dot count are not checked, so
            // "999..1" can be entered.
            if (isIpAddress)
            {
                textEdit.InputType = Android.Text.InputTypes.ClassNumber;
                textEdit.KeyListener = DigitsKeyListener.GetInstance("0123456789.");
            }

            // Length limit first, then the alphanumeric filter. SetFilters replaces the field's
            // whole filter list, so it runs only when at least one filter was requested.
            var filters = new List<IInputFilter>();
            if (maxChars > 0)
                filters.Add(new InputFilterLengthFilter(maxChars));
            if (alphaNumeric)
                filters.Add(new AlphaNumericFilter(allCaps));

            if (filters.Count() > 0)
                textEdit.SetFilters(filters.ToArray());

            alert.SetView(textEdit);
            alert.SetTitle(title);
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                TextEntryCallBack?.Invoke(textEdit.Text);
            });
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });
            // The layout parameters are assigned after Show, once the field sits inside the
            // dialog's frame, so the margins apply to that parent.
            alert.Create().Show();
            textEdit.LayoutParameters = layoutParams;

        }

        /// <summary>
        /// Two stacked fields in a vertical LinearLayout, each with its own hint, type and optional
        /// length limit. OK passes both texts in order to callBack.
        /// </summary>
        public static void TextEntryDialog2(Context context, string title, string value1, string value2, string hint1, string hint2,
            Action<string, string> callBack, int maxChars1 = 0, int maxChars2 = 0, Android.Text.InputTypes type1 = Android.Text.InputTypes.ClassText,
            Android.Text.InputTypes type2 = Android.Text.InputTypes.ClassText)
        {
            TextEntryCallBack2 = callBack;
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);

            LinearLayout mainLayout = new LinearLayout(context);
            mainLayout.Orientation = Orientation.Vertical;

            int marg = context.GetDpUnit(15);
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(
               ViewGroup.LayoutParams.MatchParent,
               ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(marg, 0, marg, 0);

            var textEdit1 = new EditText(context) { ImeOptions = Android.Views.InputMethods.ImeAction.Done, InputType = type1, Hint = hint1, Text = value1 };
            var textEdit2 = new EditText(context) { ImeOptions = Android.Views.InputMethods.ImeAction.Done, InputType = type2, Hint = hint2, Text = value2 };


            if (maxChars1 > 0)
                textEdit1.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxChars1) });

            if (maxChars2 > 0)
                textEdit2.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxChars2) });

            mainLayout.AddView(textEdit1);
            mainLayout.AddView(textEdit2);
            alert.SetView(mainLayout);
            alert.SetTitle(title);
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                TextEntryCallBack2?.Invoke(textEdit1.Text, textEdit2.Text);
            });
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });
            alert.Create().Show();
            // The margins go on the container, so both fields share the same inset.
            mainLayout.LayoutParameters = layoutParams;
        }


        /// <summary>
        /// Phone-type text entry for a calling code. Unlike TextEntryDialog, OK checks the text and
        /// keeps the dialog open if the check fails.
        /// </summary>
        public static void CallingCodeDialog(Context context, string title, string value, string hint, Action<string> callBack, int maxChars = 0)
        {
            TextEntryCallBack = callBack;
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            int marg = context.GetDpUnit(15);
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(
               ViewGroup.LayoutParams.MatchParent,
               ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(marg, 0, marg, 0);

            var textEdit = new EditText(context) { ImeOptions = Android.Views.InputMethods.ImeAction.Done, InputType = Android.Text.InputTypes.ClassPhone, Hint = hint, Text = value };
            if (maxChars > 0)
                textEdit.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxChars) });

            alert.SetView(textEdit);
            alert.SetTitle(title);
            // A null listener creates the button. Its real handler is attached after Show, because
            // GetButton has no button before then.
            alert.SetPositiveButton("OK".Translate(), (EventHandler<DialogClickEventArgs>)null);
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });
            var dlg = alert.Create();
            dlg.Show();
            textEdit.LayoutParameters = layoutParams;
            // Subscribing to Click replaces the button's default handling, so the dialog closes
            // only through the explicit Dismiss below.
            dlg.GetButton((int)DialogButtonType.Positive).Click += delegate
            {
                // Perform calling code validation
                bool valid = false;
                string val = textEdit.Text;

                // Accepted forms: any text with neither '*' nor '#' (e.g. "0044" or an empty
                // string); exactly "*", "#" or "*#"; or '*'-led digit groups with an optional
                // trailing '#'. Examples: "*12*34#" passes the regex, "#12" fails because it does
                // not start with '*', and "*12#34" fails because '#' is not last.
                if (!val.Contains("*") && !val.Contains("#"))
                    valid = true;
                else if (val.Equals("*#") || val.Equals("*") || val.Equals("#"))
                    valid = true;
                else if (System.Text.RegularExpressions.Regex.IsMatch(val, @"^\*\d+(\*\d+)*#?$")) // Regex valid
                    valid = true;

                // On success the callback runs before Dismiss. On failure a short Toast is shown
                // and the field keeps its text.
                if (valid)
                {
                    TextEntryCallBack?.Invoke(textEdit.Text);
                    dlg.Dismiss();
                }
                else
                    Toast.MakeText(context, "CallingCodeNotValid".Translate(), ToastLength.Short).Show();

            };
        }



        /// <summary>
        /// Radio list with no OK button. Tapping an item reports its index at once and closes the
        /// dialog. selected marks the initial item; -1 is the builder's value for none.
        /// </summary>
        public static void SingleChoiceDialog(Context context, string title, IList<string> choices, int selected, Action<int> callBack)
        {
            SingleChoiceCallBack = callBack;
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetTitle(title);
            alert.SetSingleChoiceItems(choices.ToArray(), selected, (s, e) =>
            {
                // When no callback is set, a tap only moves the selection and the dialog stays
                // open.
                if (SingleChoiceCallBack != null)
                {
                    SingleChoiceCallBack(e.Which);
                    ((Android.Support.V7.App.AlertDialog)s).Dismiss();
                }
            });
            alert.Show();
        }

        /// <summary>
        /// Checkbox list. checkedItems holds the initial states and is updated in place as the user
        /// toggles.
        /// </summary>
        public static void MultiChoiceDialog(Context context, string title, IList<string> choices, bool[] checkedItems, Action<bool[]> callBack)
        {
            MultiChoiceCallBack = callBack;
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetTitle(title);
            alert.SetMultiChoiceItems(choices.ToArray(), checkedItems, (s, e) =>
            {
                // Writes straight into the caller's array, so the array holds the toggles whether
                // the user presses OK, Cancel or back. OK passes the same array instance to the
                // callback.
                checkedItems[e.Which] = e.IsChecked;
            });
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                MultiChoiceCallBack?.Invoke(checkedItems);
            });
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {

            });

            alert.Show();
        }

        /// <summary>
        /// Phone-number field whose drop-down suggests entries from contacts as the user types. OK
        /// reports Positive with the text. The contacts button reports Neutral with null, leaving
        /// the caller to open its own picker. Cancel reports nothing.
        /// </summary>
        public static void PhoneEntryDialog(Context context, string title, string value, string[] contacts, Action<Android.Content.DialogButtonType, string> callBack)
        {
            var adapter = new ArrayAdapter(context, Android.Resource.Layout.SelectDialogItem, contacts);
            DialogButtonClicked = callBack;

            int marg = context.GetDpUnit(15);
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(
               ViewGroup.LayoutParams.MatchParent,
               ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(marg, 0, marg, 0);

            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);

            var textEdit = new AutoCompleteTextView(context) { InputType = Android.Text.InputTypes.ClassPhone, ImeOptions = Android.Views.InputMethods.ImeAction.Done, Hint = "PhoneNumber".Translate(), Text = value, Adapter = adapter };
            alert.SetView(textEdit);
            alert.SetTitle(title);
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                DialogButtonClicked?.Invoke(DialogButtonType.Positive, textEdit.Text);
            });
            alert.SetNeutralButton("AddressContacts".Translate(), (s, e) =>
            {
                DialogButtonClicked?.Invoke(DialogButtonType.Neutral, null);
            });
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });
            alert.Create().Show();
            textEdit.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Integer picker from a shared picker layout. NumberPicker cannot show negative values, so
        /// a range starting below zero is shifted to start at 0 and shifted back on display and on
        /// OK. Example: minVal -5, maxVal 5, currentVal 2 gives picker range 0..10 and value 7. The
        /// formatter shows 7 + (-5) = 2, and OK reports 2.
        /// </summary>
        public static void NumberPickerDialog(Activity context, string title, int minVal, int maxVal, int currentVal, Action<int> positiveCallBack, Action negativeCallBack = null)
        {
            bool negative = minVal < 0;

            NumberPickCallBack = positiveCallBack;
            NegativeCallBack = negativeCallBack;
            var view = context.LayoutInflater.Inflate(Resource.Layout.dialog_phone_picker, null);
            NumberPicker np = view.FindViewById<NumberPicker>(Resource.Id.numberPicker1);
            np.MaxValue = negative ? maxVal - minVal : maxVal;
            np.MinValue = negative ? 0 : minVal;
            np.WrapSelectorWheel = true;
            np.Value = negative ? currentVal - minVal : currentVal;

            if (negative)
            {
                np.SetFormatter(new NegativePickerFormatter(minVal));
                // Blocking focus stops the picker's inner edit field from taking keyboard input.
                // The wheel therefore always shows formatted values that map back through the
                // shift.
                np.DescendantFocusability = DescendantFocusability.BlockDescendants;
            }

            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetTitle(title);
            alert.SetView(view);
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
                // Unlike the other pickers, Cancel invokes a caller-supplied action, which is
                // stored statically like the positive one.
                NegativeCallBack?.Invoke();
            });
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                // Clearing focus makes the picker commit any text typed into its field before
                // Value is read.
                np.ClearFocus();
                NumberPickCallBack?.Invoke(negative ? np.Value + minVal : np.Value);
            });

            alert.Create().Show();
        }

        /// <summary>
        /// Display formatter that maps a shifted picker index back to the real value by adding the
        /// original minimum. It extends Java.Lang.Object so it can be passed to Android as an
        /// IFormatter.
        /// </summary>
        public class NegativePickerFormatter : Java.Lang.Object, NumberPicker.IFormatter
        {
            readonly int _minVal;
            public NegativePickerFormatter(int minValue)
            {
                _minVal = minValue;
            }
            /// <summary>
            /// Example: with _minVal -5, index 0 shows "-5" and index 10 shows "5".
            /// </summary>
            public string Format(int value)
            {
                return (value + _minVal).ToString();
            }
        }

        /// <summary>
        /// Picker over a list of strings that reports the chosen index, not the string.
        /// allowKeyboard decides whether the inner field can be focused and typed into.
        /// </summary>
        public static void StringPickerDialog(Activity context, string title, int selectedIdx, IList<string> choices, Action<int> callBack, bool allowKeyboard)
        {
            NumberPickCallBack = callBack;
            var view = context.LayoutInflater.Inflate(Resource.Layout.dialog_phone_picker, null);
            NumberPicker np = view.FindViewById<NumberPicker>(Resource.Id.numberPicker1);
            np.MinValue = 0;
            // Index range 0..Count-1. The displayed-values array below has exactly that many
            // entries, one label per index.
            np.MaxValue = choices.Count - 1;
            np.Value = selectedIdx;

            if (!allowKeyboard)
                np.DescendantFocusability = DescendantFocusability.BlockDescendants;

            np.WrapSelectorWheel = true;
            np.SetDisplayedValues(choices.ToArray());

            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetTitle(title);
            alert.SetView(view);
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                // Commits typed text when keyboard input is allowed, so Value reflects it.
                np.ClearFocus();
                NumberPickCallBack?.Invoke(np.Value);
            });

            alert.Create().Show();
        }

        /// <summary>
        /// Slider from 0 to maxVal, with a label that mirrors the current position. OK reports the
        /// position through NumberPickCallBack.
        /// </summary>
        public static void SeekBarDialog(Activity context, string title, int value, int maxVal, Action<int> callBack)
        {
            NumberPickCallBack = callBack;
            var view = context.LayoutInflater.Inflate(Resource.Layout.dialog_seek_bar, null);
            SeekBar sb = view.FindViewById<SeekBar>(Resource.Id.seekBar1);
            TextView tv = view.FindViewById<TextView>(Resource.Id.tvSeekValue);
            sb.Max = maxVal;
            sb.Progress = value;
            // The label is set once by hand because Progress was assigned before this handler was
            // attached. Afterwards each move updates it.
            sb.ProgressChanged += (sender, e) => { tv.Text = e.Progress.ToString(); };
            tv.Text = value.ToString();
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetView(view);
            alert.SetTitle(title);
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                NumberPickCallBack?.Invoke(sb.Progress);
            });

            alert.Create().Show();
        }

        /// <summary>
        /// Two side-by-side pickers over the same labels, giving a from-index and a to-index.
        /// rangeIndices must hold at least two entries: the initial from and to positions.
        /// </summary>
        public static void RangePickerDialog(Activity context, string title, string leftTitle, string rightTitle, int[] rangeIndices, IList<string> choices, 
            Action<int, int> callBack, bool rightValueHigherRule)
        {
            NumberRangeCallBack = callBack;
            var view = context.LayoutInflater.Inflate(Resource.Layout.dialog_range_picker, null);
            view.FindViewById<TextView>(Resource.Id.tvRangeLeft).Text = leftTitle;
            view.FindViewById<TextView>(Resource.Id.tvRangeRight).Text = rightTitle;

            NumberPicker npFrom = view.FindViewById<NumberPicker>(Resource.Id.npRangeFrom);
            npFrom.MinValue = 0;
            npFrom.MaxValue = choices.Count - 1;
            npFrom.Value = rangeIndices[0];
            // Both pickers block keyboard focus, so values change only by scrolling.
            npFrom.DescendantFocusability = DescendantFocusability.BlockDescendants;
            npFrom.WrapSelectorWheel = true;
            npFrom.SetDisplayedValues(choices.ToArray());

            NumberPicker npTo = view.FindViewById<NumberPicker>(Resource.Id.npRangeTo);
            npTo.MinValue = 0;
            npTo.MaxValue = choices.Count - 1;
            npTo.Value = rangeIndices[1];
            npTo.DescendantFocusability = DescendantFocusability.BlockDescendants;
            npTo.WrapSelectorWheel = true;
            npTo.SetDisplayedValues(choices.ToArray());

            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetTitle(title);
            alert.SetView(view);
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });
            // The handler is attached after Show so that a rejected range keeps the dialog open.
            alert.SetPositiveButton("OK".Translate(), (EventHandler<DialogClickEventArgs>)null);

            var dlg = alert.Create();
            dlg.Show();

            dlg.GetButton((int)DialogButtonType.Positive).Click += (sender, args) =>
            {
                // With the rule on, the right index must be strictly greater than the left.
                // Example: from 3 and to 3 is rejected with a Toast; from 3 and to 4 is accepted.
                // With the rule off, any pair is reported, including to less than from.
                if (rightValueHigherRule && npFrom.Value >= npTo.Value)
                    Toast.MakeText(context, "ValueOnRightGreaterThanLeft".Translate(), ToastLength.Short).Show();
                else
                {
                    // Closes before notifying, so the callback runs with the dialog already gone.
                    dlg.Dismiss();
                    NumberRangeCallBack?.Invoke(npFrom.Value, npTo.Value);
                }
            };

        }

        /// <summary>
        /// Numeric-keyboard entry seeded with value as text. The result reaches the callback as a
        /// string, not parsed.
        /// </summary>
        public static void NumberEntryDialog(Context context, string title, int value, string hint, Action<string> callBack,
            int maxChars = 0)
        {
            TextEntryCallBack = callBack;
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            int marg = context.GetDpUnit(15);
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(
               ViewGroup.LayoutParams.MatchParent,
               ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(marg, 0, marg, 0);

            var textEdit = new EditText(context) { InputType = Android.Text.InputTypes.ClassNumber, ImeOptions = Android.Views.InputMethods.ImeAction.Done, Hint = hint, Text = value.ToString() };
            var cb = new CheckBox(context);
            cb.Text = "Fill all PIN codes with incremented values";

            if (maxChars > 0)
                textEdit.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxChars) });

            alert.SetView(textEdit);
            alert.SetTitle(title);
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                TextEntryCallBack?.Invoke(textEdit.Text);
            });
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });

            alert.Create().Show();
            textEdit.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// PIN entry with an optional "fill all PIN codes with incremented values" checkbox. OK
        /// parses the text as a long and accepts it only when it lies in 0..maxValue. An invalid
        /// value shows a Toast and leaves the dialog open.
        /// </summary>
        public static void PinCodeDialog(Context context, string title, long value, string hint, bool showIncrementOpts, Action<long, bool> callBack, int maxValue = 16777215)
        {
            PinCodeCallBack = callBack;
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            int marg = context.GetDpUnit(15);
            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(marg, 0, marg, 0);

            var mainLayout = new LinearLayout(context) { Orientation = Orientation.Vertical };

            // A zero value shows an empty field, so the hint is visible instead of "0".
            var textEdit = new EditText(context) { InputType = Android.Text.InputTypes.ClassNumber, ImeOptions = Android.Views.InputMethods.ImeAction.Done, Hint = hint, Text = value == 0 ? "" : value.ToString() };
            mainLayout.AddView(textEdit);

            CheckBox cb = null;
            if (showIncrementOpts)
            {
                cb = new CheckBox(context) { Text = "Fill all PIN codes with incremented values", LayoutParameters = layoutParams };
                mainLayout.AddView(cb);
            }

            alert.SetView(mainLayout);
            alert.SetTitle(title);
            // An empty placeholder handler. The real check is wired in ShowEvent below, once
            // GetButton can return the button.
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {

            });
            alert.SetNegativeButton("Cancel".Translate(), (s, e) =>
            {
            });
            var dlg = alert.Create();
            dlg.ShowEvent += (s, e) =>
            {
                // Subscribing to Click replaces the dismissing default, so the dialog stays up on
                // a rejected value and closes only through the Dismiss at the end.
                dlg.GetButton((int)DialogButtonType.Positive).Click += (a, b) =>
                {
                    if (PinCodeCallBack != null)
                    {
                        // TryParse leaves val at 0 when the text is empty, non-numeric or too
                        // large for a long. Such input passes the range check and is reported as
                        // 0.
                        long.TryParse(textEdit.Text, out long val);
                        // Example with the default maxValue 16777215: "16777215" is accepted,
                        // while "16777216" shows the Toast and keeps the dialog open.
                        if (val < 0 || val > maxValue)
                        {
                            Toast.MakeText(context, "Ensure this value is between 0 and 16777215", ToastLength.Short).Show();
                            return;
                        }
                        bool incAll = cb == null ? false : cb.Checked;
                        PinCodeCallBack(val, incAll);
                    }
                    // Reached after a successful callback, or directly when no callback is set.
                    dlg.Dismiss();
                };
            };


            dlg.Show();
            textEdit.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Yes/No question. The actions are captured per call instead of stored in a static event,
        /// so overlapping dialogs of this kind keep their own callbacks.
        /// </summary>
        public static void CancelableDialog(Context context, string title, string summary, Action positiveCallBack, Action negativeCallBack = null)
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetTitle(title);
            alert.SetMessage(summary);
            alert.SetPositiveButton("Yes".Translate(), (s, e) =>
            {
                positiveCallBack?.Invoke();
            });
            alert.SetNegativeButton("No".Translate(), (s, e) =>
            {
                negativeCallBack?.Invoke();
            });
            alert.Show();
        }

        /// <summary>
        /// Informational dialog with a single OK button. When cancelable is false, back and outside
        /// taps do not close it, so OK is the only way out.
        /// </summary>
        public static void AlertDialog(Context context, string title, string message, bool cancelable = true, Action callBack = null)
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetPositiveButton("OK".Translate(), (s, e) =>
            {
                callBack?.Invoke();
            });
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetCancelable(cancelable);

            alert.Create();
            alert.Show();
        }

        /// <summary>
        /// Two-button dialog with caller-chosen labels. A null label falls back to the translated
        /// OK or Cancel.
        /// </summary>
        public static void AlertDialog(Context context, string title, string message, string positiveButtonText, string negativeButtonText, Action positiveCallBack, Action negativeCallBack = null)
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetPositiveButton(positiveButtonText ?? "OK".Translate(), (s, e) =>
            {
                positiveCallBack?.Invoke();
            });
            alert.SetNegativeButton(negativeButtonText ?? "Cancel".Translate(), (s, e) =>
            {
                negativeCallBack?.Invoke();
            });
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetCancelable(true);
            alert.Show();
        }

        /// <summary>
        /// Two-button prompt. Only the proceed button calls back; Back just closes the dialog.
        /// </summary>
        public static void RegisterDialog(Context context, string title, string message, Action callBack)
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.AlertControl);
            alert.SetPositiveButton("ProceedAndRegister".Translate(), (s, e) =>
            {
                callBack?.Invoke();
            });
            alert.SetNegativeButton("Back".Translate(), (s, e) =>
            {
            });
            alert.SetTitle(title);
            alert.SetMessage(message);

            alert.Create();
            alert.Show();
        }

        /// <summary>
        /// Builds a non-cancelable progress dialog and returns it unshown. The caller shows it and
        /// is responsible for closing it. An Abort button is added only when abortAction is given.
        /// </summary>
        public static ProgressDialog CreateProgressDialog(Context context, string message, string title = "", bool indeterminate = true, Action abortAction = null)
        {
            ProgressDialog progDlg = new ProgressDialog(context, Resource.Style.ProgressDialogCustom);
            progDlg.Indeterminate = indeterminate;
            // Back and outside taps do not close it, so it stays until code dismisses it or Abort
            // is handled.
            progDlg.SetCancelable(false);
            progDlg.SetTitle(title);
            progDlg.SetMessage(message);

            if (abortAction != null)
            {
                // The Abort handler can only be attached once the dialog is showing. Subscribing
                // to Click also replaces the default dismissal, so pressing Abort runs abortAction
                // and leaves the dialog open for the caller to close.
                progDlg.ShowEvent += (ss, ee) =>
                {
                    progDlg.GetButton((int)DialogButtonType.Positive).Click += (s, e) =>
                    {
                        abortAction?.Invoke();
                    };
                };
                // Adds the button that the ShowEvent handler above looks up by its positive type.
                progDlg.SetButton((int)DialogButtonType.Positive, "Abort".Translate(), (EventHandler<DialogClickEventArgs>)null);
            }

            return progDlg;
        }
    }
}
