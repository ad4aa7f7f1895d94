namespace EasySetDroid.Fragments.SoloKp
{
    /// <summary>
    /// Intercom tab of the keypad devices: the Solo intercom settings with the keypad options and no button toggles.
    /// </summary>
    public class IntercomFragment : Solo.IntercomFragment
    {
        public static IntercomFragment NewInstance(int deviceId)
        {
            var f = new IntercomFragment();
            // The arguments come from the base class helper, so the base reads them back with its
            // own keys.
            f.Arguments = CreateArguments(deviceId, false, true);

            return f;
        }
    }
}
