/*
 * Runs the server as a dotnet child process on a free loopback port and keeps every line it writes
 * to standard output. The constructor returns only once an HTTP GET of the root succeeds, so tests
 * can call the server right away. WaitForLine and SmsCode search the kept lines, and they remember
 * per pattern how many matches they have already returned. Dispose ends the process tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace Evbelio.Tests
{
    /// <summary>The server stand-in, started on a free 127.0.0.1 port; its console lines are kept.</summary>
    public sealed class ServerProcess : IDisposable
    {
        public string Url { get; }
        readonly Process Server;
        readonly List<string> Lines = new List<string>();
        /// <summary>
        /// Number of matches already returned for each pattern. Guarded by the lock on Lines.
        /// </summary>
        readonly Dictionary<string, int> Seen = new Dictionary<string, int>();

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                // Walks up from the test output folder until it finds the folder that holds the
                // solution file.
                while (!File.Exists(Path.Combine(dir.FullName, "Evbelio.slnx")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>Bin/Debug or Bin/Release, as the tests were built.</summary>
        public static string Configuration => new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

        public static int FreePort()
        {
            // Port 0 makes the OS pick an unused port. Stopping the listener frees that port so
            // the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public ServerProcess()
        {
            Url = "http://127.0.0.1:" + FreePort();
            var dll = Path.Combine(RepoRoot, "stubs", "EvbelioServer", "bin", Configuration, "net10.0", "EvbelioServer.dll");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var arg in new[] { dll, "--urls", Url }) start.ArgumentList.Add(arg);
            Server = Process.Start(start);
            // Output events arrive on another thread, hence the lock. A null Data marks the end of
            // the stream.
            Server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
            Server.BeginOutputReadLine();

            using var http = new HttpClient();
            // Up to 300 tries 100 ms apart, about 30 seconds in all. Any exception counts as not
            // ready yet.
            for (int i = 0; i < 300; i++)
            {
                try { http.GetStringAsync(Url + "/").Wait(); return; }
                catch { Thread.Sleep(100); }
            }
            throw new TimeoutException("The server stand-in did not start");
        }

        /// <summary>The next line printed that matches pattern (each pattern has its own place), waiting for it a while.</summary>
        public Match WaitForLine(string pattern)
        {
            for (int i = 0; i < 300; i++)
            {
                lock (Lines)
                {
                    Seen.TryGetValue(pattern, out int seen);
                    // Rescans every line on each try. With two matching lines, a second call for
                    // the same pattern skips one and returns the second.
                    var match = Lines.Select(l => Regex.Match(l, pattern)).Where(m => m.Success).Skip(seen).FirstOrDefault();
                    if (match != null)
                    {
                        Seen[pattern] = seen + 1;
                        return match;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("No line like " + pattern);
        }

        /// <summary>
        /// The doubled braces give {8} in the regex. Group 1 is the eight-digit code.
        /// </summary>
        public string SmsCode(string phone) => WaitForLine($"SMS to {phone}: Evbelio code ([0-9]{{8}})").Groups[1].Value;

        public void Dispose()
        {
            // Kills the whole process tree. Errors, such as the process having already exited, are
            // ignored.
            try { Server.Kill(true); } catch { }
            Server.Dispose();
        }
    }
}
