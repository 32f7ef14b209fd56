/*
 * Settings dialog that shows the values held by Program and stores the user's folder, language,
 * startup and auto-update choices in the current user's registry. Saving first validates the
 * folder, then writes the values and reloads them through Program.LoadSettings. If the language
 * code changed, it offers a restart. Handler errors go to the error log instead of being shown.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace FastVideoConvertor
{
  public partial class frmSettings : Form
  {
    cErrorLog oErrorLog = new cErrorLog();
    public frmSettings()
    {
      InitializeComponent();

      oErrorLog.ClassName = "frmSettings";
      oErrorLog.DisableLogging = Program.DisableLogging;

      chkStartup.Text = string.Format(Properties.Resources.Settings_Startup, Application.ProductName);
      try
      {
        txtLocation.Text = Program.sLocation;
        // The combo shows each dictionary value and returns its key as SelectedValue, which
        // SaveSettings stores as the language.
        cmbLanguage.DataSource = new BindingSource(Program.oLanguageDict, null);
        cmbLanguage.DisplayMember = "Value";
        cmbLanguage.ValueMember = "Key";
        // English is shown unless the stored language code is a known key.
        cmbLanguage.Text = "English";
        if (!string.IsNullOrEmpty(Program.sLanguageCode))
          if (Program.oLanguageDict.ContainsKey(Program.sLanguageCode))
            cmbLanguage.Text = Program.oLanguageDict[Program.sLanguageCode];
        chkStartup.Checked = Program.bLaunchAtStartup;
        chkUpdateAutomaticaly.Checked = Program.bAutoUpdate;
        lblLangLabel.Text = Properties.Resources.Settings_lblLangLabel;
      }
      catch (Exception e)
      {
        oErrorLog.Write("frmSettings", e.Message);
      }
    }

    private void btnBrowse_Click(object sender, EventArgs e)
    {
      try
      {
        // The dialog opens at the current folder, or at the user's documents folder when none is
        // set. Cancelling leaves the text unchanged.
        if (!string.IsNullOrEmpty(txtLocation.Text))
        {
          folderBrowserDialog1.SelectedPath = txtLocation.Text;
        }
        else
          folderBrowserDialog1.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        folderBrowserDialog1.ShowNewFolderButton = true;
        folderBrowserDialog1.Description = Properties.Resources.Settings_SelectLocation;
        DialogResult dr = folderBrowserDialog1.ShowDialog(this);
        if (dr == DialogResult.OK)
        {
          txtLocation.Text = folderBrowserDialog1.SelectedPath;
        }
      }
      catch (Exception ex)
      {
        oErrorLog.Write("btnBrowse_Click", ex.Message);
      }
    }

    private bool SaveSettings()
    {
      bool saved = false;

      // Values go under HKCU\Software\<company>\<product>, created if absent. The Run key holds
      // the launch-at-startup entry.
      RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software", true);
      RegistryKey runKey = null, subKey = null;
      try
      {
        if (softwareKey != null)
        {
          subKey = softwareKey.CreateSubKey(String.Format("{0}\\{1}", Program.sApplicationCompany, Program.sApplicationProduct));
          if (subKey != null)
          {
            subKey.SetValue("Location", txtLocation.Text);
            subKey.SetValue("Language", Convert.ToString(cmbLanguage.SelectedValue));
            subKey.SetValue("AutoUpdate", chkUpdateAutomaticaly.Checked);
            subKey.Close();
            subKey = null;
            runKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
            // A missing Run key is skipped and does not fail the save.
            if (runKey != null)
            {
              if (chkStartup.Checked)
              {
                runKey.SetValue(Program.sApplicationProductWithoutSpace, Application.ExecutablePath);
              }
              else
              {
                // Passing false avoids an exception when there is no entry to remove.
                runKey.DeleteValue(Program.sApplicationProductWithoutSpace, false);
              }
            }
            // Success means the product key was written; an exception before this point returns
            // false.
            saved = true;
          }
        }
      }
      catch (Exception ex)
      {
        oErrorLog.Write("SaveSettings", ex.Message);
      }
      finally
      {
        // Each key still open is closed here, whether or not an exception occurred.
        if (subKey != null)
        {
          subKey.Close();
          subKey = null;
        }
        if (softwareKey != null)
        {
          softwareKey.Close();
          softwareKey = null;
        }
        if (runKey != null)
        {
          runKey.Close();
          runKey = null;
        }
      }
      return saved;
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
      try
      {
        // An empty or missing folder blocks saving and keeps the dialog open.
        if (string.IsNullOrEmpty(txtLocation.Text))
        {
          MessageBox.Show(Properties.Resources.Settings_PleaseSelectLocation, Program.sApplicationName, MessageBoxButtons.OK);
          btnBrowse.Focus();
          return;
        }
        else if (!Directory.Exists(txtLocation.Text))
        {
          MessageBox.Show(Properties.Resources.Main_VerifyLocation, Program.sApplicationName, MessageBoxButtons.OK);
          return;
        }
        if (SaveSettings())
        {
          // Captured before reloading, so a change is visible once LoadSettings refreshes
          // Program's values.
          string oldLanguage = Program.sLanguageCode;
          Program.LoadSettings();
          Close();//close the settings window
          if (oldLanguage != Program.sLanguageCode)
          {
            if (MessageBox.Show(string.Format(Properties.Resources.Settings_RestartForLanguageChange, Program.sApplicationProduct),
              Program.sApplicationName,
              MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
              // Restart starts a new instance, and Exit then ends this process at once.
              System.Windows.Forms.Application.Restart();
              Environment.Exit(0);
            }
          }
        }
      }
      catch (Exception ex)
      {
        oErrorLog.Write("btnSave_Click", ex.Message);
      }
    }

    /// <summary>
    /// Closes without writing, so the registry keeps its previous values.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
      try
      {
        Close();//close the settings window
      }
      catch (Exception ex)
      {
        oErrorLog.Write("btnCancel_Click", ex.Message);
      }
    }

    private void lnkCheckForUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        // Opens the update window modally; any exception from it is ignored.
        new frmDownload().ShowDialog(this);
      }
      catch (Exception)
      {
      }
    }
  }
}
