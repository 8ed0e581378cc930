using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Configuration;
using System.Reflection;
using Microsoft.Win32;
using MerchServerConnector.Properties;


namespace MerchServerConnector.Logic
{
    /// <summary>
    /// Provides a convenient way to construct correct instance of ReceiverConfig
    /// It doesn't matter which Receiver version is being used:
    /// ReceiverConfig.GetReceiverConfig() constructs instance depending on the detected version
    /// 
    /// Moreover, this is a source of xml configuration data
    /// </summary>
    abstract class ReceiverConfigFactory
    {
        //Path to the process executable file, for example: 
        //@"C:\Documents and Settings\All Users\Start Menu\Programs\Citrix, Inc\Receiver Updater.lnk"
        //@"C:\Documents and Settings\All Users\Start Menu\Programs\Citrix Offline Plugin 4\Offline Plugin.lnk"
        //@"C:\Documents and Settings\All Users\Start Menu\Programs\Citrix Receiver\Receiver Updater.lnk"
        static private string _regReceiveStartLine;

        /// <summary>
        /// Runs once, before the first use of any static member, so every member below depends on
        /// the config file and the registry value read here; a missing config key throws from here
        /// as a type initializer failure.
        /// </summary>
        static ReceiverConfigFactory()
        {
            //Opening the configuration file of the running executable
            ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
            // The config is located next to the entry assembly, so the file name follows whichever
            // executable started the process, not this library.
            configMap.ExeConfigFilename = Assembly.GetEntryAssembly().Location + ".config";
            _config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

            //Reading a full path to ICA client
            string regKeyPath = GetKeyFromConfig("ReceiverRegKeyPath");
            string regKeyVal  = GetKeyFromConfig("ReceiverRegKeyValue");
            // When the registry value is absent, the default executable path is used, but
            // Path2Receiver then finds no "Receiver Updater.lnk" in it and throws.
            _regReceiveStartLine = (string)Registry.GetValue(regKeyPath, regKeyVal, @"C:\Program Files\Citrix\Receiver\Receiver.exe") ;
        }


        /// <summary>
        /// The registry-based config wins whenever the address value is readable; the file-based
        /// config is only tried otherwise, and any failure building it falls back to the registry
        /// form again.
        /// </summary>
        public static ReceiverConfig GetReceiverConfig()
        {
            //Reading key which points to 'MerchServerConnectorPath'
            string regValName = GetKeyFromConfig("MerchServerRegKeyValue");
            
            ReceiverConfig updater;
            if ( ReceiverConfigReg.IsMerchAddrKeyPresent(regValName) )
            {
                updater = new ReceiverConfigReg(regValName, "");
            }
            else 
            {
                //Reading an xml config and choosing apropriate ICA client version
                try
                {
                    // Reading Config can throw ArgumentException when the start line has no
                    // updater shortcut; that case lands in the catch below.
                    updater = new ReceiverConfigFile(Config);
                }
                catch (Exception)
                {
                    updater = new ReceiverConfigReg(regValName, "");
                }
            }

            return updater;

        }

        public static string DefaultPathAndQuery
        {
            get { return GetKeyFromConfig("PathAndQuery"); }
        }

        /// <summary>
        /// place where config file for ICA client is located
        /// </summary>
        private static string Config
        {
            get 
            {
                return Path.Combine(Path2Receiver, "Receiver.cfg");
            }
        }

        /// <summary>
        /// path to the executable ICA client .exe file
        /// </summary>
        public static string Exe
        {
            get 
            {
               return Path.Combine(Path2Receiver, "Receiver.exe");
            }
        }

        /// <summary>
        /// Arguments which should be passed to the executable file
        /// </summary>
        public static string Arguments
        {
            get
            {
                // Captures everything after `Receiver.exe"` plus one space or tab, e.g.
                // `"C:\x\Receiver.exe" /silent` gives "/silent"; an unquoted path yields "".
                Regex argMatch = new Regex(
                    @"(?<=Receiver\.exe\""(\s|\t))(?<Attributes>.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                Match m = argMatch.Match(_regReceiveStartLine);

                if (m.Success)
                    return m.Result("${Attributes}");

                return "";
            }
        }

        public static string LnkPath
        {
            get { return _regReceiveStartLine; }
        }


        #region helper methods and properties

        /// <summary>
        /// Path to ICa client's executable file, for example: @"c:\Program files\Citrix\Ica client"
        /// </summary>
        private static string Path2Receiver
        {
            get
            {
                // Takes the drive-rooted folder in front of "Receiver Updater.lnk", e.g.
                // `C:\A\Receiver Updater.lnk` gives `C:\A\` with its trailing backslash.
                Regex path2receiver = new Regex(
                    @"(?<FullPath>(.)(:\\)(.*))(?=Receiver Updater\.lnk)", RegexOptions.IgnoreCase | RegexOptions.Compiled
                );

                Match m = path2receiver.Match(_regReceiveStartLine);
                if (m.Success)
                    return m.Result("${FullPath}");

                throw new ArgumentException(Resources.error_NoRegistryKey);
            }
        }

        /// <summary>
        /// Gets a value from configuration file with a specified key
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        static private string GetKeyFromConfig(string keyName)
        {
            // A key present with an empty value returns ""; only an absent key throws.
            if (_config.AppSettings.Settings[keyName] != null)
                return _config.AppSettings.Settings[keyName].Value;

            throw new ArgumentException(
                Resources.error_NoConfigKey1 + " " + keyName + " " + Resources.error_NoConfigKey2,
                keyName
            );
        }

        static private Configuration _config;

        #endregion
    }

}
