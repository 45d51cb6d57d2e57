/*
 * Hosts a WPF application on its own STA thread so the plugin can show WPF windows. The static
 * constructor starts that thread once, before first use, and DispatcherCallback runs work on it
 * synchronously.
 */
using System;
using System.Threading;
using System.Windows;

namespace LormeDor.Back.Tips.WPFs
{
    public class UiDispatcher
    {
        static UiDispatcher()
        {
            Initialize();
        }

        public static void DispatcherCallback(Action Callback)
        {
            // Without a running application the callback is skipped silently; the generic overload
            // returns default instead.
            if (Application.Current?.Dispatcher == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(Callback);
        }

        public static T DispatcherCallback<T>(Func<T> Callback)
        {
            if (Application.Current?.Dispatcher == null)
            {
                return default;
            }

            return Application.Current.Dispatcher.Invoke(Callback);
        }

        private static void Initialize()
        {
            // The event makes the first caller wait until Startup fires, so Application.Current
            // exists before any DispatcherCallback reads it.
            using (var uiThreadStartedSignal = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    // Explicit shutdown keeps the application, and so the dispatcher, running
                    // after every window is closed.
                    var app = new Application {ShutdownMode = ShutdownMode.OnExplicitShutdown};

                    StartupEventHandler startupHandler = null;
                    startupHandler = (s, e) =>
                    {
                        uiThreadStartedSignal.Set();
                        app.Startup -= startupHandler;
                    };
                    app.Startup += startupHandler;

                    app.Run();
                });
                // A background thread, so the running application doesn't keep the host's process
                // alive once the host exits.
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

                uiThreadStartedSignal.WaitOne();
            }
        }
    }
}
