/*
 * Builds the output settings screen for one device: a common section, followed by one section per
 * output. OnActivityCreated loads the device by id, creates the view model and decides which
 * common rows exist from the input count and from IsZeus, which is based on the device type.
 * CreateSingleViews then appends the per-output sections. When an output's mode is chosen,
 * CreateSingleViews runs again, removes the sections it built before and rebuilds them all,
 * because the mode decides which rows an output has. Every row follows the same cycle: a dialog is
 * preselected from the view model, the choice is written back, and the description is re-read.
 */
using System;
using Android.OS;
using Android.Views;
using DeviceStorage;
using Android.Widget;
using I18NPortable;
using System.Collections.Generic;

namespace EasySetDroid.Fragments.Solo
{
    public class OutputsFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// These rows are kept as fields for their click handlers; any row not created for this
        /// device or input count stays null.
        /// </summary>
        SubValueView input1ActivatesView;
        SubValueView input2ActivatesView;
        SubValueView input3ActivatesView;
        SubValueView input4ActivatesView;
        SubValueView systemTamperView;
        SubValueView systemArmDisarmView;
        SubValueView networkErrorView;
        SubValueView listenINView;
        SubValueView cidErrorView;
        SubValueView nacCallView;
        SubValueView voiceActiveView;
        SubValueView btnPressedView;

        /// <summary>
        /// This list tracks only the per-output sections now in the container, so a rebuild removes
        /// exactly those and the common section stays in place.
        /// </summary>
        LinearLayout container;
        List<SectionView> outputSections;

        OutputsViewModel _vm;

        /// <summary>
        /// Bundle keys shared by NewInstance and OnActivityCreated.
        /// </summary>
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_OUT_COUNT = "outputsCount";
        public const string EXTRA_IN_COUNT = "inputsCount";
        Device device;
        int outputsCount;
        int inputsCount;

        /// <summary>
        /// Counts and id go into Arguments so they survive when Android recreates the fragment.
        /// </summary>
        public static OutputsFragment NewInstance(int deviceId, int outputsCount, int inputsCount)
        {
            var f = new OutputsFragment();

            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutInt(EXTRA_OUT_COUNT, outputsCount);
            args.PutInt(EXTRA_IN_COUNT, inputsCount);

            f.Arguments = args;

            return f;
        }

        /// <summary>
        /// True for any of four device types. It decides which common rows exist, whether outputs
        /// get a normally-open checkbox, and part of the mode row's final flag.
        /// </summary>
        public bool IsZeus
        {
            get
            {
                return device.Type == (int)DeviceType.Zeus ||
                       device.Type == (int)DeviceType.Stun_plus ||
                       device.Type == (int)DeviceType.Yoda ||
                       device.Type == (int)DeviceType.Vador;
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The device must be fetched before anything reads IsZeus, which dereferences device;
            // a missing id argument falls back to 0.
            device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));
            var deviceType = (DeviceType)device.Type;
            outputsCount = Arguments.GetInt(EXTRA_OUT_COUNT, 0);
            inputsCount = Arguments.GetInt(EXTRA_IN_COUNT, 0);
            // The view model gets the device ID, the output count, the device type and an empty
            // string.
            _vm = new OutputsViewModel(EasySetApp.Current.SettingsManager, device.ID, outputsCount, deviceType, "");

            // The inflated layout must contain a LinearLayout with this id.
            container = View.FindViewById<LinearLayout>(Resource.Id.container);

            var sectionCommonOut = new SectionView(Activity, "Settings".Translate());
            //Input 1
            sectionCommonOut.AddView(input1ActivatesView = new SubValueView(Activity, "InputActivatesOutput".Translate(1), _vm.Input1ActivateDesc, true));
            // Input 1 is always shown. Like every row in this section, its handler offers
            // CommonOutputModes preselected at the current value, stores the choice and re-reads
            // the description.
            input1ActivatesView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "InputActivatesOutput".Translate(1), _vm.CommonOutputModes,
                                                    _vm.Input1Activate,
                                                    (int val) =>
                                                    {
                                                        _vm.Input1Activate = val;
                                                        input1ActivatesView.Value = _vm.Input1ActivateDesc;
                                                    });
            };
            // Rows follow the input count: 1 shows only input 1, 2 adds input 2, and any count
            // above 2 adds inputs 3 and 4 together.
            if (inputsCount > 1)
            {
                //Input 2
                sectionCommonOut.AddView(input2ActivatesView = new SubValueView(Activity, "InputActivatesOutput".Translate(2), _vm.Input2ActivateDesc, true));
                input2ActivatesView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "InputActivatesOutput".Translate(2), _vm.CommonOutputModes,
                                                        _vm.Input2Activate,
                                                        (int val) =>
                                                        {
                                                            _vm.Input2Activate = val;
                                                            input2ActivatesView.Value = _vm.Input2ActivateDesc;
                                                        });
                };
                if (inputsCount > 2)
                {
                    //Input 3
                    sectionCommonOut.AddView(input3ActivatesView = new SubValueView(Activity, "InputActivatesOutput".Translate(3), _vm.Input3ActivateDesc, true));
                    input3ActivatesView.Click += (sender, e) =>
                    {
                        DialogHelper.SingleChoiceDialog(Activity, "InputActivatesOutput".Translate(3), _vm.CommonOutputModes,
                                                            _vm.Input3Activate,
                                                            (int val) =>
                                                            {
                                                                _vm.Input3Activate = val;
                                                                input3ActivatesView.Value = _vm.Input3ActivateDesc;
                                                            });
                    };

                    //Input 4
                    sectionCommonOut.AddView(input4ActivatesView = new SubValueView(Activity, "InputActivatesOutput".Translate(4), _vm.Input4ActivateDesc, true));
                    input4ActivatesView.Click += (sender, e) =>
                    {
                        DialogHelper.SingleChoiceDialog(Activity, "InputActivatesOutput".Translate(4), _vm.CommonOutputModes,
                                                            _vm.Input4Activate,
                                                            (int val) =>
                                                            {
                                                                _vm.Input4Activate = val;
                                                                input4ActivatesView.Value = _vm.Input4ActivateDesc;
                                                            });
                    };
                }
            }

            //Unauthorized Call/SMS
            sectionCommonOut.AddView(nacCallView = new SubValueView(Activity, "UnauthorizedCallOrSMS".Translate(), _vm.UnauthorizedCallDescr, IsZeus));
            // The unauthorized call row always exists. Its final flag is IsZeus, which is true
            // exactly when the Zeus-only rows below follow it in the same section.
            nacCallView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "UnauthorizedCallOrSMS".Translate(), _vm.CommonOutputModes,
                                                _vm.UnauthorisedCall,
                                                (int val) =>
                                                {
                                                    _vm.UnauthorisedCall = val;
                                                    nacCallView.Value = _vm.UnauthorizedCallDescr;
                                                });
            };

            // Network error, tamper, arm/disarm, listen-in and CID error rows exist only for the
            // four IsZeus types.
            if (IsZeus)
            {
                //Network Error
                sectionCommonOut.AddView(networkErrorView = new SubValueView(Activity, "GSMNetworkError".Translate(), _vm.NetworkErrorDescr, true));
                networkErrorView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "GSMNetworkError".Translate(), _vm.CommonOutputModes,
                                                        _vm.NetworkError,
                                                        (int val) =>
                                                        {
                                                            _vm.NetworkError = val;
                                                            networkErrorView.Value = _vm.NetworkErrorDescr;
                                                        });
                };

                //System Tamper
                sectionCommonOut.AddView(systemTamperView = new SubValueView(Activity, "SystemTamper".Translate(), _vm.SystemTamperDescr, true));
                systemTamperView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "SystemTamper".Translate(), _vm.CommonOutputModes,
                                                        _vm.SystemTamper,
                                                        (int val) =>
                                                        {
                                                            _vm.SystemTamper = val;
                                                            systemTamperView.Value = _vm.SystemTamperDescr;
                                                        });
                };

                //System Arm/Disarm
                sectionCommonOut.AddView(systemArmDisarmView = new SubValueView(Activity, "InputArmDisarm".Translate(), _vm.SystemArmDisarmDescr, true));
                systemArmDisarmView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "InputArmDisarm".Translate(), _vm.CommonOutputModes,
                                                        _vm.SystemArmDisarm,
                                                        (int val) =>
                                                        {
                                                            _vm.SystemArmDisarm = val;
                                                            systemArmDisarmView.Value = _vm.SystemArmDisarmDescr;
                                                        });
                };

                //Listen to IN indication
                sectionCommonOut.AddView(listenINView = new SubValueView(Activity, "ListenININdication".Translate(), _vm.ListenINIndicationDescr, true));
                listenINView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "ListenININdication".Translate(), _vm.CommonOutputModes,
                                                        _vm.ListenINIndication,
                                                        (int val) =>
                                                        {
                                                            _vm.ListenINIndication = val;
                                                            listenINView.Value = _vm.ListenINIndicationDescr;
                                                        });
                };

                //CID Error
                sectionCommonOut.AddView(cidErrorView = new SubValueView(Activity, "CIDError".Translate(), _vm.CIDErrorDescr, false));
                // CID error is the last row of the section, so it passes false as its final flag,
                // as the last rows of other sections do.
                cidErrorView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "CIDError".Translate(), _vm.CommonOutputModes,
                                                        _vm.CIDError,
                                                        (int val) =>
                                                        {
                                                            _vm.CIDError = val;
                                                            cidErrorView.Value = _vm.CIDErrorDescr;
                                                        });
                };
            }

            // The common section is added first, so the per-output sections that CreateSingleViews
            // appends always come after it, even after a rebuild.
            container.AddView(sectionCommonOut);

            //Individual Output Settings
            CreateSingleViews();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // This uses the same layout as the input screen; OnActivityCreated fills its
            // container.
            return inflater.Inflate(Resource.Layout.FragmentOptionsSolo, container, false);
        }

        /// <summary>
        /// Builds one section per output from that output's current mode. It is also called from a
        /// mode choice to replace all of these sections.
        /// </summary>
        void CreateSingleViews()
        {
            // On a rebuild the previous sections are removed first; without this, every mode
            // change would add a second full set below the first.
            if (outputSections != null)
            {
                foreach (var section in outputSections)
                {
                    container.RemoveView(section);
                }
                outputSections.Clear();
                outputSections = null;
            }

            outputSections = new List<SectionView>();
            // With outputsCount 0 the loop does nothing and only the common section is shown.
            for (int i = 0; i < outputsCount; i++)
            {
                // This mode decides the extra rows. For modes 0 to 2: 0 adds none, 1 adds the
                // checkbox on non-Zeus devices, and 2 adds the checkbox on non-Zeus devices plus
                // the time pulse on all.
                int mode = _vm.GetOutputMode(i);
                var sectionView = new SectionView(Activity, "Output".Translate(i + 1));

                //Mode
                var modeView = new SubValueView(Activity, "OutputMode".Translate(i + 1), _vm.GetOutputModeStr(i), mode == 1 && !IsZeus || mode == 2);
                // By precedence the flag is (mode == 1 && !IsZeus) || mode == 2, so for modes 0 to
                // 2 it is true exactly when another row follows. Mode 1 on a Zeus device gets no
                // checkbox, so the flag is false.
                sectionView.AddView(modeView);
                // The index goes in Tag and is read back in the handlers, because a lambda that
                // captured the for variable i would see its final value, outputsCount, when
                // clicked later.
                modeView.Tag = i;
                modeView.Click += (sender, e) =>
                {
                    int index = (int)modeView.Tag;
                    DialogHelper.SingleChoiceDialog(Activity, "OutputMode".Translate(index + 1), _vm.GetSingleOutputModes, _vm.GetOutputMode(index),
                        (int val) =>
                        {
                            // After the mode is stored, every output section is rebuilt because
                            // the mode changes this output's rows; switching a non-Zeus output
                            // from 0 to 2 adds both the checkbox and the time pulse row.
                            _vm.SetOutputMode(index, val);
                            modeView.Value = _vm.GetOutputModeStr(index);

                            CreateSingleViews();
                        });
                };

                //Normally open
                //only NC-LS
                if (!IsZeus && mode > 0)
                {
                    
                    // The checkbox's flag is mode > 1, which for mode 2 means the time pulse row
                    // follows it.
                    var outputOpenView = new CheckboxView(Activity, "OutputNormallyOpen".Translate(), _vm.GetOutputOpen(i), (mode > 1));
                    sectionView.AddView(outputOpenView);
                    outputOpenView.Tag = i;
                    outputOpenView.CheckedChanged += (enabled) =>
                    {
                        int index = (int)outputOpenView.Tag;
                        // The index comes from Tag for the same loop-variable reason as the mode
                        // row.
                        _vm.SetOutputOpen(index, enabled);
                    };
                }

                //Time pulse
                if (mode == 2)
                {
                    // The time pulse is the last row of its section, so its flag is false.
                    var timePulseView = new SubValueView(Activity, "TimePulse".Translate(), _vm.GetTimePulseStr(i), false);
                    sectionView.AddView(timePulseView);
                    timePulseView.Tag = i;
                    timePulseView.Click += (sender, e) =>
                    {
                        int index = (int)timePulseView.Tag;
                        // The picker allows 2 through 10000, and its title joins the numbered
                        // output name with the time pulse label.
                        DialogHelper.NumberPickerDialog(Activity, "Output".Translate(index + 1) + " " + "TimePulse".Translate(), 2, 10000, _vm.GetTimePulse(index), (int val) =>
                        {
                            _vm.SetTimePulse(index, val);
                            timePulseView.Value = _vm.GetTimePulseStr(index);
                        });
                    };
                }
                // The section is recorded as well as added, so the next rebuild can remove it from
                // the container.
                outputSections.Add(sectionView);
                container.AddView(sectionView);
            }
        }
    }
}
