/*
 * Drives the signed-in app through the direct control screen of one device. Tapping an output's on
 * button must send one SMS to the device's number and show it on screen. An output renamed in its
 * settings must keep its new label after the screen is reopened.
 */
using Android.Runtime;
using Xunit;

namespace EasySet.Tests
{
    public class DirectControlTests : AppSession
    {
        [Fact]
        public void AnOutputIsSwitchedBySmsAndItsButtonsKeepTheirNewNames()
        {
            SignIn();
            var screen = Do("tap Main gate GSW2", "tap Direct control");
            Assert.Contains("Module A", screen);

            screen = Do("tap btn_on");
            Assert.Equal(("+37060000001", "ORC1=1"), Assert.Single(AndroidHost.SentSms));
            Assert.Contains("sms to +37060000001: ORC1=1", screen);
            // Only the text above the Output 2 row is checked, so later rows may still read No
            // command sent.
            Assert.DoesNotContain("No command sent", screen.Split("Output 2")[0]);

            Do("tap Output 1", "type input_output_title_on Open", "tap OK", "back");
            screen = Do("tap Main gate GSW2", "tap Direct control");
            Assert.Contains("Output 1 | ON - Today at", screen);
            Assert.Contains("| Open | Output 1 OFF", screen);
        }
    }
}
