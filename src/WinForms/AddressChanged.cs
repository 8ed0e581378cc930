namespace MerchServerConnector.WinForms
{
    /// <summary>
    /// needed to choose right actions to perform after the 'Apply' button in the UI was pressed
    /// """
    /// yes - when current path and query were changed to bare minimum 
    /// no - when no changes
    /// """
    /// </summary>
    enum  AddressChanged
    { 
        /// <summary>
        /// yes means the path and query were replaced by the default.
        /// </summary>
        yes, 
        no 
    }
}
