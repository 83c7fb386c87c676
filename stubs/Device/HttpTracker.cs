// The phone's view of its network: how many HTTP requests of the app are under way, from the
// events that HttpClient reports.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Device
{
    public static class HttpTracker
    {
        private static int inFlight;
        private static int started;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 1)
                return;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnEvent), name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }));
        }

        private static void OnEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request")
                Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.Response")
                Interlocked.Decrement(ref inFlight);
        }

        private class Observer<T> : IObserver<T>
        {
            private readonly Action<T> onNext;

            public Observer(Action<T> onNext) => this.onNext = onNext;

            public void OnNext(T value) => onNext(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
