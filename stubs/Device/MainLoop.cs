// Stand-in for the phone: its main (UI) thread. Work posted by the app runs here one piece at a
// time; when the app has settled (nothing to run for a moment, no HTTP request or job under way) the
// screen is shown and the next command is read.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Host;

namespace Evbelio.Phone
{
    class MainLoop
    {
        const int SettleMilliseconds = 300;

        readonly Screen Screen;
        readonly SemaphoreSlim ReadyForCommand = new SemaphoreSlim(0);
        DateTime LastWork = DateTime.UtcNow;
        bool CommandRunning = true;

        public MainLoop(Screen screen) => Screen = screen;

        public void Run(Action start)
        {
            Android.Host.Phone.MainThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            Android.Host.Phone.Show = Screen.AddEvent;

            Android.Host.Phone.Post(start);
            new Thread(ReadCommands) { IsBackground = true }.Start();

            while (true)
            {
                if (Android.Host.Phone.MainLoop.TryTake(out Action work, 50))
                {
                    RunSafely(work);
                    Screen.Update();
                    LastWork = DateTime.UtcNow;
                }
                else if (CommandRunning && HttpWatch.InFlight == 0 && !Screen.IsJobRunning && DateTime.UtcNow >= Screen.WaitUntil
                    && (DateTime.UtcNow - LastWork).TotalMilliseconds >= SettleMilliseconds)
                {
                    if (Screen.Quitting)
                        return;
                    CommandRunning = false;
                    Screen.Print();
                    ReadyForCommand.Release();
                }
            }
        }

        static void RunSafely(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Android.Host.Phone.Show($"[error] {e.GetType().Name}: {e.Message}");
            }
        }

        void ReadCommands()
        {
            while (true)
            {
                ReadyForCommand.Wait();
                string line = Console.ReadLine() ?? "quit";
                Android.Host.Phone.Post(() =>
                {
                    CommandRunning = true;
                    Screen.Execute(line.Trim());
                });
            }
        }

        /// <summary>Continuations of the app's awaits come back to the main thread, as on Android.</summary>
        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Android.Host.Phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Environment.CurrentManagedThreadId == Android.Host.Phone.MainThreadId)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Android.Host.Phone.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Counts the app's HTTP requests under way.</summary>
        class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public static int InFlight;

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref InFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref InFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
