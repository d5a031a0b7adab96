/*
 * Runs the device build of the app as a child dotnet process and talks to it over its standard
 * streams: each command is one input line, and everything printed up to the next prompt line is
 * taken as the screen. AppFixture owns one server per test class, hands out unique phone numbers
 * and scripts sign-up and sending through those commands. Proxy relays one HTTP request per
 * connection between a phone and the server and can answer chosen request paths with 503 instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Evbelio.App.Tests
{
    /// <summary>The app on a phone (stubs/Device), driven by a user's commands; Screen is what it shows.</summary>
    public sealed class PhoneProcess : IDisposable
    {
        public string DataFolder { get; }
        public string Screen { get; private set; }
        readonly Process Phone;

        public PhoneProcess(string serverUrl, string dataFolder = null)
        {
            // Restart passes the old folder so the app finds its saved data; otherwise a fresh
            // temporary folder starts the app as a new install.
            DataFolder = dataFolder ?? Directory.CreateTempSubdirectory("evbelio-phone").FullName;
            var dll = Path.Combine(Evbelio.Tests.ServerProcess.RepoRoot, "stubs", "Device", "bin", Evbelio.Tests.ServerProcess.Configuration, "net10.0", "EvbelioPhone.dll");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            // ArgumentList passes each value as a separate argument, so paths with spaces arrive
            // intact.
            foreach (var arg in new[] { dll, "--server", serverUrl, "--data", DataFolder }) start.ArgumentList.Add(arg);
            Phone = Process.Start(start);
            // The start-up screen is read before any command, which keeps every later read paired
            // with exactly one command's output.
            Screen = ReadScreen();
        }

        public string Do(string command)
        {
            Phone.StandardInput.WriteLine(command);
            return Screen = ReadScreen();
        }

        /// <summary>Lets time pass until the screen shows text.</summary>
        public string Until(string text, int seconds = 20)
        {
            // The text is checked before each wait, so nothing is sent if it already shows; with
            // the default 20 seconds this makes at most 40 half-second waits before the assert
            // fails.
            for (int i = 0; i < seconds * 2 && !Screen.Contains(text); i++)
                Do("wait 0.5");
            Assert.Contains(text, Screen);
            return Screen;
        }

        string ReadScreen()
        {
            // ReadLine blocks, so reading runs on a task that the timeout below can give up on;
            // such a task stays blocked on the stream.
            var read = Task.Run(() =>
            {
                var text = new StringBuilder();
                string line;
                // The prompt line ends a screen and is left out of it; a null line means standard
                // output closed, so the process has exited and the text read so far goes into the
                // exception.
                while ((line = Phone.StandardOutput.ReadLine()) != null && line != "> ")
                    text.AppendLine(line);
                return line == null ? throw new InvalidOperationException("The phone stopped: " + text) : text.ToString();
            });
            if (!read.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The phone shows nothing");
            return read.Result;
        }

        /// <summary>The app closed and started again on the same phone.</summary>
        public PhoneProcess Restart(string serverUrl)
        {
            // The old process is killed before the new one opens the same folder. The old instance
            // must not be disposed afterwards, because its Dispose would delete that shared
            // folder.
            Stop();
            return new PhoneProcess(serverUrl, DataFolder);
        }

        void Stop()
        {
            // Kill(true) also ends child processes; errors, such as the process having already
            // exited, are ignored.
            try { Phone.Kill(true); Phone.WaitForExit(); } catch { }
            Phone.Dispose();
        }

        public void Dispose()
        {
            Stop();
            // Deletes the data folder, including one inherited through Restart; a failed delete is
            // ignored.
            try { Directory.Delete(DataFolder, true); } catch { }
        }
    }

    /// <summary>A server stand-in per test class, and the app's sign-up as a user does it.</summary>
    public class AppFixture : IDisposable
    {
        public Evbelio.Tests.ServerProcess Server { get; } = new Evbelio.Tests.ServerProcess();
        /// <summary>
        /// Static, so numbers stay unique across the fixture instances of all test classes;
        /// Interlocked keeps that true when classes run in parallel.
        /// </summary>
        static int NextPhone = 2000;

        /// <summary>
        /// The first call returns the fixed prefix followed by 2001, an eleven-digit number.
        /// </summary>
        public string NewNumber() => "1555100" + Interlocked.Increment(ref NextPhone);

        public PhoneProcess SignUp(string name, string number, string password = "Passw0rd!", string url = null)
        {
            var phone = new PhoneProcess(url ?? Server.Url);
            // A fresh data folder must open on the sign-up page.
            Assert.Contains("(BasicSignUpPage)", phone.Screen);
            phone.Do("type entryName " + name);
            phone.Do("type entryPhone " + number);
            phone.Do("type entryPassword " + password);
            phone.Do("tap Sign-up");
            // The code is the one the server sent to this number, read from the server rather than
            // from the phone.
            phone.Do("type VerifyCodeEntry " + Server.SmsCode(number));
            phone.Do("tap btnVerify");
            phone.Until("(MessagesPage)");
            return phone;
        }

        /// <summary>Sends from one phone to a number, as the user composes it.</summary>
        public static void Send(PhoneProcess phone, string number, string subject, string body)
        {
            phone.Do("tap New");
            phone.Do("type entryRecipients " + number);
            phone.Do("type entrySubject " + subject);
            phone.Do("type editorBody " + body);
            phone.Do("tap btnSend");
            phone.Until("(MessagesPage)");
        }

        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// The way from a phone to the server, which can fail: every request (the server down), or
    /// those to one method. One request a connection.
    /// </summary>
    public sealed class Proxy : IDisposable
    {
        public string Url => "http://127.0.0.1:" + Port;
        /// <summary>
        /// Receives the request target of each request and is read anew per request, so it can be
        /// changed while the proxy runs; by default nothing is refused.
        /// </summary>
        public Func<string, bool> Refuse { get; set; } = path => false;
        /// <summary>
        /// Field initializers run before the constructor body, so the port is chosen before the
        /// listener binds to it.
        /// </summary>
        readonly int Port = Evbelio.Tests.ServerProcess.FreePort();
        readonly TcpListener Listener;

        public Proxy(string serverUrl)
        {
            int target = new Uri(serverUrl).Port;
            Listener = new TcpListener(IPAddress.Loopback, Port);
            Listener.Start();
            // Accept loop: Listener.Stop in Dispose makes the pending accept throw, which ends it.
            // Each connection is forwarded on its own task.
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await Listener.AcceptTcpClientAsync(); } catch { return; }
                    _ = Task.Run(() => Forward(client, target));
                }
            });
        }

        async Task Forward(TcpClient client, int target)
        {
            using (client)
            {
                var stream = client.GetStream();
                var head = new StringBuilder();
                // Reads the header byte by byte up to the blank line; a client that closes before
                // that is simply dropped.
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0) return;
                    head.Append((char)b);
                }
                var length = System.Text.RegularExpressions.Regex.Match(head.ToString(), @"Content-Length: (\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Without a Content-Length header the body is taken as empty.
                var body = new byte[length.Success ? int.Parse(length.Groups[1].Value) : 0];
                await stream.ReadExactlyAsync(body);

                // The second word of the request line is the target; for "POST /x HTTP/1.1" it is
                // /x.
                if (Refuse(head.ToString().Split(' ')[1]))
                {
                    // The refusal is sent without contacting the server, and the using block then
                    // closes the connection.
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 503 Service Unavailable\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                    return;
                }
                using var server = new TcpClient();
                await server.ConnectAsync(IPAddress.Loopback, target);
                // Any Connection header is removed and Connection: close is added before the blank
                // line, so the server closes after one response and the copy below can end.
                var request = System.Text.RegularExpressions.Regex.Replace(head.ToString(), "\r\nConnection: [^\r]*", "").Replace("\r\n\r\n", "\r\nConnection: close\r\n\r\n");
                await server.GetStream().WriteAsync(Encoding.ASCII.GetBytes(request));
                await server.GetStream().WriteAsync(body);
                // Copies the server's response back until the server closes its side.
                await server.GetStream().CopyToAsync(stream);
            }
        }

        public void Dispose() => Listener.Stop();
    }
}
