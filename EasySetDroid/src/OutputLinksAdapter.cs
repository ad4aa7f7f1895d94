/*
 * Binds rows of output links to a list, one recycled SectionView per row holding four
 * CheckboxViews that are created once. A row with a null or empty Name is the main unit and shows
 * two outputs; any other row shows four. Ticking a box writes the matching OutputN property of the
 * row the view currently shows. After each change the whole list is redrawn, so boxes cleared on
 * other rows update too.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid
{
    /// <summary>
    /// One section per unit (the main unit and each Torsaria module) with its outputs to tick.
    /// With isSingleOutput only one output of all units may be ticked at a time.
    /// </summary>
    public class OutputLinksAdapter : BaseAdapter<TorsariaOutputLinksData>
    {
        const int MAIN_OUTPUTS = 2;
        const int MODULE_OUTPUTS = 4;

        readonly Activity _context;
        readonly List<TorsariaOutputLinksData> _rows;
        readonly bool _isSingleOutput;
        /// <summary>
        /// True only while GetView sets Checked in code, so those changes are not treated as user
        /// ticks and do not reach SetOutput.
        /// </summary>
        bool _binding;

        public OutputLinksAdapter(Activity context, List<TorsariaOutputLinksData> rows, bool isSingleOutput)
        {
            _context = context;
            _rows = rows;
            _isSingleOutput = isSingleOutput;
        }

        public override TorsariaOutputLinksData this[int position] => _rows[position];

        public override int Count => _rows.Count;

        /// <summary>
        /// Returns the position itself, boxed as a Java object, rather than the row.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled view already has its four checkboxes and handlers, so only the caption,
            // tag and states are refreshed below.
            var sectionView = convertView as SectionView;
            if (sectionView == null)
            {
                sectionView = new SectionView(parent.Context, "");
                for (int i = 1; i <= MODULE_OUTPUTS; i++)
                {
                    // The for-loop variable is shared by all iterations, so each handler needs its
                    // own copy to remember which output it controls.
                    int output = i;
                    var outputView = new CheckboxView(parent.Context, "Output".Translate(i), false, i < MODULE_OUTPUTS);
                    outputView.CheckedChanged += (val) =>
                    {
                        if (!_binding)
                        {
                            // The row is looked up through the view's current Tag when the event
                            // fires, because a recycled view may now show a different position.
                            SetOutput(_rows[(int)sectionView.Tag], output, val);
                        }
                    };
                    sectionView.AddView(outputView);
                }
            }

            var row = _rows[position];
            bool isMain = string.IsNullOrEmpty(row.Name);
            sectionView.Tag = position;
            sectionView.Caption = isMain ? "MainUnit".Translate() : "ModuleName".Translate(row.Name);

            _binding = true;
            for (int i = 1; i <= MODULE_OUTPUTS; i++)
            {
                var outputView = (CheckboxView)sectionView.Views[i - 1];
                // For the main unit, outputs 1 and 2 are visible and 3 and 4 are Gone, and only
                // output 1 gets a divider. A module shows 1 to 4, with dividers on 1 to 3.
                bool shown = i <= (isMain ? MAIN_OUTPUTS : MODULE_OUTPUTS);
                outputView.Visibility = shown ? ViewStates.Visible : ViewStates.Gone;
                outputView.ItemDivider = i < (isMain ? MAIN_OUTPUTS : MODULE_OUTPUTS);
                // Hidden outputs are always shown unchecked, whatever the row holds.
                outputView.Checked = shown && GetOutput(row, i);
            }
            _binding = false;

            return sectionView;
        }

        /// <summary>
        /// In single-output mode, ticking one box clears every other ticked output in all rows
        /// first. For example, if module A has output 3 ticked and the user ticks main output 1,
        /// A.Output3 becomes false. Unticking never clears other outputs.
        /// </summary>
        void SetOutput(TorsariaOutputLinksData row, int output, bool value)
        {
            if (value && _isSingleOutput)
            {
                foreach (var other in _rows)
                {
                    // Rows whose CheckedOutputs is not above zero are skipped, and the condition
                    // is checked again after each output.
                    for (int i = 1; other.CheckedOutputs > 0 && i <= MODULE_OUTPUTS; i++)
                    {
                        if (GetOutput(other, i) && (other != row || i != output))
                        {
                            SetOutputValue(other, i, false);
                        }
                    }
                }
            }
            SetOutputValue(row, output, value);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Any output number other than 1, 2 or 3 maps to Output4.
        /// </summary>
        static bool GetOutput(TorsariaOutputLinksData row, int output)
        {
            switch (output)
            {
                case 1: return row.Output1;
                case 2: return row.Output2;
                case 3: return row.Output3;
                default: return row.Output4;
            }
        }

        static void SetOutputValue(TorsariaOutputLinksData row, int output, bool value)
        {
            switch (output)
            {
                case 1: row.Output1 = value; break;
                case 2: row.Output2 = value; break;
                case 3: row.Output3 = value; break;
                default: row.Output4 = value; break;
            }
        }
    }
}
