using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security;
using System.IO;

namespace MerchServerConnector.Logic
{
    /// <summary>
    /// This class is used to narrow down a bloat of code in the Form class.
    /// It suports the history of last 5 addresses in Comboboxes (in the Form class)
    /// </summary>
    public class ServerAddrHistory
    {
        #region constants

        /// <summary>
        /// Registry entry used to store the history of last 5 added addresses
        /// </summary>
        private const string HISTORY_KEY_NAME = "MerchServerAddressHistory";
        #endregion

        #region members
        /// <summary>
        /// Helps to achieve a low coupley between the service and GUI
        ///  
        /// When we want to display errors the constructor assigns the addres of the error handling procedure
        /// </summary>
        private Action<String, String> _errorHandler;

        #endregion

        #region public interface
        
        public ServerAddrHistory(Action<String, String> errorHandler)
        {
            _errorHandler = errorHandler;
        }

        /// <summary>
        /// Returns an array at first position of which there must be the most fresh address
        /// </summary>
        /// <returns></returns>
        public String[] GetAddrHistory()
        {
            String[] history = null;

            try
            {
                RegistryKey histKey = OpenCreateHistoryKey();
                // Returns null when the value has never been written, so callers must accept null
                // as empty history.
                history = (String[])histKey.GetValue(HISTORY_KEY_NAME);
                histKey.Close();
            }
            catch (SecurityException e)
            {
                _errorHandler("Failed to read history of addresses. ", e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                _errorHandler("Failed to read history of addresses. ", e.Message);
            }
            catch (IOException e)
            {
                _errorHandler("Failed to read history of addresses. ", e.Message);
            }

            return history;
        }

        /// <summary>
        /// Add a new address to the beginning of the list
        /// </summary>
        public void AddAddressToHistory(String addr)
        {
            try
            {
                RegistryKey histKey = OpenCreateHistoryKey();

                // A value of another registry type makes this cast throw InvalidCastException,
                // which is not caught here.
                String[] addrList = (String[])histKey.GetValue(HISTORY_KEY_NAME);

                if (addrList != null)
                {
                    List<String> modAddrList = new List<String>(addrList);
                    // Newest first; duplicates are not removed, so re-adding an address occupies a
                    // second slot.
                    modAddrList.Insert(0, addr);
                    if (modAddrList.Count > 5)
                    {
                        // Keeps at most 5 entries, e.g. 5 stored plus 1 new gives 6, and the
                        // oldest is dropped.
                        modAddrList.RemoveRange(5, modAddrList.Count - 5);
                    }

                    histKey.SetValue(HISTORY_KEY_NAME, modAddrList.ToArray());
                }
                else
                {
                    String[] newAddrList = { addr };
                    histKey.SetValue(HISTORY_KEY_NAME, newAddrList);
                }

                histKey.Close();
            }
            catch (SecurityException e)
            {
                _errorHandler("Failed to update history of addresses. ", e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                _errorHandler("Failed to update history of addresses. ", e.Message);
            }
            catch (IOException e)
            {
                _errorHandler("Failed to update history of addresses. ", e.Message);
            }
        }

        #endregion
        #region private methods

        private static RegistryKey OpenCreateHistoryKey()
        {
            // Writing under HKLM needs administrator rights; without them this throws and the
            // callers report it.
            RegistryKey histKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Citrix\Receiver", true);

            if (histKey == null)
            {
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Citrix\Receiver").Close();
                histKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Citrix\Receiver", true);
            }

            return histKey;
        }
        #endregion
    }
}
