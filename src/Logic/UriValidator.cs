/*
 * Validates a server address string and probes the server behind it. The constructor parses once
 * and keeps the Uri, so every property reads that parsed value. The server test always targets
 * HTTPS on the same host and port, whatever scheme was typed. Reading IsConnectionOk sends a live
 * request and refreshes LastErrorMessage.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;

namespace MerchServerConnector.Logic
{
    class UriValidator
    {
        private string _pathNQuery;
        private Uri _currUri = null;
        private string _errorMessage = null;
        private bool _isFormatValid;

        /// <summary>
        /// Valid only for an absolute URI whose host is a DNS name or IP address and is non-empty;
        /// relative input such as server/path parses but is then rejected. On success the path and
        /// query are kept separately so they can be replaced through QueryAndPath.
        /// </summary>
        public UriValidator(string addr){

            try
            {
                _isFormatValid = Uri.TryCreate(addr, UriKind.RelativeOrAbsolute, out _currUri);

                if (_isFormatValid == true && _currUri.IsAbsoluteUri)
                {

                    if ((_currUri.HostNameType == UriHostNameType.Dns ||
                        _currUri.HostNameType == UriHostNameType.IPv4 ||
                        _currUri.HostNameType == UriHostNameType.IPv6)
                        && _currUri.DnsSafeHost.Length != 0)
                    {
                        _pathNQuery = _currUri.PathAndQuery;
                    }
                    else _isFormatValid = false;
                }
                else _isFormatValid = false;

            }
            catch (UriFormatException) { _isFormatValid = false; }
            catch (InvalidOperationException) { _isFormatValid = false; }
        }

        private bool TestServerConnection()
        {
            bool ret = false;

            try
            {

                Uri address = null;
                Uri.TryCreate(ServerAddress, UriKind.Absolute, out address);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(address);

                req.ContentType = "text/html; charset=iso-8859-1";
                req.Accept = "application/x-ms-application, image/jpeg, application/xaml+xml, image/gif, image/pjpeg, application/x-ms-xbap, application/x-shockwave-flash, */*";
                req.AllowAutoRedirect = true;
                req.ProtocolVersion = HttpVersion.Version11;
                req.CookieContainer = new CookieContainer();
                // Two-minute timeout, with redirects followed and the current Windows credentials
                // sent.
                req.Timeout = 120000;
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 5.01; Windows NT 5.0)";
                req.PreAuthenticate = true;
                req.Credentials = CredentialCache.DefaultCredentials;
                req.KeepAlive = true;

                // This callback is process-wide and accepts a certificate only when there are no
                // SSL policy errors, so a self-signed or mismatched certificate makes the request
                // fail with a WebException.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckSSLValidationResult);

                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    // The status description is kept on success too, so LastErrorMessage holds
                    // text after a good probe.
                    _errorMessage = response.StatusDescription;

                    // Codes below 400 count as reachable; error codes usually surface as a
                    // WebException instead, handled below.
                    if (Convert.ToInt32(response.StatusCode) < 400) ret = true;
                }
            }
            catch (NotSupportedException excp) { _errorMessage = excp.Message; ret = false; } // if the request URI scheme is not supported
            catch (UriFormatException excp) { _errorMessage = excp.Message; ret = false; }// the URI is not in a valid format" or the protocol is not prefixed in the URI
            catch (WebException excp) { _errorMessage = excp.Message; ret = false; } // While a response was received, an error occurred while processing the response - due to lack of HTTP response format(?)
            catch (InvalidOperationException excp) { _errorMessage = excp.Message; ret = false; } // A request is already in progress for this ServicePoint;
            catch (System.Security.SecurityException excp) { _errorMessage = excp.Message; ret = false; } // If Principal denies permission to read the headers or if the WebHeaderCollection of the response is read, but the calling code does not have permission to serialize the remote header information.

            return ret;
        }

        /// <summary>
        /// _currUri may be null when parsing failed, so these properties are meant for use after
        /// IsFormatValid is true.
        /// </summary>
        public string Hostname {
            get
            {
                return _currUri.DnsSafeHost;
            }
        }

        public string Schema {
            get 
            {
                return _currUri.Scheme;
            }
        }

        public string QueryAndPath
        {
            get
            {
                return _pathNQuery;
            }
            set
            {
                _pathNQuery = value;
            }
        }



        public bool IsHTTPS {
            get {

                // Upper-casing makes the comparison case-insensitive.
                if (string.Compare(_currUri.Scheme.ToUpper(), "HTTPS") == 0)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool IsFormatValid {
            get {
                return _isFormatValid;
            }
        }

        /// <summary>
        /// Not cached: each read makes a new network request that can take up to two minutes.
        /// </summary>
        public bool IsConnectionOk {
            get {
                return TestServerConnection();
            }
        }

        public string ServerAddress {
            get {
                return "https://" + _currUri.Authority;
            }
        }

        public string ServerAddressWithPath {
            get {
                return ServerAddress + QueryAndPath;
            }
        }

        public string LastErrorMessage {
            get {
                return _errorMessage;
            }
        }

        private static bool CheckSSLValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
