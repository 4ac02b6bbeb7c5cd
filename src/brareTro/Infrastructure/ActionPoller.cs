using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using brareTro.Model;

namespace brareTro.Infrastructure
{
    /// <summary>
    /// Class <c>ActionPoller</c> polls on a background thread and invokes an action on the dispatcher.
    /// </summary>
    public class ActionPoller
    {
        /// <summary>
        /// the command to perform
        /// </summary>
        private readonly Action mCommandToPerform;

        /// <summary>
        /// Read time in ms
        /// </summary>
        private readonly int mPollReadTime = 1000;

        /// <summary>
        /// Dispatcher
        /// </summary>
        private readonly Dispatcher mDispatcher;

        /// <summary>
        /// Initial Wait in MS
        /// </summary>
        private readonly int mInitialWaitInMs;

        /// <summary>
        /// WaitEventHandle
        /// </summary>
        private readonly AutoResetEvent mPollWait = new AutoResetEvent(false);

        /// <summary>
        /// PollValue
        /// </summary>
        private int mPollValue = 0;

        #region Constructor Stuff

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionPoller"/> class.
        /// </summary>
        /// <param name="commandToPerform">The command to perform.</param>
        public ActionPoller(Action commandToPerform)
            : this(commandToPerform, 250, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionPoller"/> class.
        /// </summary>
        /// <param name="commandToPerform">The command to perform.</param>
        /// <param name="pollTimeInMs">The poll time in ms.</param>
        public ActionPoller(Action commandToPerform, int pollTimeInMs)
            : this(commandToPerform, pollTimeInMs, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionPoller"/> class.
        /// </summary>
        /// <param name="commandToPerform">The command to perform.</param>
        /// <param name="pollTimeInMs">The poll time in ms.</param>
        /// <param name="initialWaitInMs">The initial wait in ms.</param>
        public ActionPoller(Action commandToPerform, int pollTimeInMs, int initialWaitInMs)
        {
            // The action is later queued on this dispatcher, so the poller must be built on the
            // thread whose dispatcher should run it, normally the UI thread.
            mCommandToPerform = commandToPerform;
            mPollReadTime = pollTimeInMs;
            mInitialWaitInMs = initialWaitInMs;
            mDispatcher = Dispatcher.CurrentDispatcher;
            // The loop starts at once but only invokes the action after SetStateToExecute, because
            // the poll value begins at 0 (skip).
            new Task(GetUpdatedValues, TaskCreationOptions.PreferFairness).Start();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the updated values.
        /// </summary>
        private void GetUpdatedValues()
        {
            // Initial waits under 500 ms are ignored, so the first poll comes straight away; 500
            // or more delays the first check by that many milliseconds.
            if (mInitialWaitInMs >= 500)
            {
                mPollWait.WaitOne(mInitialWaitInMs);
            }

            // 2 is the close state; once it is set the loop ends after its current wait and the
            // task finishes. Nothing restarts it.
            while (mPollValue != 2)
            {
                try
                {
                    if (mPollValue == 1)
                    {
                        // BeginInvoke only queues the action at Background priority, so a slow
                        // action never blocks this loop, but calls can pile up if the action runs
                        // longer than the poll period.
                        mDispatcher.BeginInvoke(DispatcherPriority.Background, mCommandToPerform);
                    }
                }
                catch (Exception)
                {
                }

                // Nothing signals the event, so this wait acts as a plain sleep
                // of the poll time, e.g. 250 ms by default.
                mPollWait.WaitOne(mPollReadTime);
            }
        }

        /// <summary>
        /// Sets the state.
        /// </summary>
        /// <param name="pollState">State of the poll.</param>
        public void SetState(PollEnum pollState)
        {
            // Values outside the three enum members leave the state unchanged.
            switch (pollState)
            {
                case PollEnum.Skip:
                    Interlocked.Exchange(ref mPollValue, 0);
                    break;
                case PollEnum.Execute:
                    Interlocked.Exchange(ref mPollValue, 1);
                    break;
                case PollEnum.Close:
                    Interlocked.Exchange(ref mPollValue, 2);
                    break;
            }
        }

        /// <summary>
        /// Sets the state to skip.
        /// </summary>
        public void SetStateToSkip()
        {
            SetState(PollEnum.Skip);
        }

        /// <summary>
        /// Sets the state to execute.
        /// </summary>
        public void SetStateToExecute()
        {
            SetState(PollEnum.Execute);
        }

        /// <summary>
        /// Sets the state to close.
        /// </summary>
        public void SetStateToClose()
        {
            SetState(PollEnum.Close);
        }

        #endregion
    }
}
