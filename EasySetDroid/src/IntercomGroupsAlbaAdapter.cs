/*
 * Adapts intercom groups exactly as its base does, passing on the activity, group list and
 * call-number handler and always setting the base's last flag to true.
 */
using System;
using System.Collections.Generic;
using Android.App;
using DeviceStorage;

namespace EasySetDroid
{
    public class IntercomGroupsAlbaAdapter : IntercomGroupsAdapter
    {
        public IntercomGroupsAlbaAdapter(Activity context, IList<IntercomGroup> groups, Action<IntercomGroup, int> callNumberClick)
            : base(context, groups, callNumberClick, true)
        {
        }
    }
}
