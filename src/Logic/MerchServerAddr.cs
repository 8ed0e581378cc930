using System;
using System.Text;
using System.Configuration;
using System.IO;
using MerchServerConnector.Properties;

namespace MerchServerConnector.Logic
{
    /// <summary>
    /// This is the only class which contains methods making changes to the Receiver's configuration
    /// 
    /// This class contains methods which
    /// - check the address's validness
    /// - reading the config file to detect merch server address
    /// - write new merch server address to the Receiver's configuration
    /// 
    /// This class doesn't contain methods which launch ICA client
    /// </summary>
    class MerchServerAddr
    {
        #region members

        /// <summary>
        /// keeps track of the new merch server address checked by the methodsSetAddress, IsConfig or IsReachable 
        /// </summary>
        private UriValidator _addrValidator;

        /// <summary>
        /// Helps to achieve a low coupley between the service and GUI
        ///  
        /// When we want to display errors the constructor assigns the addres of the error handling procedure
        /// </summary>
        private Action<string, string> _errorHandler;

        /// <summary>
        /// keeps the Receiver's, which is being used, configuration factory's instance
        /// </summary>
        private ReceiverConfig _config;

        #endregion
                

        #region public interface

        /// <summary>
        /// we want to work with the default config all the time
        /// </summary>
        public MerchServerAddr(Action<string, string> errorHandler)
        {
            // The handler is stored first because the catch below already reports through it.
            _errorHandler = errorHandler;
            try
            {
                _config = ReceiverConfigFactory.GetReceiverConfig();
            }
            catch (ArgumentException e)
            {
                // On failure _config stays null, so later reads give null and writes fail.
                _errorHandler(Resources.message_FailReadConfigFile, e.Message);
            }
        }

        /// <summary>
        /// sets new address in the correct to the current ICA client version format
        /// </summary>
        /// <param name="newAddr">new server address</param>
        public UriCheckResult SetAddress(string newAddr)
        {
            UriCheckResult res = UriCheckResult.WrongFormat;

            // Every later check and ApplyChange works on this validator, so SetAddress must run
            // before them or they hit a null field.
            _addrValidator = new UriValidator(newAddr);
            if (_addrValidator.IsFormatValid)
            {
                if (_addrValidator.IsHTTPS)
                {
                    res = UriCheckResult.Ok;
                }
                else
                {
                    res = UriCheckResult.NotHTTPS;
                    // A well-formed non-HTTPS address is still rejected, with NotHTTPS instead of
                    // WrongFormat.
                    this._errorHandler(Resources.desc_FailAddrValidation, Resources.message_NotHTTPSAddress);
                }
            }
            else
            {
                StringBuilder sbErrMess = new StringBuilder();
                sbErrMess.Append(Resources.message_AddrWrongFormat);
                sbErrMess.Append(" [");
                sbErrMess.Append(newAddr);
                sbErrMess.Append("]");
                this._errorHandler(Resources.desc_FailAddrValidation, sbErrMess.ToString());
            }
            return res;
        }

        /// <summary>
        /// An empty string makes ToReceiverConfig remove the stored address instead of saving one.
        /// </summary>
        public bool SetEmptyAddress()
        {
            //Without a path and HTTP/HTTPS, too lazy to make another method
            return ToReceiverConfig("");
        }

        /// <summary>
        /// pings if the address supplied to the constructor exists 
        /// </summary>
        public bool CheckServerConnection()
        {
            bool isOk = _addrValidator.IsConnectionOk;

            if (!isOk)
            {
                this._errorHandler(Resources.desc_FailAddrValidation, _addrValidator.LastErrorMessage);
            }

            return isOk;
        }

        /// <summary>
        /// detect whether URI contains merch path and query for it (?=whatever)
        /// </summary>
        public bool VerifyPathAndQuery()
        {
            bool ok = false;
            // The comparison ignores case and one trailing slash, so "/Citrix/Store/" equals
            // "/citrix/store".
            string actualPathNQuery   = _addrValidator.QueryAndPath.ToUpperInvariant();
            string defaultPathNQuery  = ReceiverConfigFactory.DefaultPathAndQuery.ToUpperInvariant();

            if( (actualPathNQuery.Length >0) && (actualPathNQuery[actualPathNQuery.Length-1] == '/') ) 
                actualPathNQuery = actualPathNQuery.Remove(actualPathNQuery.Length-1);

            if( (defaultPathNQuery.Length >0) && (defaultPathNQuery[defaultPathNQuery.Length-1] == '/') ) 
                defaultPathNQuery = defaultPathNQuery.Remove(defaultPathNQuery.Length-1);
           

            // Ordinal-style comparison after upper-casing; a query part with a differing order of
            // parameters does not match.
            if (String.Compare(actualPathNQuery, defaultPathNQuery) == 0)
            {
               ok = true;

            }

             return  ok;
        }

        public void ChangePathNQueryToDefault()
        {
            _addrValidator.QueryAndPath = ReceiverConfigFactory.DefaultPathAndQuery;
        }

        /// <summary>
        /// Writes new address to the current receiver version config file
        /// """In case of success returns true else returns false"""
        /// </summary>
        public bool ApplyChange()
        {
            // Writes the validator's address including any path replaced by
            // ChangePathNQueryToDefault.
            return ToReceiverConfig(_addrValidator.ServerAddressWithPath);
        }

        /// <summary>
        /// gets new address in string format
        /// </summary>
        public string AddressModified
        {
            get 
            {
                return _addrValidator.ServerAddressWithPath;
            }
        }

        /// <summary>
        /// gets the address from the current receiver version config file
        /// </summary>
        public string AddressInConfig
        { 
            get 
            {
                return FromReceiverConfig();
            }
        }

        #endregion

        #region suitable versions of ICA Client's methods

        /// <summary>
        /// reads the config for the needed key
        /// </summary>
        private string FromReceiverConfig()
        {
            // Stays null when reading fails, so callers must handle a null address.
            string currAddr = null;

            try
            {
                if (_config != null) currAddr = _config.GetAddress();
            }
            catch (ArgumentException e)
            {
                this._errorHandler(Resources.message_FailReadConfigFile, e.Message);
            }
            catch (ConfigurationErrorsException e)
            {
                this._errorHandler(Resources.message_FailReadConfigFile, e.Message);
            }
            catch (IOException e)
            {
                this._errorHandler(Resources.message_FailReadConfigFile, e.Message);
            }
            catch (System.Security.SecurityException e)
            {
                this._errorHandler(Resources.message_FailReadConfigFile, e.Message);
            }

            return currAddr;
        }

        /// <summary>
        /// writes `addres` to proper place depending on ICA Client used
        /// </summary>
        private bool ToReceiverConfig(string newAddr)
        {
            bool success = false;

            if (_config == null) return success;

            try
            {
                // Throws NullReferenceException for a null address, which none of the catches
                // below handle.
                if (newAddr.Length == 0)
                {
                    _config.RemoveAddress();
                }
                else
                {
                    _config.SaveAddress(newAddr);
                }
                // Reached only when neither remove nor save threw.
                success = true;
            }
            catch (ArgumentException e)
            {
                _errorHandler(Resources.message_FailWriteConfigFile, e.Message);
            }
            catch (ConfigurationErrorsException e)
            {
                _errorHandler(Resources.message_FailWriteConfigFile, e.Message);
            }
            catch (IOException e)
            {
                _errorHandler(Resources.message_FailWriteConfigFile, e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                _errorHandler(Resources.message_FailWriteConfigFile, e.Message);
            }
            catch (System.Security.SecurityException e)
            {
                _errorHandler(Resources.message_FailWriteConfigFile, e.Message);
            }
            catch (NotSupportedException e)
            {
                _errorHandler(Resources.message_FailWriteConfigFile, e.Message);
            }

            return success;
        }

        #endregion
    }
}
