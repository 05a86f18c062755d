using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Welridor;
using Welridor.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welridor.Tests
{
    /// <summary>
    /// One stand-in server for the whole run, hosted in this process on a free loopback port.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly string Url;
        readonly WebApplication app;
        readonly string data = Path.Combine(Path.GetTempPath(), "welridor-server-" + Guid.NewGuid().ToString("N"));

        public ServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            app = StandInServer.Program.Start(Url, data);
            Config.isLocal = true;
            Config.LocalServer = Url;
            Scenes.Register();
        }

        public void Dispose()
        {
            app.StopAsync().Wait();
            Directory.Delete(data, true);
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// Each test starts from a fresh engine, a fresh data folder and a new user, then drives the
    /// app through the start's scenes and commands, as a person would.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest
    {
        protected readonly ServerFixture Server;
        protected readonly string Email = "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.example";
        protected const string Password = "Secret-123";

        protected AppTest(ServerFixture server)
        {
            Server = server;
            Host.Reset();
            FreshStatics();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "welridor-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Application.persistentDataPath);
            User.Current = new User();
            Config.Token = string.Empty;
        }

        /// <summary>
        /// The app's statics as a new process has them: no event handlers left by an earlier run,
        /// and the closet fetches its lists again.
        /// </summary>
        protected static void FreshStatics()
        {
            const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var t in typeof(AppManager).Assembly.GetTypes())
                foreach (var e in t.GetEvents(Static))
                    t.GetField(e.Name, Static)?.SetValue(null, null);
            foreach (var flag in new[] { "isInitedHair", "isInitedWB" })
                typeof(Closet).GetField(flag, Static).SetValue(null, false);
        }

        protected static string Run(string line)
        {
            return Commands.Run(line);
        }

        /// <summary>
        /// Signs up and signs in through the Account screen, which loads MainScene. A returning
        /// user has had gender, name and height set on the server first, as onboarding does.
        /// </summary>
        protected void SignIn(bool returning = true, bool female = true)
        {
            Open("Account");
            Run("type SignupEmail " + Email);
            Run("type SignupPassword " + Password);
            Run("call AccountScreen.SignUp");
            if (returning)
            {
                lock (ServerState.Current)
                {
                    var user = ServerState.Current.users[Email];
                    user.gender = female ? "female" : "male";
                    user.avatarName = "Ann";
                    user.height = 170;
                }
            }
            LogIn();
        }

        /// <summary>Quits, starts the app again on this device and signs in.</summary>
        protected void Relaunch()
        {
            Host.Reset();
            FreshStatics();
            User.Current = new User();
            Open("Account");
            LogIn();
        }

        void LogIn()
        {
            Run("type LoginEmail " + Email);
            Run("type LoginPassword " + Password);
            Run("call AccountScreen.SignIn");
        }

        protected static GameObject Find(string name)
        {
            return Commands.Find(name, true);
        }

        protected static T Live<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static void Open(string scene)
        {
            SceneManager.LoadScene(scene);
            Host.RunUntilIdle();
        }
    }
}
