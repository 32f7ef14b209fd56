/*
 * Integration tests that run the real encoder. MakeClip synthesizes a test clip, and the private
 * Convert helper wires a cVideoConvertor as the main form does and blocks until ProcessExited.
 * RunFFMpeg then reads the encoder's diagnostic output to check the size of what was written. Each
 * test gets a fresh temporary folder because xUnit builds a new instance of the class per test.
 * The last test checks cResizeResolution directly, without the encoder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace FastVideoConvertor.Tests
{
    public class ConversionTests
    {
        private readonly string sFolder = TestHelpers.NewFolder();

        private static string RunFFMpeg(string sArguments)
        {
            ProcessStartInfo oInfo = new ProcessStartInfo(TestHelpers.FFMpegPath(), sArguments);
            oInfo.UseShellExecute = false;
            oInfo.RedirectStandardError = true;
            using (Process oProcess = Process.Start(oInfo))
            {
                // Standard error is read to the end before waiting, so the encoder never blocks on
                // a full pipe. With -i and no output, the encoder prints the stream details there,
                // including the frame size.
                string sOutput = oProcess.StandardError.ReadToEnd();
                oProcess.WaitForExit();
                return sOutput;
            }
        }

        private string MakeClip(int nSeconds)
        {
            string sClip = Path.Combine(sFolder, "clip.mp4");
            // Generates a 640x360 test pattern at 25 frames per second with a sine tone, both
            // lasting nSeconds. -y overwrites, so repeated calls in one test reuse clip.mp4.
            RunFFMpeg(string.Format("-f lavfi -i testsrc=duration={0}:size=640x360:rate=25 -f lavfi -i sine=duration={0} -y \"{1}\"", nSeconds, sClip));
            return sClip;
        }

        /// <summary>Runs a conversion as frmMain sets it up and returns the last progress report.</summary>
        private ProgressEventArgs Convert(string sSource, eConversonFormat eFormat, bool bKeepSize, bool bCancel, string sFFMpegPath = null)
        {
            cVideoConvertor oConvertor = new cVideoConvertor();
            oConvertor.FFMpegPath = sFFMpegPath ?? TestHelpers.FFMpegPath();
            oConvertor.SelectedFileFullPath = sSource;
            oConvertor.DestinationPath = Path.Combine(sFolder, "out");
            Directory.CreateDirectory(oConvertor.DestinationPath);
            oConvertor.SelectedConversionFormat = eFormat;
            oConvertor.SelectedResolution = "320x240";
            oConvertor.DoNotChangeResolution = bKeepSize;
            ProgressEventArgs oLast = null;
            ManualResetEvent oExited = new ManualResetEvent(false);
            oConvertor.ProgressChanged += delegate (object sender, ProgressEventArgs e)
            {
                // Progress reports are skipped, so the result is the final completed, stopped or
                // error report, or null if none came.
                if (e.ProgressState != eProgressState.eProgress)
                    oLast = e;
            };
            oConvertor.ProcessExited += delegate { oExited.Set(); };
            oConvertor.StartVideoConversion();
            if (bCancel)
            {
                // The pause lets the run get under way before Cancel is set; the 120-second clip
                // in the stop test cannot finish in that time.
                Thread.Sleep(1000);
                oConvertor.Cancel = true;
            }
            // A run that never raises ProcessExited fails here after two minutes instead of
            // hanging the test.
            Assert.True(oExited.WaitOne(TimeSpan.FromMinutes(2)), "ProcessExited was not raised");
            // Leaves time for a final report raised around the exit signal to arrive before oLast
            // is read.
            Thread.Sleep(200);
            return oLast;
        }

        [Fact]
        public void Conversion_CompletesWithTheOutputInTheDestination()
        {
            ProgressEventArgs oLast = Convert(MakeClip(2), eConversonFormat.eAVI, false, false);

            Assert.Equal(eProgressState.eCompleted, oLast.ProgressState);
            Assert.Equal(100, oLast.Progress);
            string sOutput = Path.Combine(sFolder, "out", "clip.avi");
            Assert.True(File.Exists(sOutput));
            // The leading space makes the match a whole size token in the stream line; the
            // expected 384x216 keeps the source's 16:9 shape.
            Assert.Contains(" 384x216", RunFFMpeg("-i \"" + sOutput + "\""));
        }

        [Fact]
        public void Stop_EndsInStoppedWithItsText()
        {
            ProgressEventArgs oLast = Convert(MakeClip(120), eConversonFormat.eIphone, false, true);

            Assert.Equal(eProgressState.eStopped, oLast.ProgressState);
            Assert.Equal(Properties.Resources.Main_StatusDownloadAborted, oLast.ErrorText);
        }

        [Fact]
        public void AFileThatIsNotAVideo_EndsInErrorWithItsText()
        {
            string sText = Path.Combine(sFolder, "notes.avi");
            File.WriteAllText(sText, "not a video");

            ProgressEventArgs oLast = Convert(sText, eConversonFormat.eAVI, false, false);

            Assert.Equal(eProgressState.eError, oLast.ProgressState);
            Assert.Equal(Properties.Resources.VideoDownload_ErrorOccured, oLast.ErrorText);

            // An encoder that does not start ends the run too (Convert waits for ProcessExited).
            Convert(MakeClip(1), eConversonFormat.eAVI, false, false, Path.Combine(sFolder, "missing-ffmpeg.exe"));
        }

        [Fact]
        public void KeepSize_GivesTheSourceSize()
        {
            ProgressEventArgs oLast = Convert(MakeClip(1), eConversonFormat.eAndroid, true, false);

            Assert.Equal(eProgressState.eCompleted, oLast.ProgressState);
            Assert.Contains(" 640x360", RunFFMpeg("-i \"" + Path.Combine(sFolder, "out", "clip.mp4") + "\""));
        }

        /// <summary>
        /// As asserted, each case keeps the source's shape near 320x240, and a zero dimension, as
        /// in 16x0, gives the desired size unchanged.
        /// </summary>
        [Theory]
        [InlineData("1280x720", "384x216")]
        [InlineData("720x1280", "144x256")]
        [InlineData("500x500", "240x240")]
        [InlineData("16x0", "320x240")]
        public void GetProportionateRes_KeepsTheRatioNearTheDesiredSize(string sSource, string sExpected)
        {
            cResizeResolution oResize = new cResizeResolution(sSource);
            oResize.DesiredVideoWidth = 320;
            oResize.DesiredVideoHeight = 240;

            Assert.Equal(sExpected, oResize.GetProportionateRes());
        }
    }
}
