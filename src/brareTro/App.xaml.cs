/*
 * Holds the process-wide poll rate and starts the app. The constructor resets the rate to
 * DefaultWait and initializes the bootstrapper, and startup shows the Main presenter.
 */
using brareTro.Infrastructure;

namespace brareTro
{
    public partial class App
    {
        public const int DefaultWait = 10;

        public static int GlobalPollRate;

        public App()
        {
            // The rate is reset before BootStrapper.Initialize, so it already equals DefaultWait
            // while initialization runs.
            SetDefaultWaitTime();
            BootStrapper.Initialize();
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            Presenters.Show("Main");
        }

        public static void SetDefaultWaitTime()
        {
            if (GlobalPollRate != DefaultWait)
            {
                // Interlocked.Exchange makes the write atomic for other threads; the equality
                // check skips the write when the value would not change.
                System.Threading.Interlocked.Exchange(ref GlobalPollRate, DefaultWait);
            }
        }

        public static void SetWaitTime(int wait)
        {
            if (GlobalPollRate != wait)
            {
                System.Threading.Interlocked.Exchange(ref GlobalPollRate, wait);
            }
        }
    }
}
