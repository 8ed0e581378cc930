/*
 * Parses a console invocation into one operation: print the configured server address, write a new
 * one, or print usage. The second argument is an upper-cased option token whose flags are found by
 * substring search, and the third is the new address. Writing goes through MerchServerAddr in a
 * fixed order (set, format and scheme checks, optional server check, path reset, apply) and can
 * then restart a running receiver. Errors reported by MerchServerAddr and ReceiverRestarter arrive
 * through the ErrorHandler callback and are printed in a framed block.
 */
using System;
using MerchServerConnector.Logic;
using MerchServerConnector.Properties;


namespace MerchServerConnector.Console
{
    class CommandLine
    {
        /// <summary>
        /// Option markers are matched as substrings of one upper-cased token, so several can be
        /// joined in a single argument; for example /write/https/restart becomes
        /// /WRITE/HTTPS/RESTART and sets ToWrite, AutoChangeToHTTPS and AutoRestartReceiver
        /// together.
        /// </summary>
        const String READ_KEY = "/READ";
        const String WRITE_KEY = "/WRITE";
        const String SERVER_ALIVE_KEY = "/SRV";
        const String IGNORE_DEFAULTPATH_KEY = "/IGNPATH";
        const String ACCEPT_CHANGE2HTTPS_KEY = "/HTTPS";
        const String ACCEPT_RESTARTAPPR_KEY = "/RESTART";

        readonly string[] _args;

        MerchServerAddr _addr;

        public CommandLine(string[] args)
        {
            _args = args;
            // The address object gets ErrorHandler as its callback, so any error it reports while
            // reading or writing is printed to the console.
            _addr = new MerchServerAddr(new Logic.Action<string, string>(ErrorHandler));
        }

        /// <summary>
        /// Uses index 1, not 0, because the usage text lists -console ahead of the options.
        /// Upper-casing makes /write and /WRITE equal; the value is null when fewer than two
        /// arguments are given.
        /// </summary>
        String Key {
            get {
                if (_args != null && _args.Length > 1) return _args[1].ToUpperInvariant();
                else return null;
            }
        }

        /// <summary>
        /// The address to write, taken from the third argument; null when missing, which SetAddress
        /// treats like an empty string and so clears the address.
        /// </summary>
        String NewAddress {
            get {
                if (_args != null && _args.Length > 2) return _args[2];
                else return null;
            }
        }

        Boolean ToRead {
            get {
                if (Key != null && Key.IndexOf(READ_KEY) != -1) return true;
                else return false;
            }
        }

        Boolean ToWrite {
            get {
                if (Key != null && Key.IndexOf(WRITE_KEY) != -1) return true;
                else return false;
            }
        }

        Boolean ToCheckServer {
            get {
                if (Key != null && Key.IndexOf(SERVER_ALIVE_KEY) != -1) return true;
                else return false;
            }
        }

        Boolean IgnoreDefaultPath {
            get {
                if (Key != null && Key.IndexOf(IGNORE_DEFAULTPATH_KEY) != -1) return true;
                else return false;
            }
        }

        Boolean AutoChangeToHTTPS {
            get {
                if (Key != null && Key.IndexOf(ACCEPT_CHANGE2HTTPS_KEY) != -1) return true;
                else return false;
            }
        }

        Boolean AutoRestartReceiver {
            get {
                if (Key != null && Key.IndexOf(ACCEPT_RESTARTAPPR_KEY) != -1) return true;
                else return false;
            }
        }

        public void ExecuteCommand()
        {

            // No option, an unknown option or /? all fall through to the usage text. /READ is
            // tested before /WRITE, so a token holding both only reads.
            if (Key != null)
            {

                if (ToRead)
                {
                    GetAddress();
                }
                else if (ToWrite)
                {

                    // extra spacing for readability
                    System.Console.WriteLine(" ");
                    System.Console.WriteLine("***************************************************************");


                    // SetAddress returns false for every early exit, including missing admin
                    // rights, so this one failure message follows any more specific message
                    // already printed.
                    if (SetAddress() == false) System.Console.WriteLine(Properties.Resources.message_FailedToChangeAddress);
                    else System.Console.WriteLine(Properties.Resources.message_SuccessInChangingAddr);

                    System.Console.WriteLine("***************************************************************");
                }
                else
                {
                    OutputInfo();
                }
            }
            else
            {
                OutputInfo();
            }
        }


        void GetAddress()
        {
            System.Console.WriteLine(" ");
            System.Console.Write(Properties.Resources.title_MerchSrvAddr + "   ");
            System.Console.WriteLine(_addr.AddressInConfig);
        }

        bool SetAddress()
        {
            bool ret = false;

            // Writing the configuration needs administrator rights; without them nothing is
            // changed and false is returned.
            if (UserRoleCheck.IsAnAdministrator())
            {

                if (NewAddress == null || NewAddress == "")
                {

                    ret = _addr.SetEmptyAddress();

                    // The receiver is restarted only when /restart was given, the clearing
                    // succeeded and a receiver is found running.
                    if (ret && AutoRestartReceiver)
                    {
                        ReceiverRestarter restarter = new ReceiverRestarter(new Logic.Action<string, string>(ErrorHandler));
                        if (restarter.IsReceiverRunning())
                        {
                            restarter.LaunchRestart();
                        }
                    }
                }
                else
                {

                    // The checks below run in order, and each early return skips ApplyChange and
                    // leaves ret false.
                    UriCheckResult valAttempt = _addr.SetAddress(NewAddress);

                    if (valAttempt == UriCheckResult.WrongFormat) return ret;

                    // A non-HTTPS address goes on only when /https is part of the option token.
                    if (valAttempt == UriCheckResult.NotHTTPS && !AutoChangeToHTTPS) return ret;

                    // The reachability test runs only with /srv; without it an unreachable server
                    // is not detected here.
                    if (ToCheckServer && !_addr.CheckServerConnection()) return ret;

                    // Unless /ignpath was given, the path and query are reset to the default
                    // before applying, whereas the form asks the user first.
                    if (!IgnoreDefaultPath) _addr.ChangePathNQueryToDefault();

                    if (_addr.ApplyChange())
                    {
                        ret = true;

                        if (AutoRestartReceiver)
                        {
                            ReceiverRestarter restarter = new ReceiverRestarter(new Logic.Action<string, string>(ErrorHandler));
                            if (restarter.IsReceiverRunning())
                            {
                                restarter.LaunchRestart();
                            }
                        }
                    }

                }
            }
            else System.Console.WriteLine(Properties.Resources.message_NoAdminRights);

            return ret;
        }

        /// <summary>
        /// Callback handed to MerchServerAddr and ReceiverRestarter; prints the short message and
        /// its longer description between separator lines.
        /// </summary>
        void ErrorHandler(string message, string addInfo)
        {

            // extra spacing for readability
            System.Console.WriteLine(" ");
            System.Console.WriteLine("***************************************************************");

            System.Console.Write(Properties.Resources.title_Error);
            System.Console.WriteLine(message);

            System.Console.Write(Properties.Resources.title_Desc);
            System.Console.WriteLine(addInfo);

            System.Console.WriteLine("***************************************************************");

        }

        /// <summary>
        /// Prints the title, usage line and option list; the option keywords are literal while
        /// their descriptions come from resources.
        /// </summary>
        void OutputInfo()
        {

            // extra spacing for readability
            System.Console.WriteLine(" ");
            System.Console.WriteLine("***************************************************************");

            System.Console.WriteLine(Properties.Resources.title_AppTitle);
            System.Console.WriteLine(Properties.Resources.title_Company);

            System.Console.WriteLine("***************************************************************");

            System.Console.WriteLine(Properties.Resources.message_Usage);

            System.Console.WriteLine("               MerchServerConnector.exe [-console] [/read] | [/write|/srv|/ignpath|/https|/restart " + Properties.Resources.message_NewAddress + "] | [/?] ]");

            System.Console.WriteLine(Properties.Resources.message_Options);
            System.Console.WriteLine("-console       " + Properties.Resources.message_StartInConsole);

            System.Console.WriteLine("/read             " + Properties.Resources.message_ReadFromConfig);
            System.Console.WriteLine("/write  " +Properties.Resources.message_NewAddress+ Properties.Resources.message_ChangeAddr);
            System.Console.WriteLine("/?             " + Properties.Resources.message_Help);
            System.Console.WriteLine("/srv           " + Properties.Resources.message_ServerIsAliveCheck);
            System.Console.WriteLine("/ignpath       " + Properties.Resources.message_IgnorePathAndQueryDiff);
            System.Console.WriteLine("/https         " + Properties.Resources.message_AutoChange2HTTPS);
            System.Console.WriteLine("/restart       " + Properties.Resources.message_AutoRestartReceiver);


            System.Console.WriteLine("***************************************************************");

            // Warns non-administrators up front, since /write would fail for them.
            if (!UserRoleCheck.IsAnAdministrator()) System.Console.WriteLine(Properties.Resources.message_NoAdminRights);


        }

    }
}
