using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MerchServerConnector.WinForms;
using MerchServerConnector.Console;
using MerchServerConnector.Properties;

namespace MerchServerConnector
{
    /// <summary>
    /// This class deals how to start MerchaddressTool
    /// 
    /// -If there're no arguments or arguments has the 'MerchServerAddr' value - application is running in the WinForms mode 
    /// 
    ///        in the case of 'MerchServerAddr' arg second arg is treated as an address or path to the data file
    ///        
    /// -If there's an '-console' argument -  console mode 
    /// </summary>
    static class Program
    {
        #region uninteresting

        #region C_dll_import

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FreeConsole();

        [DllImport("kernel32", SetLastError = true)]
        static extern bool AttachConsole(int dwProcessId);
        #endregion
        #region WinWindow_dll_import

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("User32.dll")]
        static extern Int32 FindWindow(String lpClassName, String lpWindowName);

        [DllImport("User32.dll")]
        public static extern int SetForegroundWindow(int hWnd);
        #endregion

        #endregion

        // We store the Mutex in a static field in order to avoid garbage collection.
        static Mutex _singleInstanceMutex;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Only a first argument of "-console", in any case, selects console mode; everything
            // else opens the window.
            if (args != null && args.Length > 0 && args[0].ToLower().CompareTo("-console") == 0)
            {
                StartInConsoleMode(args);
            }
            else
            {
                StartInWinFormsMode(args);
            }
        }

        private static void StartInConsoleMode(string[] args)
        {
            // Attaches to the console of the process that owns the foreground window, which is
            // normally the shell that started this tool.
            IntPtr hWnd = GetForegroundWindow();
            int processID;
            GetWindowThreadProcessId(hWnd, out processID);
            Process process = Process.GetProcessById(processID);
            if (!AttachConsole(process.Id))
            {
                // When no such console can be attached, a new console is allocated instead.
                AllocConsole();
                AttachConsole(-1);
            }

            CommandLine cmdLine = new CommandLine(args);
            cmdLine.ExecuteCommand();

            FreeConsole();
        }

        private static void StartInWinFormsMode(string[] args)
        {
            if (!AnotherInstanceRunning())
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // "MerchServerAddr:" must be the prefix of the first argument; the second
                // argument, when given, is passed to the form.
                if (args != null && args.Length > 0 && args[0].StartsWith(@"MerchServerAddr:"))
                {
                    // there may be a use case when we want to import the address into MerchaddrTool and don't want to touch the corrent config settings
                    if (args.Length > 1)
                    {
                        Application.Run(new MerchSrvConnForm(args[1])); 
                    }
                    else
                    {
                        Application.Run(new MerchSrvConnForm(null));
                    }
                }
                else
                {
                    Application.Run(new MerchSrvConnForm());
                }
            }
        }

        /// <summary>
        /// true, if the Connector is already running (then migh restore its window),
        /// false otherwise
        /// </summary>
        private static bool AnotherInstanceRunning()
        {
            bool isFirst;
            // The mutex is owned for the life of the process; a second instance sees isFirst
            // false.
            _singleInstanceMutex = new Mutex(true, @"Local\ConnectorSingleInstanceMutex", out isFirst);

            if (!isFirst)
            {
                // Finds the running instance by its window title, so changing title_AppTitle
                // breaks bringing it to the front.
                int hWnd = FindWindow(null, Resources.title_AppTitle);
                if (hWnd != 0)
                    SetForegroundWindow(hWnd);
            }

            return (!isFirst);
        }
    }
}
