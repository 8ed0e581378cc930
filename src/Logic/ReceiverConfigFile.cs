using System;
using System.IO;


namespace MerchServerConnector.Logic
{
    class ReceiverConfigFile : ReceiverConfig
    {

        /// <summary>
        /// Prepare a readng of a needed property of ICAClient from ICAClient.ini file
        /// 'path' is a full path to ini file
        /// </summary>
        public ReceiverConfigFile(string cfgFile) :
            base(cfgFile)
        { }

        /// <summary>
        /// Read an address from a file
        /// </summary>
        public override string GetAddress()
        {
            String addr = "";

            // Only the first line of the file is the address; a missing file throws from here into
            // the caller's IOException handling.
            using (StreamReader sr = new StreamReader(_cfgFilePath)) 
            {
                addr = sr.ReadLine();
            }

            return addr;
        }

        /// <summary>
        /// Write a given address to a file
        /// </summary>
        /// <param name="addr"></param>
        public override void SaveAddress(string addr)
        {
           // Overwrites the whole file, so anything after the first line is lost.
           using (StreamWriter sw = new StreamWriter(_cfgFilePath, false))
           {
               sw.WriteLine(addr);
           }
        }
    }
}
