/*
 * Checks signing in: a good sign-in lists each of the account's devices, and a bad one is refused
 * with the server's text while the sign-in screen stays.
 */
using Xunit;

namespace EasySet.Tests
{
    public class StartTests : AppSession
    {
        [Fact]
        public void SigningInListsTheAccountsDevices()
        {
            var screen = SignIn();

            Assert.Contains("== Devices ==", screen);
            foreach (var name in new[] { "Main gate GSW2", "Garage GSW1", "Entrance Solo", "Lobby Solo KP", "Courtyard Alba", "Back door W-Lock", "Warehouse Zeus" })
                Assert.Contains(name, screen);
        }

        [Fact]
        public void AWrongPasswordOrAnEmptyFieldIsRefusedWithTheServersMessage()
        {
            var screen = Do("tap signIn");
            Assert.Contains("User name: This field may not be blank.", screen);

            // After each refusal the message is dismissed with OK and one more field is filled, so
            // the next error moves on.
            screen = Do("tap OK", "type userName installer", "tap signIn");
            Assert.Contains("Password: This field may not be blank.", screen);

            screen = Do("tap OK", "type password wrong", "tap signIn");
            Assert.Contains("Unable to log in with provided credentials.", screen);
            Assert.Contains("== Sign in ==", screen);
        }
    }
}
