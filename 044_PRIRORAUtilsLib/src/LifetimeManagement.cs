/*
 * Process-wide lifecycle state held in static flags and events: init begins and ends, shutdown is
 * announced as beginning once, and then as happening once. Listeners can react through the events,
 * the wait handle or the shared ProgressCombiner.
 */
namespace PRIRORA.UtilsLib
{
    using System;
    using System.Threading;

    public static class LifetimeManagement
    {
        /// <summary>
        /// Carries the shutdown source; the events are plain EventHandler, so handlers cast their
        /// EventArgs to this type to read it.
        /// </summary>
        public class InformShuttingDownEventArgs : EventArgs
        {
            public InformShuttingDownEventArgs(ShutdownSource shutDownSource)
            {
                this.ShutDownSource = shutDownSource;
            }

            public ShutdownSource ShutDownSource { get; }
        }

        public static event EventHandler OnEndInit;


        public static event EventHandler OnAboutToBeginShuttingDown;

        public static event EventHandler OnBeginShutDown;

        public static event EventHandler OnShutDown;

        static LifetimeManagement()
        {
            // Created before the ProgressCombiner, so a failure in that constructor is only logged
            // and leaves the wait handle usable, while the combiner property stays null.
            ApplicationHasBegunShuttingDownEvent = new ManualResetEvent(false);
            try
            {
                OnBeginShutDownProgressCombiner = new ProgressCombiner();
            }
            catch (Exception e)
            {
                Console.WriteLine($@"{nameof(LifetimeManagement)}: Got exception {e}");
            }
        }

        public static ProgressCombiner OnBeginShutDownProgressCombiner { get; }

        public static bool ApplicationIsInitialising { get; private set; }

        public static void InformBeginInit()
        {
            ApplicationIsInitialising = true;
        }

        public static void InformEndInit()
        {
            ApplicationIsInitialising = false;
            OnEndInit?.Invoke(null, EventArgs.Empty);
        }

        public static void InformBeginShuttingDown(ShutdownSource shutdownSource)
        {
            // Order matters: OnAboutToBeginShuttingDown handlers still see
            // ApplicationHasBegunShuttingDown as false, waiters wake only after the flag is set,
            // and OnBeginShutDown handlers see it true.
            if (!ApplicationHasBegunShuttingDown)
            {
                OnAboutToBeginShuttingDown?.Invoke(null, new InformShuttingDownEventArgs(shutdownSource));
                ApplicationHasBegunShuttingDown = true;
                ApplicationHasBegunShuttingDownEvent.Set();
                OnBeginShutDown?.Invoke(null, new InformShuttingDownEventArgs(shutdownSource));
                OnBeginShutDownProgressCombiner.UpdateProgress();
            }
        }

        public static bool ApplicationHasBegunShuttingDown { get; private set; }

        public static ManualResetEvent ApplicationHasBegunShuttingDownEvent { get; }

        public static bool ApplicationIsShuttingDown { get; private set; }

        public static void InformShuttingDown(ShutdownSource shutdownSource)
        {
            // The guard raises OnShutDown only once, and it does not require
            // InformBeginShuttingDown to have run first.
            if (!ApplicationIsShuttingDown)
            {
                ApplicationIsShuttingDown = true;
                OnShutDown?.Invoke(null, new InformShuttingDownEventArgs(shutdownSource));
            }
        }
    }
}
