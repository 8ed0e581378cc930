/*
 * Reads and stores the merch server address through the native CfgGetString and CfgSetString calls
 * of Configuration.dll, always with Local set to false, under a value name fixed at construction.
 * ReceiverConfigFactory picks this class when IsMerchAddrKeyPresent succeeds, or when building the
 * file-based config throws.
 */
using System.Text;
using System.Runtime.InteropServices;
using MerchServerConnector.Properties;


namespace MerchServerConnector.Logic
{
    /// <summary>
    /// ICA client which was introduced in Offline Plugin 4.0
    /// </summary>
    class ReceiverConfigReg : ReceiverConfig
    {
        #region Dll import

        [DllImport("Configuration.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto,
	    EntryPoint = "CfgGetString")] //True if works fine. False in case of error.
        private static extern bool CfgGetString(
                                        bool Local,
                                        [MarshalAs(UnmanagedType.LPTStr)]string ValueName,
                                        [MarshalAs(UnmanagedType.LPTStr)]string Default,
                                        [MarshalAs(UnmanagedType.LPTStr)]StringBuilder Value,
                                        ref uint cbValue //IN: value returned by GetLength
                                     );

        [DllImport("Configuration.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto,
        EntryPoint = "CfgSetString")]
        private static extern bool CfgSetString(
                                bool Local, //true - HKLM, false - HKCU
                                [MarshalAs(UnmanagedType.LPTStr)]string ValueName,
                                [MarshalAs(UnmanagedType.LPTStr)]string Value
                            );

        #endregion
        
        /// <summary>
        /// Value name passed as ValueName to every native call; set once in the constructor.
        /// </summary>
        private string _regValue;


        /// <summary>
        /// The factory passes an empty string for cfgFile, so the base class gets no file path
        /// here.
        /// </summary>
        public ReceiverConfigReg(string regValue, string cfgFile) :
            base(cfgFile)
        {
            _regValue = regValue;
        }

        public override string GetAddress()
        {
            string defValue = "";

            // Capacity and bufSize are both 4096, so the size told to the native call matches the
            // buffer; change them together.
            StringBuilder currAddr = new StringBuilder(4096); //Parameters
            uint bufSize = 4096;

            CfgGetString(false, _regValue, defValue, currAddr, ref bufSize);

            return currAddr.ToString();
        }

        public override void SaveAddress(string addr)
        {
            CfgSetString(false, _regValue, addr);
        }

        public override void RemoveAddress()
        {
            // Removal writes an empty string under the same value name, then runs the base class
            // removal as well.
            CfgSetString(false, _regValue, "");

            base.RemoveAddress();
        }

        public static bool IsMerchAddrKeyPresent(string valName)
        {
            string defValue = "";

            StringBuilder currAddr = new StringBuilder(4096); //Parameters
            uint bufSize = 4096;

            // Only the success flag is used; the text read into the buffer is discarded.
            bool success = CfgGetString(false, valName, defValue, currAddr, ref bufSize);

            return success;
        }
    }
}
