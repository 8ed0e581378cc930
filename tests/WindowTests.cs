/*
 * Starts the program without -console so its main window opens, drives it with xdotool through
 * EnterAddress and AnswerYes, and checks the store and the address history the program leaves in
 * the registry file. After a change the program must end by itself; WaitForExit with a timeout
 * catches one that stays open. The last test runs Main twice in this process to check that a
 * second start returns without a window of its own.
 */
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace MerchServerConnector.Tests
{
    public class WindowTests
    {
        [Fact]
        public void Window_ChangesTheStoredAddress_RecordsIt_AndEnds()
        {
            using (var c = new Connector())
            {
                c.StoredAddress = "https://old.example/Citrix/Store/";
                // With no history given, the history list starts empty, so afterward it holds only
                // the new entry.
                c.SetReceiverKey("");
                var program = c.Start(new string[0]);

                // The default path in other case and without its trailing slash counts as the default.
                Connector.EnterAddress("https://localhost/citrix/STORE");
                Connector.AnswerYes(); // nothing answers there: apply anyway

                Assert.True(program.WaitForExit(20000), "the program did not end");
                Assert.Equal("https://localhost/citrix/STORE", c.StoredAddress);
                // The history records the address exactly as typed, in its original case.
                Assert.Equal(new[] { "https://localhost/citrix/STORE" }, c.History);
            }
        }

        [Fact]
        public void Window_ReplacesAnotherPathWithTheDefault_AndKeepsTheFiveNewestAddresses()
        {
            using (var c = new Connector())
            {
                // Five entries already, so the new address pushes one out.
                c.SetReceiverKey("", "https://h1/", "https://h2/", "https://h3/", "https://h4/", "https://h5/");
                var program = c.Start(new string[0]);

                Connector.EnterAddress("https://localhost/other");
                Connector.AnswerYes(); // server does not answer: apply anyway
                Connector.AnswerYes(); // replace the path with the default

                Assert.True(program.WaitForExit(20000), "the program did not end");
                Assert.Equal("https://localhost/Citrix/Store/", c.StoredAddress);
                // The new address goes first and h5, the oldest, drops off, leaving five.
                Assert.Equal(new[] { "https://localhost/Citrix/Store/", "https://h1/", "https://h2/", "https://h3/", "https://h4/" }, c.History);
            }
        }

        [Fact]
        public void Window_StartedWithAnAddress_OpensOnThatAddress()
        {
            using (var c = new Connector())
            {
                c.StoredAddress = "https://old.example/Citrix/Store/";
                c.SetReceiverKey("");
                // The address comes as the argument after the "MerchServerAddr:" word, and the box
                // opens on it instead of the stored one.
                var program = c.Start(new[] { "MerchServerAddr:", "https://localhost/Citrix/Store/" });

                Connector.EnterAddress(null); // Change, with the box as it opened
                Connector.AnswerYes();

                Assert.True(program.WaitForExit(20000), "the program did not end");
                Assert.Equal("https://localhost/Citrix/Store/", c.StoredAddress);
            }
        }

        [Fact]
        public void SecondStart_LeavesTheFirstWindowAlone_AndCloseEndsTheFirst()
        {
            using (var c = new Connector())
            {
                c.SetReceiverKey("");
                c.UseInThisProcess();
                // ExecuteInProcess blocks until Main returns, so it runs on a task, and both runs
                // share this process's named mutexes and events.
                var first = Task.Run(() => Connector.ExecuteInProcess());
                Assert.True(Connector.Xdotool("search --sync --name \"^" + Connector.AppTitle + "$\""), "the window did not open");

                var second = Task.Run(() => Connector.ExecuteInProcess());
                // The second run must end within 20 seconds while the first is still open.
                Assert.True(second.Wait(20000), "the second start opened a window of its own");
                Assert.False(first.IsCompleted);

                // Escape in the focused window closes it, which must end the first run.
                Connector.Xdotool("search --name \"^" + Connector.AppTitle + "$\" windowfocus --sync key Escape");
                Assert.True(first.Wait(20000), "Close did not end the program");
            }
        }
    }
}
