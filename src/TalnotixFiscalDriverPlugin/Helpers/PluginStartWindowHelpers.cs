/*
 * Shows the transport and driver window modally on its own STA thread, as WPF windows require, and
 * blocks the caller until it closes. The two static properties carry the window's selection to the
 * invoice printing hook.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Resto.Front.Api.CarsInfoPlugin;
using Resto.Front.Api.CarsInfoPlugin.DataStorage;
using Resto.Front.Api.CarsInfoPlugin.UI;

namespace Resto.Front.Api.TalnotixFiscalDriverPlugin.Helpers
{
    internal static class PluginStartWindowHelpers
    {
        private static Thread _thread;
        private static CancellationTokenSource _cancellationTokenSource;

        public static TransportEntity SelectedTransport { get; set; }
        public static DriverEntity SelectedDriver { get; set; }

        public static void StartWindow()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _thread = new Thread(() =>
            {
                var itemsList = new ItemsList { ShowActivated = true };
                itemsList.Closed += delegate { _cancellationTokenSource.Cancel(); };

                // Invoked on the thread's own dispatcher, so it runs at once, before the dialog
                // opens.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() => { PutWindowForeground(itemsList); }));
                itemsList.ShowDialog();

                // Shuts down the dispatcher this thread created, once the dialog has returned.
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            });

            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            // Join makes StartWindow return only after the window thread has ended.
            _thread.Join();
        }


        private static void PutWindowForeground(Window window)
        {
            // Any exception from bringing the window forward is ignored, so the dialog still
            // opens.
            try
            {
                window.Activate();
                window.Topmost = true;
                window.Focus();
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
