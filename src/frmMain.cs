/*
 * Main window. The user picks a file, a format and a size, and Convert builds a cVideoConvertor
 * from those choices, the encoder path beside the executable and the saved output folder from
 * Program. Progress and exit events from the convertor may arrive off the UI thread, so each
 * handler marshals onto it before touching controls. Convert stays disabled from the start of a
 * run until the exit event re-enables it, and Stop only raises the current convertor's Cancel
 * flag, leaving the ending to that exit event.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace FastVideoConvertor
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        public frmMain()
        {
            InitializeComponent();
            oErrorLog.ClassName = "frmMain";
            oErrorLog.DisableLogging = Program.DisableLogging;
            // The combo box holds the enum values themselves, so SelectedItem casts straight back
            // to eConversonFormat when a run starts.
            cmbFormat.DataSource = Enum.GetValues(typeof(eConversonFormat));
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this log already exists when the
        /// constructor sets its class name.
        /// </summary>
        private cErrorLog oErrorLog = new cErrorLog();

        private cVideoConvertor oVideoConvertor;

        private delegate void delProgressChanged(ProgressEventArgs oProgressEventArgs);
        private delegate void delProcessExited();

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                openFileDialog1.Title = Properties.Resources.Converter_SelectFiles;
                if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
                {
                    txtFile.Text = openFileDialog1.FileName;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnBrowse_Click", ex.Message);
            }
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtFile.Text))
                {
                    // An empty path returns here before any convertor is created, so the button
                    // stays enabled.
                    MessageBox.Show(Properties.Resources.Converter_SelectFiles, Program.sApplicationName, MessageBoxButtons.OK);
                    return;
                }

                // Each run gets a fresh convertor; the field keeps the latest one so that Stop
                // reaches the run in progress.
                oVideoConvertor = new cVideoConvertor();
                oVideoConvertor.FFMpegPath = Path.Combine(Application.StartupPath, "ffmpeg.exe");
                oVideoConvertor.SelectedFileFullPath = txtFile.Text;
                oVideoConvertor.DestinationPath = Program.sLocation;
                oVideoConvertor.SelectedConversionFormat = (eConversonFormat)cmbFormat.SelectedItem;
                oVideoConvertor.DoNotChangeFormat = chkKeepFormat.Checked;
                oVideoConvertor.SelectedResolution = txtResolution.Text;
                oVideoConvertor.DoNotChangeResolution = chkKeepSize.Checked;
                oVideoConvertor.ProgressChanged += new cVideoConvertor.delProgressChanged(oVideoConvertor_ProgressChanged);
                oVideoConvertor.ProcessExited += new cVideoConvertor.delProcessExited(oVideoConvertor_ProcessExited);

                progressBar1.Value = 0;
                lblStatus.Text = string.Empty;
                // Disabled before starting so a second click cannot start another run; only
                // EnableConvert, through ProcessExited, turns it back on. If StartVideoConversion
                // throws, the catch only logs and the button stays disabled.
                btnConvert.Enabled = false;
                oVideoConvertor.StartVideoConversion();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnConvert_Click", ex.Message);
            }
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            if (oVideoConvertor != null)
            {
                // Before any run has started, the click does nothing.
                oVideoConvertor.Cancel = true;
            }
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            try
            {
                using (frmSettings ofrmSettings = new frmSettings())
                {
                    ofrmSettings.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnSettings_Click", ex.Message);
            }
        }

        private void oVideoConvertor_ProgressChanged(object sender, ProgressEventArgs oProgressEventArgs)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // Invoke blocks the raising thread until the UI thread has applied the report.
                    this.Invoke(new delProgressChanged(UpdateProgress), new object[] { oProgressEventArgs });
                    return;
                }
                UpdateProgress(oProgressEventArgs);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoConvertor_ProgressChanged", ex.Message);
            }
        }

        private void UpdateProgress(ProgressEventArgs oProgressEventArgs)
        {
            // Clamped to the bar's 0 to 100 range, so a report of 120 shows 100 and -5 shows 0,
            // while the status text below still shows the raw number.
            progressBar1.Value = Math.Min(Math.Max(oProgressEventArgs.Progress, 0), 100);
            if (oProgressEventArgs.ProgressState == eProgressState.eCompleted)
            {
                lblStatus.Text = Properties.Resources.Main_StatusDownloadCompleted;
            }
            else if (oProgressEventArgs.ProgressState == eProgressState.eProgress)
            {
                lblStatus.Text = string.Format(Properties.Resources.Main_StatusDownloadProgress, oProgressEventArgs.Progress);
            }
            else
            {
                // Any other state, such as stopped or error, shows the convertor's own ErrorText.
                lblStatus.Text = oProgressEventArgs.ErrorText;
            }
        }

        private void oVideoConvertor_ProcessExited(object sender)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new delProcessExited(EnableConvert));
                    return;
                }
                EnableConvert();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoConvertor_ProcessExited", ex.Message);
            }
        }

        private void EnableConvert()
        {
            btnConvert.Enabled = true;
        }
    }
}
