namespace FastVideoConvertor
{
  partial class frmSettings
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettings));
      this.txtLocation = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.btnBrowse = new System.Windows.Forms.Button();
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      this.btnSave = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.panel2 = new System.Windows.Forms.Panel();
      this.lnkCheckForUpdate = new System.Windows.Forms.LinkLabel();
      this.chkStartup = new System.Windows.Forms.CheckBox();
      this.cmbLanguage = new System.Windows.Forms.ComboBox();
      this.lblLangLabel = new System.Windows.Forms.Label();
      this.chkUpdateAutomaticaly = new System.Windows.Forms.CheckBox();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // txtLocation
      // 
      this.txtLocation.BackColor = System.Drawing.Color.White;
      resources.ApplyResources(this.txtLocation, "txtLocation");
      this.txtLocation.Name = "txtLocation";
      this.txtLocation.ReadOnly = true;
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // btnBrowse
      // 
      resources.ApplyResources(this.btnBrowse, "btnBrowse");
      this.btnBrowse.Name = "btnBrowse";
      this.btnBrowse.UseVisualStyleBackColor = true;
      this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
      // 
      // btnSave
      // 
      resources.ApplyResources(this.btnSave, "btnSave");
      this.btnSave.Name = "btnSave";
      this.btnSave.UseVisualStyleBackColor = true;
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // panel2
      // 
      this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panel2.Controls.Add(this.lnkCheckForUpdate);
      this.panel2.Controls.Add(this.btnCancel);
      this.panel2.Controls.Add(this.btnSave);
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Name = "panel2";
      // 
      // lnkCheckForUpdate
      // 
      resources.ApplyResources(this.lnkCheckForUpdate, "lnkCheckForUpdate");
      this.lnkCheckForUpdate.Name = "lnkCheckForUpdate";
      this.lnkCheckForUpdate.TabStop = true;
      this.lnkCheckForUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCheckForUpdate_LinkClicked);
      // 
      // chkStartup
      // 
      resources.ApplyResources(this.chkStartup, "chkStartup");
      this.chkStartup.Name = "chkStartup";
      this.chkStartup.UseVisualStyleBackColor = true;
      // 
      // cmbLanguage
      // 
      this.cmbLanguage.FormattingEnabled = true;
      resources.ApplyResources(this.cmbLanguage, "cmbLanguage");
      this.cmbLanguage.Name = "cmbLanguage";
      // 
      // lblLangLabel
      // 
      resources.ApplyResources(this.lblLangLabel, "lblLangLabel");
      this.lblLangLabel.Name = "lblLangLabel";
      // 
      // chkUpdateAutomaticaly
      // 
      resources.ApplyResources(this.chkUpdateAutomaticaly, "chkUpdateAutomaticaly");
      this.chkUpdateAutomaticaly.Checked = true;
      this.chkUpdateAutomaticaly.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkUpdateAutomaticaly.Name = "chkUpdateAutomaticaly";
      this.chkUpdateAutomaticaly.UseVisualStyleBackColor = true;
      // 
      // frmSettings
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.chkUpdateAutomaticaly);
      this.Controls.Add(this.cmbLanguage);
      this.Controls.Add(this.lblLangLabel);
      this.Controls.Add(this.chkStartup);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.btnBrowse);
      this.Controls.Add(this.txtLocation);
      this.Controls.Add(this.label4);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmSettings";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.TextBox txtLocation;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Button btnBrowse;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.CheckBox chkStartup;
    private System.Windows.Forms.LinkLabel lnkCheckForUpdate;
    private System.Windows.Forms.ComboBox cmbLanguage;
    private System.Windows.Forms.Label lblLangLabel;
    private System.Windows.Forms.CheckBox chkUpdateAutomaticaly;
  }
}
