using System;
using System.IO;
using System.Reflection;
using NUnit.Framework;
using StubServers;

namespace GalleDor.Tests
{
    /// <summary>
    /// Gives the test folder a storage card beside the stand-ins' input files,
    /// with the stand-in servers on the port that app.config's proxy names.
    /// </summary>
    [SetUpFixture]
    public class TestEnvironment
    {
        public static StubServer Server;

        [SetUp]
        public void Start()
        {
            Directory.CreateDirectory(Path.Combine("Storage Card", Path.Combine("Mellefen", "Trace")));
            StartServer();
        }

        [TearDown]
        public void Stop()
        {
            Server.Stop();
        }

        public static void StartServer()
        {
            Server = new StubServer();
            Server.Start(8642);
        }

        public static string AppDir
        {
            get { return Path.GetDirectoryName(typeof(HomeForm).Assembly.Location); }
        }
    }

    /// <summary>
    /// Reaches the private members that the forms' timers and buttons run through.
    /// </summary>
    public static class Private
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        public static object Get(object target, string name)
        {
            return target.GetType().GetField(name, All).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, All).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, All).Invoke(target, args);
        }

        public static void Click(object target, string name)
        {
            Call(target, name, null, EventArgs.Empty);
        }
    }
}
