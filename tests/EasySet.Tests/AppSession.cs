using System.Net;
using System.Net.Sockets;
using EasySetPhone;
using EasySetServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace EasySet.Tests
{
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection
    {
    }

    // The app on the Android stand-in, signed out, against the server stand-in on a free loopback port, each with its own data.
    [Collection("app")]
    public abstract class AppSession : IDisposable
    {
        protected readonly WebApplication Server;
        protected readonly Phone Phone;
        readonly string _folder = Directory.CreateTempSubdirectory("easyset-app").FullName;

        protected AppSession()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Port 0 makes the OS pick a free loopback port; the listener is stopped again so the
            // server can bind that port itself.
            Server = EasySetServerHost.Build(port, Path.Combine(AppContext.BaseDirectory, "seed.json"));
            Server.StartAsync().Wait();
            // The address goes through a process-wide environment variable, which is one reason
            // this collection runs its tests one at a time.
            Environment.SetEnvironmentVariable("EASYSET_SERVER_URL", "http://127.0.0.1:" + port);
            Phone = new Phone(_folder);
        }

        public void Dispose()
        {
            // The phone is disposed before the server stops and the folder is removed last, after
            // the phone has let go of its files.
            Phone.Dispose();
            Server.StopAsync().Wait();
            Directory.Delete(_folder, true);
        }

        protected string Do(params string[] commands)
        {
            foreach (var command in commands)
                Assert.Null(Phone.Run(command));
            return Phone.Screen();
        }

        protected string SignIn(string password = "gate1234")
        {
            return Do("type userName installer", "type password " + password, "tap signIn");
        }

        // Types into the shown dialog's text field (the app's entry dialogs give it no id or hint) and taps OK.
        protected string Enter(string text)
        {
            return Do("type * " + text, "tap OK");
        }
    }
}
