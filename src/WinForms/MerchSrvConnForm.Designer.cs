namespace MerchServerConnector.WinForms
{
    partial class MerchSrvConnForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MerchSrvConnForm));
            this._lbServAddr = new System.Windows.Forms.Label();
            this._tbxMerchSrvAddr = new System.Windows.Forms.TextBox();
            this._btCancel = new System.Windows.Forms.Button();
            this._btOk = new System.Windows.Forms.Button();
            this._errorProviderAddr = new System.Windows.Forms.ErrorProvider(this.components);
            this._lbAdminNote = new System.Windows.Forms.Label();
            this._rtbxErrorDesc = new System.Windows.Forms.RichTextBox();
            ((System.ComponentModel.ISupportInitialize)(this._errorProviderAddr)).BeginInit();
            this.SuspendLayout();
            // 
            // _lbServAddr
            // 
            resources.ApplyResources(this._lbServAddr, "_lbServAddr");
            this._lbServAddr.Name = "_lbServAddr";
            // 
            // _tbxMerchSrvAddr
            // 
            resources.ApplyResources(this._tbxMerchSrvAddr, "_tbxMerchSrvAddr");
            this._tbxMerchSrvAddr.Name = "_tbxMerchSrvAddr";
            this._tbxMerchSrvAddr.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this._tbxMerchSrvAddr.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            // 
            // _btCancel
            // 
            this._btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._btCancel, "_btCancel");
            this._btCancel.Name = "_btCancel";
            this._btCancel.Text = Properties.Resources.title_Close;
            this._btCancel.UseVisualStyleBackColor = true;
            this._btCancel.Click += new System.EventHandler(this._btCancel_Click);
            // 
            // _btOk
            // 
            resources.ApplyResources(this._btOk, "_btOk");
            this._btOk.Name = "_btOk";
            this._btOk.Text = Properties.Resources.title_Change;
            this._btOk.UseVisualStyleBackColor = true;
            this._btOk.Click += new System.EventHandler(this._btOk_Click);
            // 
            // _errorProviderAddr
            // 
            this._errorProviderAddr.ContainerControl = this;
            // 
            // _lbAdminNote
            // 
            this._lbAdminNote.ForeColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this._lbAdminNote, "_lbAdminNote");
            this._lbAdminNote.Name = "_lbAdminNote";
            // 
            // _rtbxErrorDesc
            // 
            this._rtbxErrorDesc.BackColor = System.Drawing.SystemColors.Control;
            this._rtbxErrorDesc.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._rtbxErrorDesc.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._rtbxErrorDesc.DetectUrls = false;
            this._rtbxErrorDesc.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this._rtbxErrorDesc, "_rtbxErrorDesc");
            this._rtbxErrorDesc.Name = "_rtbxErrorDesc";
            this._rtbxErrorDesc.ReadOnly = true;
            this._rtbxErrorDesc.TabStop = false;
            // 
            // MerchSrvConnForm
            // 
            this.AcceptButton = this._btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btCancel;
            this.Controls.Add(this._rtbxErrorDesc);
            this.Controls.Add(this._lbAdminNote);
            this.Controls.Add(this._btOk);
            this.Controls.Add(this._btCancel);
            this.Controls.Add(this._tbxMerchSrvAddr);
            this.Controls.Add(this._lbServAddr);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MerchSrvConnForm";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MerchSrvConnForm_Load);
            this.Shown += new System.EventHandler(this.MerchSrvConnForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this._errorProviderAddr)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _lbServAddr;
        private System.Windows.Forms.TextBox _tbxMerchSrvAddr;
        private System.Windows.Forms.Button _btCancel;
        private System.Windows.Forms.Button _btOk;
        private System.Windows.Forms.ErrorProvider _errorProviderAddr;
        private System.Windows.Forms.Label _lbAdminNote;
        private System.Windows.Forms.RichTextBox _rtbxErrorDesc;
    }
}
