using System;
using System.Diagnostics;
using System.Threading;
using MerchServerConnector.Properties;


namespace MerchServerConnector.Logic
{
    /// <summary>
    /// Class provides a possibility to restart the Receiver
    /// </summary>
    public class ReceiverRestarter
    {

        #region Constants
        /// <summary>
        /// the names of shared mutexes to detect whether the Receiver's updater is running and restart it
        /// </summary>
        private const string APPR_RUNNING_MUT = @"Local\AppRRunning";
        private const string APPR_STOP_EV     = @"Global\AppRStop";
        #endregion
        
        #region members

        /// <summary>
        /// Helps to achieve a low coupley between the service and GUI
        ///  
        /// When we want to display errors the constructor assigns the addres of the error handling procedure
        /// </summary>
        private Action<string, string> _errorHandler;

        #endregion

        #region public interface

        public ReceiverRestarter(Action<string, string> errorHandler)
        {
            _errorHandler = errorHandler;
        }

        /// <summary>
        /// true if Receivers updater is running
        /// </summary>
        public bool IsReceiverRunning()
        {
            bool isRunning = false;
            try
            {
                bool isFirst;
                // Taking the named mutex probes whether the updater holds it: when this process
                // creates it first, the updater is not running.
                using (Mutex m = new Mutex(true, APPR_RUNNING_MUT, out isFirst))
                {
                    if (isFirst)
                    {
                        //The Receiver's updater is absent. NO REASON TO PROCEED WITH LONGER INITIALIZATION.
                        m.ReleaseMutex();
                    }
                    else
                    {
                        isRunning = true;
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                _errorHandler(Resources.message_FailedToEstablishConnReceiver, e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                _errorHandler(Resources.message_FailedToEstablishConnReceiver, e.Message);
            }

            return isRunning;
        }

        /// <summary>
        /// Launches a specified executable file
        /// </summary>
        public void LaunchRestart()
        {
            // The restart runs on a separate thread because waiting for the updater to exit can
            // block for 5 seconds plus 200 ms.
            Thread thread = new Thread(new ThreadStart(() =>
                   {
                       RunRestart();
                   }));
            thread.Start();
        }

        #endregion

        #region private methods
        
        /// <summary>
        /// restarts the Receiver unconditionally,i.e. does not check if it's running.
        /// Checks itself.
        /// </summary>
        private void RunRestart()
        {
            if (!IsReceiverRunning())
            {
                return;
            }

            try
            {
                // Start the updater again only if the stop signal was set and it then released its
                // mutex.
                if (RaiseEventToStop() && WaitForReceiverToExit())
                {
                    StartRApp();

                }
                else
                {
                    _errorHandler(Resources.message_ReceiverConnection, Resources.desc_FailedToStopReceiver);
                }
            }
            catch (System.IO.IOException e)
            {
                _errorHandler(Resources.message_FailedToEstablishConnReceiver, e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                _errorHandler(Resources.message_FailedToEstablishConnReceiver, e.Message);
            }
        }

        private bool RaiseEventToStop()
        {
            bool fSuccess;

            // Opens or creates the named event; an auto-reset event wakes a single waiter.
            using (EventWaitHandle e = new EventWaitHandle(false, EventResetMode.AutoReset, APPR_STOP_EV))
            {
                fSuccess = e.Set();
            }

            return fSuccess;
        }

        /// <summary>
        /// if we supply the private path to receiver, there mutex will not be seen and we will think that it's removed
        /// therefore check for AbandonedMutexException
        /// </summary>
        /// <returns></returns>
        private bool WaitForReceiverToExit()
        {
            bool isAbandonedOrOk = false;

            using (Mutex m = new Mutex(true, APPR_RUNNING_MUT))
            {

                try
                {
                    // Waits at most 5 seconds for the updater to release its mutex.
                    if (m.WaitOne(5000, false))
                    {
                        isAbandonedOrOk = true;
                        m.ReleaseMutex();
                    }
                }
                catch (AbandonedMutexException e)
                {
                    // An updater that exits without releasing its mutex still counts as stopped.
                    isAbandonedOrOk = true;
                    if (e.Mutex != null)
                    {
                         m.ReleaseMutex();
                    }
                }
            }

            Thread.Sleep(200); //Wait to free memory mapped file AppRRunning. AbandonedMutexException is thrown before actual release of the file

            return isAbandonedOrOk;
        }

        private void StartRApp()
        {
            ProcessStartInfo receiver = null;

            try
            {
                // LnkPath is the start line read from the registry, so a shortcut path is started
                // through the shell.
                receiver = new ProcessStartInfo(ReceiverConfigFactory.LnkPath);

                if (receiver != null)
                {
                    System.Diagnostics.Process.Start(receiver);
                }
            }
            catch (Exception e)
            {
                _errorHandler(Resources.message_ReceiverRestart, Resources.desc_IncorrectArguments);
                Trace.WriteLine(@"ReceiverRestarter: Failed to restart Receiver");
                Trace.WriteLine(e.Message);
            }

        }
        #endregion
    }
}
