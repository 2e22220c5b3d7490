/*
 * Runs ServiceStand.exe under mono as a local web service on a free loopback port for the length
 * of one test. Two static helpers cover work done elsewhere: RunWithin runs a job on a
 * time-limited STA thread, and WaitFor polls for a file that another process writes. The
 * constructor blocks until the process prints its listening line, so Url can be used as soon as
 * construction returns. Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Suite.Tests
{
    /// <summary>The web service stand-in (program/stubs/ServiceStand.exe) on a free port, for one test.</summary>
    sealed class ServiceStandIn : IDisposable
    {
        public readonly string Url;
        public readonly string Reports = ProgramFolder.TempDir();
        public static readonly string Served = ProgramFolder.Path + "stubs/NETUpdate.exe";
        readonly Process process;

        public ServiceStandIn(bool lzw = false)
        {
            // Binding port 0 lets the system pick a free port; the listener is stopped at once so
            // the child process can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/Service/Service.asmx";
            ProcessStartInfo start = new ProcessStartInfo("mono",
                "\"" + ProgramFolder.Path + "stubs/ServiceStand.exe\" --port " + port +
                " --gate SSL=SSL --package ULWindow --reports \"" + Reports + "\"" + (lzw ? " --lzw" : ""));
            start.UseShellExecute = false;
            // Setting a UTF-8 C locale and removing LC_ALL, which would override LANG, keeps the
            // child's text handling independent of the machine's locale.
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            start.EnvironmentVariables.Remove("LC_ALL");
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            Assert.StartsWith("ServiceStand listening", process.StandardOutput.ReadLine());
            // The rest of stdout is drained on a background thread so the child cannot block once
            // the redirected pipe fills.
            new Thread(() => process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            try { process.Kill(); } catch { }
        }

        /// <summary>Runs a UI job on its own STA thread; fails instead of hanging when a dialog stays open.</summary>
        public static void RunWithin(int seconds, Action job)
        {
            Exception error = null;
            Thread t = new Thread(() => { try { job(); } catch (Exception e) { error = e; } });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // A job that never returns fails the test once the time is up; because the thread is a
            // background thread, it cannot keep the test process alive.
            Assert.True(t.Join(seconds * 1000), "the job did not end (a dialog left open?)");
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>Waits for a file that another process writes.</summary>
        public static string WaitFor(string file)
        {
            // Polls every 100 ms for up to 300 tries, about 30 seconds. The further 300 ms pause
            // after the file appears gives the writer time to finish.
            for (int i = 0; i < 300 && !File.Exists(file); i++)
                Thread.Sleep(100);
            Thread.Sleep(300);
            Assert.True(File.Exists(file), file + " was not written");
            return file;
        }
    }
}
