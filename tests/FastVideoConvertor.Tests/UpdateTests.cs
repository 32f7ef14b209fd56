/*
 * Exercises the program's update path end to end: CheckForUpdate loading the update list into
 * Program.dtUpdates, CheckUpdateVersion picking a newer row, cFileDownloader fetching files whole,
 * resumed or paused, frmDownload checking for FFmpeg, and the "takeaction" command line copying a
 * file. Tests that point the UpdateUrl setting elsewhere restore it with Reload in a finally
 * block, because Properties.Settings.Default is shared by every test. The Download helpers turn
 * the downloader's ending event into a string and check that it agrees with DownloadState.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FastVideoConvertor.Tests
{
    /// <summary>Runs against the stand-in update server (stubs/update-server) started by the README's commands.</summary>
    public class UpdateTests
    {
        /// <summary>
        /// Read once at type load, so later changes to UpdateUrl do not move it. Relative names
        /// replace its last segment: a base ending in /updates.xml plus sInstaller resolves to that
        /// folder's FastVideoConvertorSetup.exe.
        /// </summary>
        private static readonly Uri oServer = new Uri(Properties.Settings.Default.UpdateUrl);
        private const string sInstaller = "FastVideoConvertorSetup.exe";

        /// <summary>
        /// Fetches the reference bytes with WebClient rather than cFileDownloader, so comparisons
        /// do not rest on the code being tested.
        /// </summary>
        private static byte[] ServedInstaller()
        {
            return new WebClient().DownloadData(new Uri(oServer, sInstaller));
        }

        [Fact]
        public void CheckForUpdate_ReadsTheList_AndCheckUpdateVersionFindsTheNewerProgram()
        {
            string sMessage;
            // Passing sMessage as the assertion message shows why the check failed.
            Assert.True(Program.CheckForUpdate(out sMessage), sMessage);
            Assert.Equal(1, Program.dtUpdates.Select("type=1").Length);

            DataRow oRow;
            Assert.True(Program.CheckUpdateVersion(out oRow));
            // Assert.Equal on objects passes only if the cell holds the string "0", not a number.
            Assert.Equal("0", oRow["type"]);
            Assert.Equal(sInstaller, oRow["filename"]);

            // Giving every row the running assembly's version leaves no newer row, so
            // CheckUpdateVersion must return false; this edits the shared dtUpdates table.
            foreach (DataRow oUpdate in Program.dtUpdates.Rows)
                oUpdate["version"] = typeof(Program).Assembly.GetName().Version.ToString();
            Assert.False(Program.CheckUpdateVersion(out oRow));
        }

        [Fact]
        public void CheckForUpdate_FailsWithAMessage_WhereNothingListens()
        {
            // A free port has no listener, so the request is refused and the connection message is
            // expected.
            Properties.Settings.Default["UpdateUrl"] = "http://localhost:" + TestHelpers.FreePort() + "/updates.xml";
            try
            {
                string sMessage;
                Assert.False(Program.CheckForUpdate(out sMessage));
                Assert.Equal(Properties.Resources.Main_CheckInternetConnection, sMessage);
            }
            finally
            {
                // Discards the in-memory UpdateUrl so later tests read the saved value again.
                Properties.Settings.Default.Reload();
            }
        }

        /// <summary>Downloads sName from the stand-in into sFile and tells which event ended it.</summary>
        private static string Download(string sName, string sFile)
        {
            return Download(new cFileDownloader(), new Uri(oServer, sName).ToString(), sFile);
        }

        private static string Download(cFileDownloader oDownloader, string sUrl, string sFile)
        {
            // sEnd is set inside the event handlers; reading it only after WaitOne returns orders
            // the write before the read.
            string sEnd = null;
            ManualResetEvent oEnded = new ManualResetEvent(false);
            oDownloader.DownloadUrl = sUrl;
            oDownloader.FileName = sFile;
            // An existing file turns on Resume, which is how the partial-file cases below get
            // resumed.
            oDownloader.Resume = File.Exists(sFile);
            oDownloader.Complete += delegate { sEnd = "Complete"; oEnded.Set(); };
            oDownloader.DownloadError += delegate { sEnd = "DownloadError"; oEnded.Set(); };
            oDownloader.Cancelled += delegate { sEnd = "Cancelled"; oEnded.Set(); };
            oDownloader.Start();
            Assert.True(oEnded.WaitOne(TimeSpan.FromSeconds(30)));
            // Complete must leave Completed, Cancelled must leave Paused, and anything else
            // ErrorOccured.
            Assert.Equal(sEnd == "Complete" ? enumDownloadState.Completed : sEnd == "Cancelled" ? enumDownloadState.Paused : enumDownloadState.ErrorOccured, oDownloader.DownloadState);
            return sEnd;
        }

        [Fact]
        public void FileDownloader_DownloadsWhole_ResumesAPartialFile_AndTakesACompleteOneAsComplete()
        {
            byte[] arServed = ServedInstaller();
            string sFile = Path.Combine(TestHelpers.NewFolder(), sInstaller);

            Assert.Equal("Complete", Download(sInstaller, sFile));
            Assert.Equal(arServed, File.ReadAllBytes(sFile));

            // Cutting the file to its first 10 bytes makes a partial download that the next run
            // must finish.
            File.WriteAllBytes(sFile, arServed.Take(10).ToArray());
            Assert.Equal("Complete", Download(sInstaller, sFile));
            Assert.Equal(arServed, File.ReadAllBytes(sFile));

            // With the whole file already present, a further run must still end in Complete and
            // leave the bytes unchanged.
            Assert.Equal("Complete", Download(sInstaller, sFile));
            Assert.Equal(arServed, File.ReadAllBytes(sFile));

            // A server that ignores the Range sends the whole file, and one that sends no length too.
            foreach (bool bChunked in new bool[] { false, true })
            {
                File.WriteAllBytes(sFile, arServed.Take(10).ToArray());
                // TestHelpers.Serve returns the URL of a local server of arServed; a resumed
                // 10-byte file must still end up equal to the served bytes.
                Assert.Equal("Complete", Download(new cFileDownloader(), TestHelpers.Serve(arServed, bChunked), sFile));
                Assert.Equal(arServed, File.ReadAllBytes(sFile));
            }
        }

        [Fact]
        public void FileDownloader_PausedDownload_RunsAgainOnStart()
        {
            string sFile = Path.Combine(TestHelpers.NewFolder(), sInstaller);
            string sUrl = new Uri(oServer, sInstaller).ToString();
            cFileDownloader oDownloader = new cFileDownloader();
            // Pause set before Start makes the run end through Cancelled, leaving the state
            // Paused.
            oDownloader.Pause = true;
            Assert.Equal("Cancelled", Download(oDownloader, sUrl, sFile));

            // Reuses the same instance; the first call's handlers stay attached and fire again,
            // but they only touch that call's locals.
            oDownloader.Pause = false;
            Assert.Equal("Complete", Download(oDownloader, sUrl, sFile));
            Assert.Equal(ServedInstaller(), File.ReadAllBytes(sFile));
        }

        [Fact]
        public void Updater_ForFFMpeg_EnablesCloseAndRetry_WhenTheListHoldsNoFFMpeg()
        {
            // The list holds only a type 0 row, so no FFmpeg entry can be found.
            byte[] arList = Encoding.UTF8.GetBytes("<updates><update><type>0</type><version>1.0.0.0</version></update></updates>");
            Properties.Settings.Default["UpdateUrl"] = TestHelpers.Serve(arList, false);
            try
            {
                using (frmDownload oForm = new frmDownload())
                {
                    oForm.CheckFFmpeg = true;
                    oForm.Show();
                    DateTime dtEnd = DateTime.Now.AddSeconds(20);
                    // DoEvents pumps the form's messages so its work can finish on this thread;
                    // the loop stops once btnClose is enabled or 20 seconds pass.
                    while (!TestHelpers.Field<Button>(oForm, "btnClose").Enabled && DateTime.Now < dtEnd)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    Assert.True(TestHelpers.Field<Button>(oForm, "btnClose").Enabled);
                    Assert.True(TestHelpers.Field<Button>(oForm, "btnRetry").Enabled);
                }
            }
            finally
            {
                Properties.Settings.Default.Reload();
            }
        }

        [Fact]
        public void FileDownloader_RaisesDownloadError_ForAMissingFile()
        {
            // A name the server does not have must end through DownloadError.
            Assert.Equal("DownloadError", Download("missing.exe", Path.Combine(TestHelpers.NewFolder(), "missing.exe")));
        }

        [Fact]
        public void TakeAction_CopiesTheDownloadedFileBesideTheProgram()
        {
            // The file goes in the per-user folder named by sApplicationProductWithoutSpace, where
            // the takeaction run looks for it.
            string sSaveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Program.sApplicationProductWithoutSpace);
            Directory.CreateDirectory(sSaveFolder);
            // A GUID in the name keeps runs from clashing with earlier files.
            string sName = "copied-" + Guid.NewGuid().ToString("N") + ".txt";
            File.WriteAllText(Path.Combine(sSaveFolder, sName), "downloaded");
            string sProgram = typeof(Program).Assembly.Location;

            // The argument is the base64 of UTF-8 "name*copy", so the name and the copy action
            // travel as one token.
            ProcessStartInfo oInfo = new ProcessStartInfo(sProgram, "takeaction " + Convert.ToBase64String(Encoding.UTF8.GetBytes(sName + "*copy")));
            oInfo.UseShellExecute = false;
            using (Process oProcess = Process.Start(oInfo))
            {
                // Waits up to 60 seconds for the program to exit before checking its result.
                Assert.True(oProcess.WaitForExit(60000));
            }

            string sCopied = Path.Combine(Path.GetDirectoryName(sProgram), sName);
            Assert.Equal("downloaded", File.ReadAllText(sCopied));
            // Removes the copy beside the program so it does not linger after the test.
            File.Delete(sCopied);
        }
    }
}
