// Stand-in for the phone's main (UI) thread: one loop that runs, in order, all work posted to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SollaRia.Host
{
    sealed class UiLoop : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int running;       // work items being run now
        int operations;    // async void methods not finished yet
        int requests;      // HTTP requests on the wire
        long lastBusy = Stopwatch.GetTimestamp();

        public UiLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
            HttpWatch.Changed += delta => { Interlocked.Add(ref requests, delta); Touch(); };
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Touch();
            // Work posted after the phone is switched off is dropped, as the process would be gone.
            if (!queue.IsAddingCompleted) try { queue.Add((d, state)); } catch (InvalidOperationException) { }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() { Interlocked.Increment(ref operations); Touch(); }

        public override void OperationCompleted() { Interlocked.Decrement(ref operations); Touch(); }

        /// <summary>Runs the action on the UI thread and waits for it (not for the work it starts).</summary>
        public void Invoke(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) throw new InvalidOperationException(error.Message, error);
        }

        /// <summary>
        /// Waits until the app has nothing left to do: no queued work, no request on the wire, and no async handler still
        /// running unless it waits for the user (a dialog is open). Gives up after the timeout.
        /// </summary>
        public bool WaitIdle(Func<bool> waitsForUser, int timeoutMs = 15000)
        {
            var quiet = Stopwatch.Frequency / 8; // 125 ms without any activity
            var end = Stopwatch.GetTimestamp() + Stopwatch.Frequency * timeoutMs / 1000;
            while (Stopwatch.GetTimestamp() < end)
            {
                Thread.Sleep(10);
                if (queue.Count > 0 || running > 0 || requests > 0) continue;
                if (operations > 0 && !waitsForUser()) continue;
                if (Stopwatch.GetTimestamp() - Interlocked.Read(ref lastBusy) >= quiet) return true;
            }
            return false;
        }

        void Touch() => Interlocked.Exchange(ref lastBusy, Stopwatch.GetTimestamp());

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (d, state) in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref running);
                try { d(state); }
                catch (Exception e) { Console.Error.WriteLine("error: " + e); }
                finally { Interlocked.Decrement(ref running); Touch(); }
            }
        }

        public void Dispose() => queue.CompleteAdding();
    }

    /// <summary>Counts the HTTP requests on the wire, from the runtime's own diagnostic events.</summary>
    static class HttpWatch
    {
        public static event Action<int> Changed;
        static int started;

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 1) return;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name != "HttpHandlerDiagnosticListener") return;
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    {
                        // Airplane mode: no request leaves the phone, it fails as an unreachable network does.
                        if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                            throw new System.Net.Http.HttpRequestException("Network is unreachable");
                        Changed?.Invoke(1);
                    }
                    else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Changed?.Invoke(-1);
                }), (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }));
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) => this.next = next;
            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void OnNext(T value) => next(value);
        }
    }
}
