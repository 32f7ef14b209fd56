using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FastVideoConvertor.Tests
{
    /// <summary>Runs against the stand-in update server (stubs/update-server) started by the README's commands.</summary>
    public class UpdateTests
    {
        private static readonly Uri oServer = new Uri(Properties.Settings.Default.UpdateUrl);
        private const string sInstaller = "FastVideoConvertorSetup.exe";

        private static byte[] ServedInstaller()
        {
            return new WebClient().DownloadData(new Uri(oServer, sInstaller));
        }

        [Fact]
        public void CheckForUpdate_ReadsTheList_AndCheckUpdateVersionFindsTheNewerProgram()
        {
            string sMessage;
            Assert.True(Program.CheckForUpdate(out sMessage), sMessage);
            Assert.Equal(1, Program.dtUpdates.Select("type=1").Length);

            DataRow oRow;
            Assert.True(Program.CheckUpdateVersion(out oRow));
            Assert.Equal("0", oRow["type"]);
            Assert.Equal(sInstaller, oRow["filename"]);

            foreach (DataRow oUpdate in Program.dtUpdates.Rows)
                oUpdate["version"] = typeof(Program).Assembly.GetName().Version.ToString();
            Assert.False(Program.CheckUpdateVersion(out oRow));
        }

        [Fact]
        public void CheckForUpdate_FailsWithAMessage_WhereNothingListens()
        {
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            int nPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
            oListener.Stop();
            Properties.Settings.Default["UpdateUrl"] = "http://localhost:" + nPort + "/updates.xml";
            try
            {
                string sMessage;
                Assert.False(Program.CheckForUpdate(out sMessage));
                Assert.Equal(Properties.Resources.Main_CheckInternetConnection, sMessage);
            }
            finally
            {
                Properties.Settings.Default.Reload();
            }
        }

        /// <summary>Downloads sName from the stand-in into sFile and tells which event ended it.</summary>
        private static string Download(string sName, string sFile)
        {
            string sEnd = null;
            ManualResetEvent oEnded = new ManualResetEvent(false);
            cFileDownloader oDownloader = new cFileDownloader();
            oDownloader.DownloadUrl = new Uri(oServer, sName).ToString();
            oDownloader.FileName = sFile;
            oDownloader.Resume = File.Exists(sFile);
            oDownloader.Complete += delegate { sEnd = "Complete"; oEnded.Set(); };
            oDownloader.DownloadError += delegate { sEnd = "DownloadError"; oEnded.Set(); };
            oDownloader.Start();
            Assert.True(oEnded.WaitOne(TimeSpan.FromSeconds(30)));
            Assert.Equal(sEnd == "Complete" ? enumDownloadState.Completed : enumDownloadState.ErrorOccured, oDownloader.DownloadState);
            return sEnd;
        }

        [Fact]
        public void FileDownloader_DownloadsWhole_ResumesAPartialFile_AndTakesACompleteOneAsComplete()
        {
            byte[] arServed = ServedInstaller();
            string sFile = Path.Combine(TestHelpers.NewFolder(), sInstaller);

            Assert.Equal("Complete", Download(sInstaller, sFile));
            Assert.Equal(arServed, File.ReadAllBytes(sFile));

            File.WriteAllBytes(sFile, arServed.Take(10).ToArray());
            Assert.Equal("Complete", Download(sInstaller, sFile));
            Assert.Equal(arServed, File.ReadAllBytes(sFile));

            Assert.Equal("Complete", Download(sInstaller, sFile));
            Assert.Equal(arServed, File.ReadAllBytes(sFile));
        }

        [Fact]
        public void FileDownloader_RaisesDownloadError_ForAMissingFile()
        {
            Assert.Equal("DownloadError", Download("missing.exe", Path.Combine(TestHelpers.NewFolder(), "missing.exe")));
        }

        [Fact]
        public void TakeAction_CopiesTheDownloadedFileBesideTheProgram()
        {
            string sSaveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Program.sApplicationProductWithoutSpace);
            Directory.CreateDirectory(sSaveFolder);
            string sName = "copied-" + Guid.NewGuid().ToString("N") + ".txt";
            File.WriteAllText(Path.Combine(sSaveFolder, sName), "downloaded");
            string sProgram = typeof(Program).Assembly.Location;

            ProcessStartInfo oInfo = new ProcessStartInfo(sProgram, "takeaction " + Convert.ToBase64String(Encoding.UTF8.GetBytes(sName + "*copy")));
            oInfo.UseShellExecute = false;
            using (Process oProcess = Process.Start(oInfo))
            {
                Assert.True(oProcess.WaitForExit(60000));
            }

            string sCopied = Path.Combine(Path.GetDirectoryName(sProgram), sName);
            Assert.Equal("downloaded", File.ReadAllText(sCopied));
            File.Delete(sCopied);
        }
    }
}
