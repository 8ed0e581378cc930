/*
 * Runs the built program with -console in a fresh Connector folder for each test and checks what
 * it prints and what address it leaves behind. Each test sets its starting state through
 * StoredAddress or SetReceiverKey before a run, because Connector points the program at that
 * folder's store file and registry folder through environment variables. Run reads all output and
 * waits for the process to end, so the store can be checked right after each call.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MerchServerConnector.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void Read_PrintsTheStoredAddress()
        {
            using (var c = new Connector())
            {
                // The setter writes a single "MerchServerAddress=" line, which is what /read is
                // expected to print back.
                c.StoredAddress = "https://stored.example/Citrix/Store/";

                Assert.Contains("Merch server address:   https://stored.example/Citrix/Store/", c.Run("-console", "/read"));

                // Without the setting that names the address value: the error is reported, and the program ends normally.
                c.UseCopyWithoutSetting("MerchServerRegKeyValue");
                // Start is used instead of Run so the exit code can be checked; the output is read
                // to its end before WaitForExit so a full output pipe cannot block the child.
                Process p = c.Start(new[] { "-console", "/read" });
                Assert.Contains("has no key MerchServerRegKeyValue", p.StandardOutput.ReadToEnd());
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                // The copy without the setting stays in use here, so /write fails the same way
                // instead of clearing the address.
                Assert.Contains("The server address was not changed.", c.Run("-console", "/write"));
            }
        }

        [Fact]
        public void Write_ValidatesAndStoresTheAddress()
        {
            using (var c = new Connector())
            {
                // A plain /write swaps whatever path was given for the default store path, so
                // "/other" becomes "/Citrix/Store/".
                Assert.Contains("The server address was changed.", c.Run("-console", "/write", "https://a.example/other"));
                Assert.Equal("https://a.example/Citrix/Store/", c.StoredAddress);

                // An IPv6 literal keeps its brackets and its port 8443; only the path is replaced.
                c.Run("-console", "/write", "https://[::1]:8443/other");
                Assert.Equal("https://[::1]:8443/Citrix/Store/", c.StoredAddress);

                // With /ignpath the given path is kept exactly, with no trailing slash added.
                c.Run("-console", "/write/ignpath", "https://b.example/own/path");
                Assert.Equal("https://b.example/own/path", c.StoredAddress);

                // Plain HTTP is refused and the store still holds the b.example address from the
                // previous step.
                string refused = c.Run("-console", "/write", "http://c.example/");
                Assert.Contains("The address does not use HTTPS", refused);
                Assert.Contains("The server address was not changed.", refused);
                Assert.Equal("https://b.example/own/path", c.StoredAddress);

                c.Run("-console", "/write/https", "http://c.example/x");
                Assert.Equal("https://c.example/Citrix/Store/", c.StoredAddress);

                // With no address, /write still reports a change and stores an empty value, so
                // StoredAddress reads "" and not null.
                Assert.Contains("The server address was changed.", c.Run("-console", "/write"));
                Assert.Equal("", c.StoredAddress);
            }
        }

        [Fact]
        public void ConsoleAlone_AndHelpSwitch_PrintTheUsage()
        {
            using (var c = new Connector())
            {
                // The bare switch and /? must both print the same usage text.
                foreach (string output in new[] { c.Run("-console"), c.Run("-console", "/?") })
                {
                    Assert.Contains("Usage:", output);
                    Assert.Contains("/write  <new address>  write the new address", output);
                    Assert.Contains("/restart       restart the Receiver", output);
                }
            }
        }

        [Fact]
        public void Write_RefusesMalformedAndHostlessAddresses_WithTheirMessage()
        {
            using (var c = new Connector())
            {
                c.StoredAddress = "https://old.example/Citrix/Store/";
                // The first has no scheme and the second has a scheme but no host; /https does not
                // rescue either, and the message repeats the input inside brackets.
                foreach (string address in new[] { "old.example/x", "file:///etc/passwd" })
                {
                    string output = c.Run("-console", "/write/https", address);
                    Assert.Contains("Error: The address did not pass the check.", output);
                    Assert.Contains("not an absolute address with a host name: [" + address + "]", output);
                    Assert.Contains("The server address was not changed.", output);
                }
                Assert.Equal("https://old.example/Citrix/Store/", c.StoredAddress);
            }
        }

        [Fact]
        public void Write_WithServerCheck_KeepsTheOldAddressWhenTheServerDoesNotAnswer()
        {
            using (var c = new Connector())
            {
                c.StoredAddress = "https://old.example/Citrix/Store/";

                // With /srv the server is asked first; the test expects nothing to answer on the
                // loopback addresses, so both writes are refused and the old address stays.
                Assert.Contains("The server address was not changed.", c.Run("-console", "/write/srv", "https://localhost/Citrix/Store/"));
                Assert.Contains("The server address was not changed.", c.Run("-console", "/write/srv", "https://[::1]/Citrix/Store/"));
                Assert.Equal("https://old.example/Citrix/Store/", c.StoredAddress);
            }
        }

        [Fact]
        public void Write_ByAnotherUserThanAnAdministrator_ChangesNothing()
        {
            using (var c = new Connector())
            {
                c.StoredAddress = "https://old.example/Citrix/Store/";
                c.SetReceiverKey("");

                // RunAs starts mono through setpriv with this numeric user and group and no extra
                // groups.
                string output = c.RunAs("65534", "-console", "/write", "https://new.example/Citrix/Store/");
                Assert.Contains("Only an administrator can change the server address.", output);
                Assert.Contains("The server address was not changed.", output);
                Assert.Equal("https://old.example/Citrix/Store/", c.StoredAddress);
            }
        }

        [Fact]
        public void WithoutAnAddressValue_TheReceiversFolderFileIsTheStore()
        {
            using (var c = new Connector())
            {
                // Under Mono, Path.Combine(@"C:\rcv\", "Receiver.cfg") is the relative path C:\rcv\/Receiver.cfg.
                c.SetReceiverKey(@"C:\rcv\Receiver Updater.lnk");
                // Combining with the test folder gives the same file the program reaches through
                // its relative path, since Start makes that folder the working directory.
                string cfgFile = Path.Combine(c.Dir, @"C:\rcv\", "Receiver.cfg");
                Directory.CreateDirectory(Path.GetDirectoryName(cfgFile));
                // The second line checks that only the first line is read as the address; after a
                // write the file holds just the new address and a newline.
                File.WriteAllText(cfgFile, "https://file.example/Citrix/Store/\nsecond line\n");

                Assert.Contains("Merch server address:   https://file.example/Citrix/Store/", c.Run("-console", "/read"));

                c.Run("-console", "/write/ignpath", "https://new.example/p");
                Assert.Equal("https://new.example/p\n", File.ReadAllText(cfgFile));

                // Clearing the address deletes the file instead of leaving it empty, and nothing
                // is written to the store file either.
                c.Run("-console", "/write");
                Assert.False(File.Exists(cfgFile));
                Assert.Null(c.StoredAddress);
            }
        }
    }
}
