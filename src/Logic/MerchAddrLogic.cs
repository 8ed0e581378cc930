#pragma warning disable 1591

namespace MerchServerConnector.Logic
{
    /// <summary>
    /// A method which stresses the info in some device (GUI). It makes possible a view pull but
    /// in the same time demands that this method should know method signature of an exchanging side
    /// (e.g. window handler + "open" event signature  == "open(int a, int b)" so we got a connector to
    /// "Open(int, int)" method from whoever is initiating. Not ok, need a medium)
    /// </summary>
    /// <typeparam name="T1">actual first parameter</typeparam>
    /// <typeparam name="T2">actual second parameter</typeparam>
    public delegate void Action<T1, T2>(T1 arg1, T2 arg2);

    /// <summary>
    /// A method without parameters and without a return value
    /// </summary>
    public delegate void Func();

    /// <summary>
    /// Result of the check of a new server address
    /// </summary>
    public enum UriCheckResult
    {
        /// <summary>
        /// Ok means a valid format with the HTTPS scheme; reachability and path are checked
        /// separately.
        /// </summary>
        Ok,
        NotHTTPS,
        WrongFormat
    }
}
