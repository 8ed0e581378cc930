using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MerchServerConnector.Tests
{
    /// <summary>
    /// One test's own installation: a folder with the stand-in's address store and a registry,
    /// and the built program started under mono on them.
    /// </summary>
    sealed class Connector : IDisposable
    {
        public static readonly string Exe = Path.GetFullPath(typeof(Connector).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "Exe").Value);

        public const string AppTitle = "Merch Server Connector";
        const string AddressEntry = "MerchServerAddress=";

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "msc-" + Guid.NewGuid().ToString("N"));
        Process _process;
        string _exe = Exe;

        public Connector()
        {
            Directory.CreateDirectory(Dir);
        }

        public string StoreFile { get { return Path.Combine(Dir, "store"); } }
        public string RegistryDir { get { return Path.Combine(Dir, "registry"); } }
        string ReceiverKeyFile { get { return Path.Combine(RegistryDir, "LocalMachine", "software", "citrix", "receiver", "values.xml"); } }

        /// <summary>The address as the Configuration.dll stand-in keeps it, or null when never set.</summary>
        public string StoredAddress
        {
            get
            {
                if (!File.Exists(StoreFile)) return null;
                return File.ReadAllLines(StoreFile).Where(l => l.StartsWith(AddressEntry)).Select(l => l.Substring(AddressEntry.Length)).SingleOrDefault();
            }
            set { File.WriteAllText(StoreFile, AddressEntry + value + "\n"); }
        }

        /// <summary>From now on runs a copy of the built program whose settings file lacks the given key.</summary>
        public void UseCopyWithoutSetting(string key)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Dir, "bin")).FullName;
            foreach (string f in Directory.GetFiles(Path.GetDirectoryName(Exe))) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            _exe = Path.Combine(dir, Path.GetFileName(Exe));
            XDocument config = XDocument.Load(_exe + ".config");
            config.Descendants("add").Single(a => (string)a.Attribute("key") == key).Remove();
            config.Save(_exe + ".config");
        }

        /// <summary>Writes the Receiver's key, in Mono's registry files, with the start line and the address history.</summary>
        public void SetReceiverKey(string startLine, params string[] history)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ReceiverKeyFile));
            new XElement("values",
                new XElement("value", new XAttribute("name", "StartLine"), new XAttribute("type", "string"), startLine),
                new XElement("value", new XAttribute("name", "MerchServerAddressHistory"), new XAttribute("type", "string-array"),
                    history.Select(h => new XElement("string", h)))).Save(ReceiverKeyFile);
        }

        public string[] History
        {
            get
            {
                return XDocument.Load(ReceiverKeyFile).Descendants("value")
                    .Single(v => (string)v.Attribute("name") == "MerchServerAddressHistory")
                    .Elements("string").Select(s => s.Value).ToArray();
            }
        }

        /// <summary>Starts the program under mono, in this folder, on this test's store and registry;
        /// as another user when runAs names one.</summary>
        public Process Start(string[] args, string runAs = null)
        {
            string command = "\"" + _exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\""));
            var info = new ProcessStartInfo(runAs == null ? "mono" : "setpriv",
                runAs == null ? command : "--reuid=" + runAs + " --regid=" + runAs + " --clear-groups mono " + command)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Dir,
            };
            info.EnvironmentVariables["RECEIVER_CONFIG_STORE"] = StoreFile;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryDir;
            _process = Process.Start(info);
            return _process;
        }

        /// <summary>Runs the program to its end and returns what it printed.</summary>
        public string Run(params string[] args)
        {
            return RunAs(null, args);
        }

        public string RunAs(string user, params string[] args)
        {
            Process p = Start(args, user);
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>Sets this test's store and registry for a run inside the test's own process.</summary>
        public void UseInThisProcess()
        {
            Environment.SetEnvironmentVariable("RECEIVER_CONFIG_STORE", StoreFile);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryDir);
        }

        /// <summary>Runs the program's Main in a domain of its own in this process, where the
        /// named mutexes and events of this process are shared with it.</summary>
        public static int ExecuteInProcess(params string[] args)
        {
            AppDomain domain = AppDomain.CreateDomain("connector", null,
                new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(Exe) });
            return domain.ExecuteAssembly(Exe, args);
        }

        /// <summary>Runs xdotool with the given arguments, e.g. to wait for a window or press a key,
        /// for 20 seconds at most.</summary>
        public static bool Xdotool(string args)
        {
            Process p = Process.Start(new ProcessStartInfo("timeout", "20 xdotool " + args) { UseShellExecute = false, RedirectStandardOutput = true });
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode == 0;
        }

        /// <summary>Waits for the main window, then replaces the address in its box and presses Enter (Change).</summary>
        public static void EnterAddress(string address)
        {
            Assert(Xdotool("search --sync --name \"^" + AppTitle + "$\" windowfocus --sync"), "the window did not open");
            Xdotool("key ctrl+a");
            if (address != null) Xdotool("type \"" + address + "\"");
            Xdotool("key Return");
        }

        /// <summary>Waits for a Yes/No prompt and answers Yes, its default button.</summary>
        public static void AnswerYes()
        {
            Assert(Xdotool("search --sync --name \"^Yes$\""), "no prompt came");
            Xdotool("key Return");
            for (int i = 0; i < 50 && Xdotool("search --name \"^Yes$\""); i++) Thread.Sleep(100);
        }

        static void Assert(bool condition, string message)
        {
            if (!condition) throw new Xunit.Sdk.XunitException(message);
        }

        public void Dispose()
        {
            if (_process != null && !_process.HasExited) _process.Kill();
            Directory.Delete(Dir, true);
        }
    }
}
