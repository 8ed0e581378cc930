/*
 * Plays the running Receiver on a thread of the test process, holding a named mutex and waiting on
 * a named event, then runs the program's Main in its own AppDomain in the same process so those
 * names are shared. The test expects /write/restart to set the stop event, run the StartLine from
 * the registry (a script that creates a mark file), and store the new address.
 */
using System.IO;
using System.Threading;
using Xunit;

namespace MerchServerConnector.Tests
{
    public class RestartTests
    {
        [Fact]
        public void WriteWithRestart_StopsTheRunningReceiver_AndStartsItAgain()
        {
            using (var c = new Connector())
            {
                string mark = Path.Combine(c.Dir, "started");
                string receiver = Path.Combine(c.Dir, "receiver.sh");
                File.WriteAllText(receiver, "#!/bin/sh\ntouch '" + mark + "'\n");
                // The script has to be executable, or starting it again would fail and the mark
                // would never appear.
                System.Diagnostics.Process.Start("chmod", "+x " + receiver).WaitForExit();
                c.SetReceiverKey(receiver);
                c.UseInThisProcess();

                // The running Receiver: it holds its mutex until its stop event is set.
                bool stopped = false;
                var holding = new ManualResetEvent(false);
                var running = new Thread(() =>
                {
                    using (var mutex = new Mutex(true, @"Local\AppRRunning"))
                    using (var stop = new EventWaitHandle(false, EventResetMode.AutoReset, @"Global\AppRStop"))
                    {
                        holding.Set();
                        stopped = stop.WaitOne(20000);
                        mutex.ReleaseMutex();
                    }
                });
                running.Start();
                // Waiting here makes sure the mutex is owned before the program looks for a
                // running Receiver.
                holding.WaitOne();

                Connector.ExecuteInProcess("-console", "/write/restart", "https://new.example/Citrix/Store/");

                // Join alone only shows the thread ended; stopped is true only when the event was
                // set before its 20-second wait ran out.
                Assert.True(running.Join(20000) && stopped, "the Receiver was not told to stop");
                for (int i = 0; i < 100 && !File.Exists(mark); i++) Thread.Sleep(100);
                Assert.True(File.Exists(mark), "the Receiver was not started again");
                Assert.Equal("https://new.example/Citrix/Store/", c.StoredAddress);
            }
        }
    }
}
