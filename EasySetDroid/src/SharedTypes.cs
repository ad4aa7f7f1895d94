/*
 * Holds types used across the app: a dialog event delegate, contracts for fragments that can
 * validate or discard edits and for dialogs reporting a time range, and one enum of numeric
 * request codes.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using I18NPortable;
using Newtonsoft.Json.Linq;
using System;

namespace EasySetDroid
{
    public delegate void DialogEventHandler(object sender, DialogEventArgs args);

    public interface IValidationFragment
    {
        void DiscardChanges();
        bool Validate();
    }

    public interface ITimeRangeDialog
    {
        event EventHandler<TimeRangeSetEventArgs> TimeRangeSet;
    }

    /// <summary>
    /// Members without explicit values count up from the previous one: IP_EVENT is 2001 through
    /// IP_RESENDS at 2010, so GroupCallNumber1 at 2011 follows without overlap.
    /// </summary>
    public enum RequestCodes
    {
        SIGNUP = 0,
        DevicePhone = 1,
        CreateDevice = 2,
        EditDevice = 3,
        SendMail = 4,
        UserClip = 10001,
        ButtonCallNumber = 10002,
        AdminPhoneNumber = 10004,
        PICK_DEVICE = 10005,
        IP_ENABLED = 2000,
        IP_EVENT,
        IP_PROTOCOL,
        IP_CONNTYPE,
        IP_APN,
        IP_USERNAME,
        IP_PASSWORD,
        IP_SERVER1,
        IP_SERVER2,
        IP_PORT,
        IP_RESENDS,
        GroupCallNumber1 = 2011,
        GroupCallNumber2 = 2012,
        GroupCallNumber3 = 2013,
        TorsariaPinCode = 3000,
        TorsariaSpinCode = 3001,
        TorsariaClip = 3002,
        VideoCode = 3003,
        ZeusAlarmPhone1 = 40001,
        ZeusAlarmPhone2 = 40002,
        HolidaySaved = 5000,
    }


}
