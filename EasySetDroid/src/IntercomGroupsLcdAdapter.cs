/*
 * Adapter for devices other than SoloAlba: it passes false for the layout flag to the base adapter
 * and replaces GetView with a fixed six-row section of apartment number, two phone numbers, drive
 * output, redirect delay and name. Section indexing, the phone setters, UpdateGroup and the phone
 * callback come from the base class, and each edit here follows the same compare, flag, store and
 * redraw path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using Java.Lang;

namespace EasySetDroid
{
    public class IntercomGroupsLcdAdapter : IntercomGroupsAdapter
    {


        /// <summary>
        /// Section indexes are built by the base constructor from groups; the false argument
        /// selects the layout without a third phone row.
        /// </summary>
        public IntercomGroupsLcdAdapter(Activity context, IList<IntercomGroup> groups, Action<IntercomGroup, int> callNumberClick) 
            : base(context, groups, callNumberClick, false)
        {
        }

        /// <summary>
        /// Handlers are attached only when a section is first built and read the bound position
        /// from sectionView.Tag when clicked. A recycled view is taken to hold these six rows in
        /// build order, which the fixed indexes in the else branch rely on.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var sectionView = convertView as SectionView;

                SubValueView apartmentView = null;
                SubValueView phone1 = null;
                SubValueView phone2 = null;
                SubValueView outputView = null;
                SubValueView delayView = null;
                SubValueView nameView = null;

                if (sectionView == null)
                {
                    var context = parent.Context;

                    // This caption is untranslated, but the translated caption assigned after
                    // binding replaces it before the view is returned.
                    sectionView = new SectionView(parent.Context, string.Format("Group {0}", position + 1));
                    sectionView.AddView(apartmentView = new SubValueView(context, "AppartmentNo".Translate(), "", true));
                    sectionView.AddView(phone1 = new SubValueView(context, "PhoneNumber".Translate() + " 1", "", true));
                    sectionView.AddView(phone2 = new SubValueView(context, "PhoneNumber".Translate() + " 2", "", true));
                    sectionView.AddView(outputView = new SubValueView(context, "DriveOutput".Translate(), "", true));
                    sectionView.AddView(delayView = new SubValueView(context, "RedirectDelay".Translate(), "", true));
                    sectionView.AddView(nameView = new SubValueView(context, "Name".Translate(), "", false));

                    apartmentView.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;

                        // Apartment numbers range from 1 to the number of groups; picking the
                        // current value changes nothing.
                        DialogHelper.NumberPickerDialog(_context, "AppartmentNo".Translate(), 1, _groups.Count, _groups[pos].Appartment, val =>
                        {

                            var gr = _groups[pos];
                            if (gr.Appartment != val)
                            {
                                gr.Appartment = val;
                                gr.Changed = true;
                                UpdateGroup(gr);
                            }
                        });
                    };

                    phone1.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;
                        OnCallNumberClick(pos, (int)RequestCodes.GroupCallNumber1);                    
                    };

                    phone2.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;
                        OnCallNumberClick(pos, (int)RequestCodes.GroupCallNumber2);
                    };

                    outputView.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;

                        // The stored Output is both the preselected choice here and, when bound,
                        // the index into OutputOptions.
                        DialogHelper.SingleChoiceDialog(_context, "DriveOutput".Translate(), OutputOptions, _groups[pos].Output, val =>
                        {

                            var gr = _groups[pos];
                            if (gr.Output != val)
                            {
                                gr.Output = val;
                                gr.Changed = true;
                                UpdateGroup(gr);
                            }
                        });
                    };

                    delayView.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;

                        // Delay range is 0 to 100; the row shows it with a sec suffix.
                        DialogHelper.NumberPickerDialog(_context, "RedirectDelay".Translate(), 0, 100, _groups[pos].Delay, val =>
                        {

                            var gr = _groups[pos];
                            if (gr.Delay != val)
                            {
                                gr.Delay = val;
                                gr.Changed = true;
                                UpdateGroup(gr);
                            }
                        });
                    };

                    nameView.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;

                        // The dialog title carries the one-based group number.
                        DialogHelper.TextEntryDialog(_context, "GroupName".Translate(pos+1), _groups[pos].Name, "", val =>
                        {
                            var gr = _groups[pos];
                            if (gr.Name != val)
                            {
                                gr.Name = val;
                                gr.Changed = true;
                                UpdateGroup(gr);
                            }
                        }, 0, InputTypes.ClassText);
                    };
                }
                else
                {
                    // Indexes follow the build order above: apartment, phone 1, phone 2, output,
                    // delay, name.
                    apartmentView = (sectionView.Views[0]) as SubValueView;
                    phone1 = (sectionView.Views[1]) as SubValueView;
                    phone2 = (sectionView.Views[2]) as SubValueView;
                    outputView = (sectionView.Views[3]) as SubValueView;
                    delayView = (sectionView.Views[4]) as SubValueView;
                    nameView = (sectionView.Views[5]) as SubValueView;
                }

                // Updating Tag on every bind keeps the click handlers pointed at the group this
                // view now shows.
                sectionView.Tag = position;
                sectionView.Caption = "Group".Translate(position+1);


                apartmentView.Value = _groups[position].Appartment.ToString();
                phone1.Value = GetPhoneNumberText(_groups[position].Phone1);
                phone2.Value = GetPhoneNumberText(_groups[position].Phone2);
                // Output must be a valid index into OutputOptions or this line throws.
                outputView.Value = OutputOptions[_groups[position].Output];
                delayView.Value = _groups[position].Delay.ToString() + " sec";
                nameView.Value = string.IsNullOrEmpty(_groups[position].Name) ? "NotSet".Translate() : _groups[position].Name;

                
                return sectionView;
        }

        
    }
}
