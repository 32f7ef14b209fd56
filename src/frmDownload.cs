/*
 * Shows a dialog that downloads update or required files and then hands them to an elevated copy
 * of the program. Loading enables timer1, whose single tick (re-armed by Retry) chooses one of
 * three modes: CheckFFmpeg, bAutoUpdate or an interactive update check. The tick fills
 * m_DownloadItems with DataRows and starts DownloadFile on its own thread. DownloadFile fetches
 * each row with a new cFileDownloader and blocks on oEvent until a downloader handler sets it. It
 * then relaunches the executable with a takeaction argument and closes the form. The handlers run
 * on the downloader's thread and update controls through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace FastVideoConvertor
{
    public partial class frmDownload : System.Windows.Forms.Form
    {
        public frmDownload()
        {
            // Add any constructor code after InitializeComponent() call
            InitializeComponent();
            // Field initializers run before this body, so oErrorLog already exists when its class
            // name and logging switch are set here.
            oErrorLog.ClassName = "frmDownload";
            oErrorLog.DisableLogging = Program.DisableLogging;
            m_DownloadItems = new List<DataRow>();
        }

        private cErrorLog oErrorLog = new cErrorLog();

        /// <summary>
        /// DownloadFile needs rows with url, filename, title and action columns. The list is
        /// cleared and refilled on every timer tick.
        /// </summary>
        private List<DataRow> m_DownloadItems;

        private bool m_CheckFFmpeg;
        public bool CheckFFmpeg
        {
            get { return m_CheckFFmpeg; }
            set { m_CheckFFmpeg = value; }
        }

        /// <summary>
        /// Consulted only when CheckFFmpeg is false. The caller must set oUpdateItemRow before the
        /// first tick, because that row is downloaded without any update check.
        /// </summary>
        public bool bAutoUpdate;

        public DataRow oUpdateItemRow;

        private delegate void delUpdateText(string sText);
        private delegate void delUpdateValue(int nValue);

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-invokes itself through
        /// Control.Invoke, which waits until the label is updated, and then returns. On the UI
        /// thread DoEvents repaints at once.
        /// </summary>
        private void UpdateText(string sText)
        {
            try
            {
                if (this.lblStatus.InvokeRequired)
                {
                    delUpdateText _delegate_ = new delUpdateText(UpdateText);
                    this.lblStatus.Invoke(_delegate_, new object[] { sText });
                    return;
                }

                lblStatus.Text = sText;
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("UpdateText", ex.Message);
            }
        }

        /// <summary>
        /// Uses the same marshalling pattern as UpdateText, for the label that shows the current
        /// file's title.
        /// </summary>
        private void UpdateFileName(string sText)
        {
            try
            {
                if (this.lblFileName.InvokeRequired)
                {
                    delUpdateText _delegate_ = new delUpdateText(UpdateFileName);
                    this.lblFileName.Invoke(_delegate_, new object[] { sText });
                    return;
                }

                lblFileName.Text = sText;
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("UpdateFileName", ex.Message);
            }
        }

        /// <summary>
        /// Created unsignalled before each download thread starts. The Complete, Cancelled and
        /// DownloadError handlers set it to release the WaitOne in DownloadFile.
        /// </summary>
        private ManualResetEvent oEvent;

        /// <summary>
        /// Runs on the downloader's worker thread. The message is marshalled to the label before
        /// oEvent releases the waiting download loop.
        /// </summary>
        private void oFileDownloader_DownloadError(object sender, Exception oEx)
        {
            try
            {
                UpdateText(string.Format("Status : Error - {0}", oEx.Message));
                oEvent.Set();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oFileDownloader_DownloadError", ex.Message);
            }
        }

        /// <summary>
        /// progressBar1.Maximum is set to 100 before any download starts, so the percentages from
        /// ProgressChanged fall inside its range.
        /// </summary>
        private void UpdateValue(int nValue)
        {
            try
            {
                if (this.progressBar1.InvokeRequired)
                {
                    delUpdateValue _delegate_ = new delUpdateValue(UpdateValue);
                    this.progressBar1.Invoke(_delegate_, new object[] { nValue });
                    return;
                }

                progressBar1.Value = nValue;
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("UpdateValue", ex.Message);
            }
        }

        private void oFileDownloader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                UpdateValue(e.Progress);
                UpdateText(string.Format("Status : {0}% downloaded", e.Progress));
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oFileDownloader_ProgressChanged", ex.Message);
            }
        }

        private void oFileDownloader_DownloadStarted(object sender, string sTitle, string sImagePath)
        {

        }

        /// <summary>
        /// Forces the bar to 100 even when the last progress report was lower, for example when the
        /// size was unknown and every report was 0.
        /// </summary>
        private void oFileDownloader_Complete(object sender, EventArgs e)
        {
            try
            {
                UpdateValue(100);
                UpdateText("Status : Download Complete.");
                oEvent.Set();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oFileDownloader_Complete", ex.Message);
            }
        }

        private void oFileDownloader_Cancelled(object sender, EventArgs e)
        {
            try
            {
                UpdateText("Status : Download Cancelled.");
                oEvent.Set();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oFileDownloader_Cancelled", ex.Message);
            }
        }

        /// <summary>
        /// Moving the work to the first timer tick lets the form appear before the update check
        /// runs on the UI thread.
        /// </summary>
        private void frmDownload_Load(object sender, EventArgs e)
        {
            try
            {
                timer1.Enabled = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("frmDownload_Load", ex.Message);
            }
        }

        /// <summary>
        /// Check for updates and start downloading the required files
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabling the timer first means each arming gives exactly one pass. Retry
                // re-enables it for another pass.
                timer1.Enabled = false;
                btnClose.Enabled = false;
                btnRetry.Enabled = false;
                bError = false;
                string sMessage = string.Empty;

                if (m_CheckFFmpeg)
                {
                    m_DownloadItems.Clear();
                    // CheckForUpdate reports failure through its return value and sMessage. The
                    // message is then shown in the status panel and Retry is offered.
                    if (Program.CheckForUpdate(out sMessage))
                    {
                        panel3.Visible = false;
                        //update applicaiton
                        DataRow[] arrDataRow;
                        if (Program.dtUpdates.Rows.Count > 0)
                        {
                            // Only the first row whose type column equals 1 is queued. If no row
                            // matches, the list stays empty and DownloadFile enables Close and
                            // Retry.
                            arrDataRow = Program.dtUpdates.Select("type=1");
                            if (arrDataRow.Length > 0)
                            {
                                m_DownloadItems.Add(arrDataRow[0]);
                            }
                        }

                        // A fresh event is assigned before the thread starts, so DownloadFile
                        // never waits on an event left over from an earlier run.
                        oEvent = new ManualResetEvent(false);
                        progressBar1.Maximum = 100;
                        // The download loop blocks on oEvent, so it needs its own thread. Blocking
                        // the UI thread instead would stall the Invoke calls the handlers depend
                        // on. This thread is not a background thread, so it keeps the process
                        // running until it ends.
                        Thread oThread = new Thread(new ThreadStart(DownloadFile));
                        oThread.Start();
                    }
                    else
                    {
                        lblUpdateText.Text = string.Format("Status : {0}", sMessage);
                        btnClose.Enabled = true;
                        btnRetry.Enabled = true;
                    }
                }
                else if (bAutoUpdate)
                {
                    m_DownloadItems.Clear();
                    panel3.Visible = false;
                    m_DownloadItems.Add(oUpdateItemRow);

                    oEvent = new ManualResetEvent(false);
                    progressBar1.Maximum = 100;
                    Thread oThread = new Thread(new ThreadStart(DownloadFile));
                    oThread.Start();
                }
                else
                {
                    m_DownloadItems.Clear();
                    if (Program.CheckForUpdate(out sMessage))
                    {
                        DataRow oDR = null;
                        //update applicaiton
                        if (Program.CheckUpdateVersion(out oDR))
                        {
                            if (MessageBox.Show(string.Format(Properties.Resources.Download_UpdateAvailable, Program.sApplicationName), 
                                Program.sApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                            {
                                panel3.Visible = false;
                                m_DownloadItems.Add(oDR);

                                oEvent = new ManualResetEvent(false);
                                progressBar1.Maximum = 100;
                                Thread oThread = new Thread(new ThreadStart(DownloadFile));
                                oThread.Start();
                            }
                            else
                            {
                                btnClose.Enabled = true;
                            }
                        }
                        else
                        {
                            lblUpdateText.Text = string.Format("Status : {0}", string.Format(Properties.Resources.Download_LatestVersion, Program.sApplicationName));
                            btnClose.Enabled = true;
                        }
                    }
                    else
                    {
                        lblUpdateText.Text = string.Format("Status : {0}", sMessage);
                        btnClose.Enabled = true;
                        btnRetry.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("timer1_Tick", ex.Message);
            }
        }

        private void DownloadFile()
        {
            try
            {
                if (m_DownloadItems.Count > 0)
                {
                    // This is the same per-user folder cErrorLog writes to, so downloaded files
                    // sit next to ErrorLog.txt.
                    string sSaveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Program.sApplicationProductWithoutSpace);
                    Directory.CreateDirectory(sSaveFolder);

                    string sParam = string.Empty;

                    foreach (DataRow oDataRow in m_DownloadItems)
                    {
                        string sDownloadUrl = Convert.ToString(oDataRow["url"]);
                        string sFileName = Convert.ToString(oDataRow["filename"]);
                        string sSaveFile = Path.Combine(sSaveFolder, sFileName);
                        string sTitle = Convert.ToString(oDataRow["title"]);
                        string sAction = Convert.ToString(oDataRow["action"]);
                        // sParam collects one filename*action pair per row, joined by ?. For
                        // example, two rows give a.zip*x?b.zip*y.
                        if (!string.IsNullOrEmpty(sParam))
                        {
                            sParam += "?";
                        }
                        sParam += sFileName + "*" + sAction;

                        cFileDownloader oFileDownloader = new cFileDownloader();
                        oFileDownloader.DownloadUrl = sDownloadUrl;
                        oFileDownloader.FileName = sSaveFile;
                        oFileDownloader.Cancelled += new EventHandler(oFileDownloader_Cancelled);
                        oFileDownloader.Complete += new EventHandler(oFileDownloader_Complete);
                        oFileDownloader.DownloadStarted += new cFileDownloader.delDownloadStarted(oFileDownloader_DownloadStarted);
                        oFileDownloader.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(oFileDownloader_ProgressChanged);
                        oFileDownloader.DownloadError += new cFileDownloader.delDownloadError(oFileDownloader_DownloadError);
                        oFileDownloader.Resume = false;
                        // An existing file with this name makes the downloader resume from its
                        // length instead of starting over. A server that ignores the range
                        // overwrites the file.
                        if (File.Exists(sSaveFile))
                        {
                            oFileDownloader.Resume = true;
                        }
                        oFileDownloader.UseProxy = Program.bUseProxy;
                        oFileDownloader.Address = Program.sAddress;
                        oFileDownloader.Port = Program.nPort;
                        oFileDownloader.DownloadState = enumDownloadState.Downloading;

                        UpdateValue(0);
                        UpdateFileName(string.Format("Currently Downloading :  {0}", sTitle));
                        Application.DoEvents();

                        oFileDownloader.Start();

                        // Blocks until a handler sets oEvent. ErrorOccured and Stopped (cancel)
                        // end the loop so later rows are not downloaded. Paused is not treated as
                        // a failure.
                        oEvent.WaitOne();
                        if ((oFileDownloader.DownloadState == enumDownloadState.ErrorOccured) ||
                            (oFileDownloader.DownloadState == enumDownloadState.Stopped))
                        {
                            bError = true;
                        }
                        if (bError)
                        {
                            break;
                        }
                    }

                    if (!bError)
                    {
                        // The pair list is encoded as UTF-8 and then as Base64, so the ?, * and
                        // spaces in file names travel as one command-line token after the word
                        // takeaction.
                        byte[] arrBytes = Encoding.UTF8.GetBytes(sParam);
                        sParam = Convert.ToBase64String(arrBytes);
                        sParam = "takeaction " + sParam;

                        ProcessStartInfo oProcessStartInfo = new ProcessStartInfo(Application.ExecutablePath);
                        // With UseShellExecute true, the runas verb asks Windows to start this
                        // same executable with elevation. Declining the elevation prompt makes
                        // Start throw, and the catch below reports that.
                        oProcessStartInfo.Verb = "runas";
                        oProcessStartInfo.Arguments = sParam;
                        oProcessStartInfo.CreateNoWindow = true;
                        oProcessStartInfo.ErrorDialog = false;
                        oProcessStartInfo.UseShellExecute = true;

                        System.Diagnostics.Process oProcess = new System.Diagnostics.Process();
                        oProcess.StartInfo = oProcessStartInfo;
                        oProcess.EnableRaisingEvents = true;

                        oProcess.Start();
                        // The download thread waits for the elevated process to exit and only then
                        // closes the form.
                        oProcess.WaitForExit();
                        oProcess.Dispose();
                        CloseForm();
                    }
                    else
                    {
                        EnableDisableBtn(btnClose, true);
                        if (bError)
                        {
                            EnableDisableBtn(btnRetry, true);
                        }
                    }
                }
                else
                {
                    // The list holds nothing to download (no ffmpeg entry): Close and Retry again.
                    EnableDisableBtn(btnClose, true);
                    EnableDisableBtn(btnRetry, true);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed launch of the elevated process, is logged, shown
                // in the status label, and leaves Close and Retry enabled.
                oErrorLog.Write("DownloadFile", ex.Message);
                UpdateText("Status : " + ex.Message);
                bError = true;
                EnableDisableBtn(btnClose, true);
                if (bError)
                {
                    EnableDisableBtn(btnRetry, true);
                }
            }
        }

        private delegate void delCloseForm();
        /// <summary>
        /// Close must run on the UI thread, so a call from the download thread is redirected
        /// through Invoke.
        /// </summary>
        private void CloseForm()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new delCloseForm(CloseForm));
                return;
            }

            this.Close();
        }

        private delegate void delEnableDisableBtn(Button btn, bool bState);
        /// <summary>
        /// Marshals the Enabled change to the button's thread. The download thread calls it at the
        /// end of every run, and unlike the label updaters it has no try/catch of its own.
        /// </summary>
        private void EnableDisableBtn(Button btn, bool bState)
        {
            if (btn.InvokeRequired)
            {
                btn.Invoke(new delEnableDisableBtn(EnableDisableBtn), new object[] { btn, bState });
            }
            else
            {
                btn.Enabled = bState;
            }
        }

        /// <summary>
        /// Reset at the start of each tick and set by DownloadFile when a row fails. Its value
        /// decides between launching the elevated process and offering Retry.
        /// </summary>
        private bool bError;

        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnClose_Click", ex.Message);
            }
        }

        private void btnRetry_Click(object sender, EventArgs e)
        {
            try
            {
                // Re-arming the timer reruns the whole tick, including the update check, and
                // rebuilds the download list from scratch.
                timer1.Enabled = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnRetry_Click", ex.Message);
            }
        }
    }
}
