/*
 * Converts one media file by running the executable at FFMpegPath twice on a worker thread. Once
 * the caller has set the properties and called StartVideoConversion, ConvertVideo chooses an
 * argument template and output extension. It runs a blocking probe whose standard error yields the
 * source duration and frame size, then starts the encoder and reads its standard error
 * asynchronously. Each time= line becomes a percentage of the probed duration and is raised as
 * ProgressChanged. The encoder's exit handler raises the final state and clears bProcessRunning,
 * which ends the worker's polling loop and leads to ProcessExited; Cancel is acted on in that
 * loop.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;


namespace FastVideoConvertor
{
    public class cVideoConvertor
    {
        #region Delegates
        public delegate void delProgressChanged(object sender, ProgressEventArgs oProgressEventArgs);
        public delegate void delProcessExited(object sender);
        #endregion

        #region Events

        /// <summary>
        /// Raised on the thread that delivers the encoder's output lines or its exit, not on the
        /// caller's thread.
        /// </summary>
        public event delProgressChanged ProgressChanged;
        public event delProcessExited ProcessExited;

        #endregion
        /// <summary>
        /// Set from another thread to stop a running conversion. The polling loop in ConvertVideo
        /// kills the encoder when it sees this, and the exit handler then reports eStopped instead
        /// of eError.
        /// </summary>
        private bool m_Cancel = false;
        public bool Cancel
        {
            get { return m_Cancel; }
            set { m_Cancel = value; }
        }

        #region properties
        private string m_Status = string.Empty;
        public string Status
        {
            set { m_Status = value; }
            get { return m_Status; }
        }
        private eProgressState m_ProgressState = eProgressState.eNone;
        public eProgressState ProgressState
        {
            set { m_ProgressState = value; }
            get { return m_ProgressState; }
        }

        private string m_UniqueID = string.Empty;
        public string UniqueID
        {
            get { return m_UniqueID; }
            set { m_UniqueID = value; }
        }

        private string m_SelectedResolution = string.Empty;
        public string SelectedResolution
        {
            get { return m_SelectedResolution; }
            set { m_SelectedResolution = value; }
        }

        private string m_DestinationPath = string.Empty;
        public string DestinationPath
        {
            get { return m_DestinationPath; }
            set { m_DestinationPath = value; }
        }

        private string m_SelectedFileFullPath = string.Empty;
        public string SelectedFileFullPath
        {
            get { return m_SelectedFileFullPath; }
            set { m_SelectedFileFullPath = value; }
        }

        private eConversonFormat m_SelectedConversionFormat;
        public eConversonFormat SelectedConversionFormat
        {
            get { return m_SelectedConversionFormat; }
            set { m_SelectedConversionFormat = value; }
        }

        private bool m_DoNotChangeResolution;
        public bool DoNotChangeResolution
        {
            get { return m_DoNotChangeResolution; }
            set { m_DoNotChangeResolution = value; }
        }

        private bool m_DoNotChangeFormat;
        public bool DoNotChangeFormat
        {
            get { return m_DoNotChangeFormat; }
            set { m_DoNotChangeFormat = value; }
        }

        private String m_FFMpegPath = string.Empty;
        public String FFMpegPath
        {
            get { return m_FFMpegPath; }
            set { m_FFMpegPath = value; }
        }
        #endregion

        /// <summary>
        /// Frame size from the first probe stream line that matched, such as 1280x720. It stays
        /// empty when none matched and is cleared at the start of each conversion.
        /// </summary>
        private string sVideoResolution = string.Empty;
        /// <summary>
        /// Source duration in whole seconds, parsed from the probe output. While it is 0, progress
        /// lines cannot change the percentage.
        /// </summary>
        private long m_VideoDuration = 0;
        /// <summary>
        /// Cleared by the Exited handler of either the probe or the encoder; the worker's polling
        /// loop waits on it.
        /// </summary>
        private bool bProcessRunning = false;

        /// <summary>
        /// Returns at once, because the conversion runs on a new thread. Every thread started here
        /// shares this instance's fields. A failure to start the thread is only logged.
        /// </summary>
        public void StartVideoConversion()
        {
            try
            {
                Thread oThread = new Thread(new ThreadStart(ConvertVideo));
                oThread.Start();
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("StartVideoConversion", oEx.Message, "cVideoConvertor");
            }
        }
        private void ConvertVideo()
        {
            try
            {
                // In the name template, {0} is later replaced by the destination path without
                // extension. In Params, {0} is the source, {1} the destination and {2} the frame
                // size.
                String Params = string.Empty;
                String sNewFileName = "{0}";

                if (!m_DoNotChangeFormat)
                {
                    switch (m_SelectedConversionFormat)
                    {
                        case eConversonFormat.eIphone:
                            sNewFileName += ".mp4";
                            Params = " -i \"{0}\" -s {2} -b 1000k -ab 64k -ar 22050 -r 30 -strict experimental -y \"{1}\"";
                            break;
                        case eConversonFormat.eAndroid:
                            sNewFileName += ".mp4";
                            Params = " -i \"{0}\" -s {2} -r 25 -b 500k -ar 22050 -ab 64k -strict experimental -y \"{1}\"";
                            break;
                        case eConversonFormat.e3gp:
                            sNewFileName += ".3gp";
                            Params = " -i \"{0}\" -s {2} -vcodec mpeg4 -ac 1 -ar 8000 -r 25 -strict experimental -y \"{1}\"";
                            break;
                        case eConversonFormat.ePSP:
                            sNewFileName += ".mp4";
                            Params = " -i \"{0}\" -s {2} -b 512000 -ar 24000 -ab 64000 -f psp -r 29 -strict experimental -y \"{1}\"";
                            break;
                        case eConversonFormat.eAVI:
                            sNewFileName += ".avi";
                            Params = " -i \"{0}\" -s {2} -f avi -q 1 -strict experimental -y \"{1}\"";
                            break;
                        case eConversonFormat.eMP3:
                            sNewFileName += ".mp3";
                            Params = " -i \"{0}\" -vn -ar 48000 -ab 256k -strict experimental -y \"{1}\"";
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Keeping the format empties the name template, so the source extension is
                    // reused below, and the video is encoded with libx264.
                    sNewFileName = string.Empty;
                    Params = " -i \"{0}\" -s {2} -vcodec libx264 -strict experimental -y \"{1}\"";
                }

                if (string.IsNullOrEmpty(sNewFileName))
                {
                    sNewFileName = "{0}" + Path.GetExtension(m_SelectedFileFullPath);
                }

                // With DestinationPath C:\out and source D:\in\clip.avi in the eIphone format,
                // sDestFilepath becomes C:\out\clip.mp4.
                String sDestPathWithoutExtension = Path.Combine(m_DestinationPath, Path.GetFileNameWithoutExtension(m_SelectedFileFullPath));

                String sDestFilepath = string.Format(sNewFileName, sDestPathWithoutExtension);

                // When the target already exists, the current time in the yyyy_MM_dd_HH_mm_ss_tttt
                // form is appended to the base name before the extension, so a different file is
                // written.
                if (File.Exists(sDestFilepath))
                {
                    sDestFilepath = string.Format(sNewFileName, sDestPathWithoutExtension + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_tttt"));
                }
                String sResolution = string.Empty;

                // The probe arguments name only the input, so the run serves to print the stream
                // description to standard error.
                String sParams = string.Format(" -i \"{0}\" -y", m_SelectedFileFullPath);

                bProcessRunning = true;
                sVideoResolution = string.Empty;

                // Blocks until the probe exits and fills sVideoResolution and m_VideoDuration.
                GetInformation(sParams);

                sResolution = m_SelectedResolution;

                if (m_DoNotChangeResolution)
                {
                    // The probed source size is used as the target. If the probe found none, as for a
                    // file without video, the frame size option is left out.
                    sResolution = sVideoResolution;
                    if (string.IsNullOrEmpty(sResolution))
                    {
                        Params = Params.Replace(" -s {2}", string.Empty);
                    }
                }

                // The probed source size goes to cResizeResolution together with the desired size,
                // and the result of GetProportionateRes replaces sResolution.
                cResizeResolution oResRatio = new cResizeResolution(sVideoResolution);

                // A size such as 640x480 splits into two parts. Any other shape, including an
                // empty string, leaves sResolution as it was. A part that is not a number throws,
                // which ends ConvertVideo in its catch without raising ProcessExited.
                String[] arRes = sResolution.Split(new String[] { "x" }, StringSplitOptions.None);

                if (arRes.Length == 2)
                {
                    oResRatio.DesiredVideoWidth = Convert.ToInt32(arRes[0]);
                    oResRatio.DesiredVideoHeight = Convert.ToInt32(arRes[1]);

                    sResolution = oResRatio.GetProportionateRes();
                }

                // Fills the template, giving for example -i "D:\in\clip.avi" -s <size> ... -y
                // "C:\out\clip.mp4". The -y option lets the encoder overwrite the output.
                String sConversionParams = string.Format(Params, m_SelectedFileFullPath, sDestFilepath, sResolution);

                // Set again because the probe's Exited handler has cleared the flag.
                bProcessRunning = true;

                // Starts the encoder and returns without waiting for it.
                StartVideoConversion(sConversionParams);

                // Polls every 100 ms. The loop ends when oProcess_Exited clears the flag, or at once
                // when the encoder did not start. A cancel kills the encoder, and its exit then
                // clears the flag. oProcess is nulled so Kill is not repeated.
                while (bProcessRunning)
                {
                    Thread.Sleep(100);
                    if (oProcess != null)
                    {
                        if (m_Cancel)
                        {
                            oProcess.Kill();
                            oProcess = null;
                        }
                    }
                }
                // Raised on this worker thread once the loop ends, including after a cancel or a
                // failed start.
                if (ProcessExited != null)
                {
                    ProcessExited(this);
                }
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("ConvertVideo", oEx.Message, "cVideoConvertor");
            }
        }
        /// <summary>
        /// Runs the probe synchronously. It reads standard error to the end, waits for exit, then
        /// passes each line to ProcessInformationData. Its Exited handler clears bProcessRunning.
        /// </summary>
        private void GetInformation(String sParams)
        {
            try
            {
                ProcessStartInfo oProccessInfo = new ProcessStartInfo(m_FFMpegPath);
                oProccessInfo.Arguments = sParams;
                oProccessInfo.CreateNoWindow = true;
                oProccessInfo.ErrorDialog = false;
                oProccessInfo.RedirectStandardError = true;
                oProccessInfo.UseShellExecute = false;

                Process oProcess = new Process();
                oProcess.StartInfo = oProccessInfo;
                oProcess.EnableRaisingEvents = true;
                oProcess.ErrorDataReceived += new DataReceivedEventHandler(oProcessInfo_ErrorDataReceived);
                oProcess.Exited += new EventHandler(oProcessInfo_Exited);
                oProcess.Start();


                // Reading to the end before WaitForExit keeps the child from blocking on a full
                // error pipe while this thread waits.
                String sOutput = oProcess.StandardError.ReadToEnd();
                oProcess.WaitForExit();
                oProcess.Dispose();

                foreach (String sLine in sOutput.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                {
                    ProcessInformationData(sLine);
                }
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("GetInformation", oEx.Message, "cVideoConvertor");
            }
        }
        void oProcessInfo_Exited(object sender, EventArgs e)
        {
            bProcessRunning = false;
        }
        /// <summary>
        /// Parses one lowercased probe line. A line such as duration: 00:01:30.50, start ... gives
        /// 00:01:30.50. Its part before the dot, 00:01:30, becomes 0*3600 + 1*60 + 30 = 90 seconds.
        /// </summary>
        private void ProcessInformationData(String sData)
        {
            try
            {
                if (!string.IsNullOrEmpty(sData))
                {
                    sData = sData.ToLower();
                    if (sData.Contains("duration:"))
                    {
                        String sPattern = @"duration:[ ]{0,}(.*?)," ;
                        Match oMatch = Regex.Match(sData, sPattern, RegexOptions.IgnoreCase);

                        if (oMatch != null)
                        {
                            if (!string.IsNullOrEmpty(oMatch.Value))
                            {
                                if (oMatch.Groups.Count > 1)
                                {
                                    String sValue = oMatch.Groups[1].Value;

                                    String[] arData = sValue.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                                    if (arData.Length > 0)
                                    {
                                        String[] arTime = arData[0].Split(new String[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                                        // A value with fewer than three time parts throws; the
                                        // catch logs it and the line is ignored.
                                        m_VideoDuration = Convert.ToInt32(arTime[0]) * 3600 + Convert.ToInt32(arTime[1]) * 60 + Convert.ToInt32(arTime[2]);
                                    }
                                }
                            }
                        }
                    }
                    else if (sData.Contains("stream #") && string.IsNullOrEmpty(sVideoResolution))
                    {
                        // Matches a size between a comma and a following comma or bracket, with
                        // three to five digits per side and no leading zero. For example, ,
                        // 1280x720 [ gives 1280x720. Only the first matching stream line is kept,
                        // because this branch runs only while sVideoResolution is empty.
                        String sPattern = @",[ ]{0,}([1-9](\d){2,4}X[1-9](\d){2,4})[ ]{0,}[,|\[]" ;
                        Match oMatch = Regex.Match(sData, sPattern, RegexOptions.IgnoreCase);

                        if (oMatch != null)
                        {
                            if (!string.IsNullOrEmpty(oMatch.Value))
                            {
                                if (oMatch.Groups.Count > 1)
                                {
                                    sVideoResolution = oMatch.Groups[1].Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("ProcessInformationData", oEx.Message, "cVideoConvertor");
            }
        }
        private void oProcessInfo_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                ProcessInformationData(e.Data);
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("oProcessInfo_ErrorDataReceived", oEx.Message, "cVideoConvertor");
            }
        }

        /// <summary>
        /// The running encoder. The polling loop reads it and sets it to null after Kill.
        /// </summary>
        Process oProcess = null;
        /// <summary>
        /// Starts the encoder with standard error redirected, so its lines arrive one by one in
        /// oProcess_ErrorDataReceived. Its Exited handler reports the final state.
        /// </summary>
        private void StartVideoConversion(String sParams)
        {
            try
            {
                ProcessStartInfo oProccessInfo = new ProcessStartInfo(m_FFMpegPath);
                oProccessInfo.Arguments = sParams;
                oProccessInfo.CreateNoWindow = true;
                oProccessInfo.ErrorDialog = false;
                oProccessInfo.RedirectStandardError = true;
                oProccessInfo.UseShellExecute = false;

                oProcess = new Process();
                oProcess.StartInfo = oProccessInfo;
                oProcess.EnableRaisingEvents = true;
                oProcess.ErrorDataReceived += new DataReceivedEventHandler(oProcess_ErrorDataReceived);
                oProcess.Exited += new EventHandler(oProcess_Exited);
                oProcess.Start();

                // Asynchronous line reading has to start after Start; without it,
                // ErrorDataReceived is not raised and no progress is reported.
                oProcess.BeginErrorReadLine();

            }
            catch (Exception oEx)
            {
                // No encoder runs, so no exit will clear the flag.
                bProcessRunning = false;
                Program.oErrorLog.Write("CovertVideo", oEx.Message, "cVideoConvertor");
            }
        }

        void oProcess_Exited(object sender, EventArgs e)
        {
            //ExitCode 0 --> Video Convert Complete
            //Any other ExitCode --> Video Convert Cancel or Error
            try
            {
                // Clearing the flag first lets the worker's polling loop end.
                bProcessRunning = false;
                // The sender is the process that exited, not the oProcess field, which a cancel
                // has already set to null.
                Process oProcess = (Process)sender;
                String sErrorText = string.Empty;
                if (oProcess.ExitCode == 0)
                {
                    nPercentage = 100;
                    m_ProgressState = eProgressState.eCompleted;
                }
                else if (m_Cancel)
                {
                    m_ProgressState = eProgressState.eStopped;
                    sErrorText = FastVideoConvertor.Properties.Resources.Main_StatusDownloadAborted;
                }
                else
                {
                    m_ProgressState = eProgressState.eError;
                    sErrorText = FastVideoConvertor.Properties.Resources.VideoDownload_ErrorOccured;
                }
                
                if (ProgressChanged != null)
                {
                    ProgressEventArgs oPeg = new ProgressEventArgs(nPercentage, m_ProgressState, sErrorText);
                    ProgressChanged(this, oPeg);
                }
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("oProcess_Exited", oEx.Message, "cVideoConvertor");
            }
        }
        /// <summary>
        /// Last computed percentage. It carries over between progress lines and is reported on
        /// exit.
        /// </summary>
        private int nPercentage = 0;
        /// <summary>
        /// Turns an encoder line into a percentage. For time=00:00:45.12 followed by a space, the
        /// part before the dot gives 45 seconds; with a 90-second duration, 45/90*100 = 50. The
        /// pattern needs a space after the value, so a time= at the very end of a line does not
        /// match.
        /// </summary>
        private void oProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                String sData = e.Data;

                if (!string.IsNullOrEmpty(sData))
                {
                    sData = sData.ToLower();
                    if (sData.Contains("time="))
                    {
                        String sPattern = @"time=[ ]{0,}(.*?)[ ]";
                        Match oMatch = Regex.Match(sData, sPattern, RegexOptions.IgnoreCase);

                        if (oMatch != null)
                        {
                            if (!string.IsNullOrEmpty(oMatch.Value))
                            {
                                if (oMatch.Groups.Count > 1)
                                {
                                    String sValue = oMatch.Groups[1].Value;

                                    String[] arData = sValue.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                                    if (arData.Length > 0)
                                    {
                                        String[] arTime = arData[0].Split(new String[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                                        int nTotal = Convert.ToInt32(arTime[0]) * 3600 + Convert.ToInt32(arTime[1]) * 60 + Convert.ToInt32(arTime[2]);

                                        // A zero time, or no probed duration, keeps the previous
                                        // percentage but still reports progress.
                                        if (nTotal > 0 && m_VideoDuration > 0)
                                        {
                                            // Convert.ToInt32 rounds the double to the nearest
                                            // integer, with ties going to the even value.
                                            nPercentage = Convert.ToInt32((Convert.ToDouble(nTotal)/m_VideoDuration)*100);
                                        }

                                        // Every time line that parses sets eProgress and raises
                                        // the event, even when the percentage did not change.
                                        m_ProgressState = eProgressState.eProgress;
                                        if (ProgressChanged != null)
                                        {
                                            ProgressEventArgs oPeg = new ProgressEventArgs(nPercentage, m_ProgressState);
                                            ProgressChanged(this, oPeg);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("oProcess_ErrorDataReceived", oEx.Message, "cVideoConvertor");
            }
        }
    }
}
