/*
 * Shared helpers: App launches the activity in isolation and inspects printed output, and Loopback
 * serves a local HTTP endpoint for tests needing a reachable address. Tests run one at a time
 * because these helpers reset process-wide state such as HOME, the printed lines and the shown
 * dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxmeRen.Android.Tests
{
    // Launches the app as the stand-in host does, with HOME in a new temporary folder and the connection timer stopped.
    static class App
    {
        public static string QRCode => Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "QRCode.png");

        public static MainActivity Launch(Intent intent = null)
        {
            // Each launch gets its own home folder, so the QR file from one test never reaches
            // another.
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
            lock (Host.Lines) Host.Lines.Clear();
            AlertDialog.Shown = null;
            var activity = new MainActivity();
            activity.Launch(intent ?? new Intent(Intent.ActionMain));
            // The timer is disposed only after launch, so its first check may still be running.
            MainActivity._checkConnectionTimer.Dispose();
            return activity;
        }

        public static bool Printed(string start)
        {
            lock (Host.Lines) return Host.Lines.Any(l => l.StartsWith(start));
        }

        public static void Until(Func<bool> done)
        {
            // Polls every 20 ms and fails the test after 10 seconds.
            for (var watch = Stopwatch.StartNew(); !done(); Thread.Sleep(20))
                Assert.True(watch.Elapsed.TotalSeconds < 10, "timed out");
        }
    }

    // A web server on 127.0.0.1: 404 for /missing, else 200.
    sealed class Loopback : IDisposable
    {
        private readonly HttpListener listener = new();
        /// <summary>
        /// Port drawn from 20000 to 59999.
        /// </summary>
        public string Url { get; } = $"http://127.0.0.1:{Random.Shared.Next(20000, 60000)}/";

        public Loopback()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () =>
            {
                // Serves requests until Dispose closes the listener.
                while (await listener.GetContextAsync() is var context)
                {
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }
}
