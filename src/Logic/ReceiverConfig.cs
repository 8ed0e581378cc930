/*
 * Base for a receiver configuration file: subclasses read and save the address, while the file
 * path is fixed at construction.
 */
using System.IO;

namespace MerchServerConnector.Logic
{
    internal abstract class ReceiverConfig
    {
        protected string _cfgFilePath;

        public abstract string GetAddress();
        public abstract void SaveAddress(string addr);

        public ReceiverConfig(string cfgFilePath)
        {
            _cfgFilePath = cfgFilePath;
        }

        public virtual void RemoveAddress()
        {
            // Nothing happens when no file exists.
            if (File.Exists(_cfgFilePath)) File.Delete(_cfgFilePath);
        }
    }
}
