/*
 * Dialog for viewing and changing the server address. On load it enables editing only for
 * administrators, fills autocomplete from the address history and shows either the configured
 * address or one passed to the constructor. The OK button runs the same set, check and apply
 * sequence as the console, but asks the user instead of reading flags, then offers a receiver
 * restart, records the address and exits the application. Error callbacks from the logic objects
 * are moved onto the UI thread and shown beside the text box.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using MerchServerConnector.Properties;
using MerchServerConnector.Logic;

namespace MerchServerConnector.WinForms
{
    public partial class MerchSrvConnForm : Form
    {
        string _newAddrString;
        MerchServerAddr _addr;
        ServerAddrHistory _addrHistory;

        /// <summary>
        /// Chooses at load time between the configured address and _newAddrString; each constructor
        /// sets it together with that string.
        /// </summary>
        bool _loadAddrFromConfig = true;

        public MerchSrvConnForm()
        {
            InitializeComponent();
            _newAddrString = null;
            _loadAddrFromConfig = true;
        }
        public MerchSrvConnForm(string newAddr)
        {
            InitializeComponent();
            _newAddrString = newAddr;
            _loadAddrFromConfig = false;
        }

        private void MerchSrvConnForm_Load(object sender, EventArgs e)
        {
            this.Text = Properties.Resources.title_AppTitle;
            
            SwitchUserContext();
            
            // Both objects report through ErrorHandler, so problems during loading show in the
            // error area of the form.
            _addr = new MerchServerAddr(new Logic.Action<string, string>(ErrorHandler));
            _addrHistory = new ServerAddrHistory(new Logic.Action<string, string>(ErrorHandler));
            
            ReadHistoricAddresses();
            
            if (_loadAddrFromConfig) _tbxMerchSrvAddr.Text = _addr.AddressInConfig;
            else _tbxMerchSrvAddr.Text = _newAddrString;
        }

        
        private void ClearError() {

            // May be called from a worker thread; the call is re-sent to the UI thread and returns
            // here, because controls must only be touched on the thread that created them.
            if (InvokeRequired)
            {
                Func func = new Func(ClearError);
                Invoke(func);
                return;
            }
  
            // An empty string removes the error icon from the text box.
            _errorProviderAddr.SetError(_tbxMerchSrvAddr, "");
            _rtbxErrorDesc.Visible = false;
            _rtbxErrorDesc.Text = "";
        }

        private void _btOk_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            ClearError();

            // Restart, history and exit happen only after a successful change; on failure the
            // dialog stays open with the error shown.
            if (ChangeServerAddress() == AddressChanged.yes) {

                TryRestartingReceiver();
                // The text box now holds the address as applied, because ChangeServerAddress wrote
                // AddressModified into it; a cleared address is empty and so is not recorded.
                AddAddressToHistory(_tbxMerchSrvAddr.Text);
                // Reloads the history so the autocomplete list includes the new entry.
                ReadHistoricAddresses();
                System.Windows.Forms.Application.Exit(); // moot point since 1. the receiver should be started by Setup Pckg 2. there is not a proper way to check if it is running(and restart is possible) -> thus exit

            }

            this.Cursor = Cursors.Default;
        }

        private void _btCancel_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.Exit();
        }

        private void UpdateTextBox(string addr) {
            if (InvokeRequired)
            {
                System.Action<string> action = new System.Action<string>(UpdateTextBox);
                Invoke(action, addr);
                return;
            }
            _tbxMerchSrvAddr.Text = addr;
        }

        void ErrorHandler(string message, string description)
        {
            if (InvokeRequired)
            {
                Logic.Action<string, string> action = new Logic.Action<string, string>(ErrorHandler);
                Invoke(action, message, description);
                return;
            }

            _errorProviderAddr.SetError(_tbxMerchSrvAddr, message);
            _rtbxErrorDesc.Text = description;
            _rtbxErrorDesc.Visible = true;
        }

        AddressChanged ChangeServerAddress() {

            AddressChanged ret = AddressChanged.no;

            // An empty box means clearing the address, with no validation.
            if (_tbxMerchSrvAddr.Text == "")
            {
                if (_addr.SetEmptyAddress()) ret = AddressChanged.yes;
            }
            else
            {

                UriCheckResult valAttempt = _addr.SetAddress(_tbxMerchSrvAddr.Text);

                if (valAttempt == UriCheckResult.WrongFormat) return ret;

                // Declining to use a non-HTTPS address cancels the change and returns no.
                if (valAttempt == UriCheckResult.NotHTTPS && !AgreeOnHTTPS()) return ret;

                // Unlike the console, the server is always probed here; an unreachable server can
                // still be accepted, and declining returns no.
                if (!_addr.CheckServerConnection() && !AgreeOnServerUnavail()) return ret;

                // The user is asked only when the path and query fail verification; answering no
                // keeps the typed path.
                if (!_addr.VerifyPathAndQuery() && AgreeOnDefaultPathNQuery()) _addr.ChangePathNQueryToDefault();

                if (_addr.ApplyChange()) {

                    // Shows the address as it was applied, which may differ from what was typed,
                    // and clears any error left by the checks.
                    UpdateTextBox(_addr.AddressModified);
                    ClearError();

                    ret = AddressChanged.yes;
                }
            }

            return ret;
        }

        private bool AgreeOnHTTPS() { // notify of lack of HTTPS and ask for confirmation
            return DialogHelper(Properties.Resources.message_NotHTTPSAddress + Properties.Resources.quest_ApplyChange, Properties.Resources.title_MerchSrvAddr);
        }

        private bool AgreeOnServerUnavail() { // notify of unavailablity of Server and ask for confirmation
            return DialogHelper(Properties.Resources.title_AddrValid_NoServer + Properties.Resources.quest_ApplyChange, Properties.Resources.title_MerchSrvAddr);
        }

        private bool AgreeOnDefaultPathNQuery() { // notify of lack of proper Path and Query string and ask for confirmation
            return DialogHelper(Properties.Resources.quest_PathNQuery + ReceiverConfigFactory.DefaultPathAndQuery + Properties.Resources.quest_QuestionMark, Properties.Resources.title_MerchSrvAddr);
        }

        private bool DialogHelper(string message, string title)
        {
            bool ret = false;

            System.Windows.Forms.DialogResult result = MessageBox.Show(message, title, MessageBoxButtons.YesNo);

            // Only Yes counts as agreement; No returns false.
            if (result == System.Windows.Forms.DialogResult.Yes) ret = true;

            return ret;
        }

        private void SwitchUserContext() {
            
            // Non-administrators can still read the address and close the dialog, but OK and the
            // text box are disabled and a note explains why.
            if (UserRoleCheck.IsAnAdministrator()) {
                _btOk.Enabled = true;
                _tbxMerchSrvAddr.Enabled = true;
                _lbAdminNote.Visible = false;
            }
            else {
                _btOk.Enabled = false;
                _tbxMerchSrvAddr.Enabled = false;
                _lbAdminNote.Visible = true;
            }
        }

        private void TryRestartingReceiver()
        {
            ReceiverRestarter restarter = new ReceiverRestarter(new Logic.Action<string, string>(ErrorHandler));

            // The user is asked only when a receiver is found running; otherwise nothing is
            // restarted.
            if (restarter.IsReceiverRunning())
            {

                DialogResult response = MessageBox.Show(Properties.Resources.title_ReconnectReceiver, Properties.Resources.title_ReceiverRestartHeader, MessageBoxButtons.YesNo);

                if (response == DialogResult.Yes)
                {
                    restarter.LaunchRestart();
                }
            }

        }

        private void ReadHistoricAddresses(){

            AutoCompleteStringCollection addrHistColl = new AutoCompleteStringCollection();

            string[] addresses = _addrHistory.GetAddrHistory();
            
            // When no history is returned, the previous autocomplete list is left as it is.
            if (addresses != null)
            {
                
                foreach (string addr in addresses)
                {
                    addrHistColl.Add(addr);
                }

                _tbxMerchSrvAddr.AutoCompleteCustomSource = addrHistColl;
            }
        }

        private void AddAddressToHistory(String addr)
        {
            if (addr != null && addr.Length > 0)
            {
                _addrHistory.AddAddressToHistory(addr);
            }
        }

        private void MerchSrvConnForm_Shown(object sender, EventArgs e)
        {
            // Focus on address text box
            this.ActiveControl = this._tbxMerchSrvAddr;
        }
    }
}
