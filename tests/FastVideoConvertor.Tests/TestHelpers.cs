/*
 * Support for the tests. It locates an encoder binary installed by npm, creates throwaway temp
 * folders and runs a local HTTP server with a fixed body. It also reaches a form's private
 * controls by reflection and clicks a button while closing the modal windows that the click opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;

namespace FastVideoConvertor.Tests
{
    static class TestHelpers
    {
        /// <summary>The npm ffmpeg that the README's commands install under node_modules.</summary>
        public static string FFMpegPath()
        {
            // Walks up from the test output folder to the root, so the package is found wherever
            // node_modules sits above the build output; the first file named ffmpeg under it is
            // used.
            for (DirectoryInfo oDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); oDir != null; oDir = oDir.Parent)
            {
                string sPackage = Path.Combine(oDir.FullName, "node_modules", "@ffmpeg-installer");
                if (Directory.Exists(sPackage))
                    return Directory.GetFiles(sPackage, "ffmpeg", SearchOption.AllDirectories).First();
            }
            throw new FileNotFoundException("node_modules/@ffmpeg-installer: run npm ci first");
        }

        public static string NewFolder()
        {
            // A GUID in the name keeps the folders of repeated or concurrent tests apart; nothing
            // here deletes them.
            string sFolder = Path.Combine(Path.GetTempPath(), "fvc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused port, which is released again so that
            // HttpListener can bind it.
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            int nPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
            oListener.Stop();
            return nPort;
        }

        /// <summary>
        /// Answers every request at the returned address with status 200 and arBody, whatever its
        /// Range; without a length (chunked) when bChunked.
        /// </summary>
        public static string Serve(byte[] arBody, bool bChunked)
        {
            HttpListener oListener = new HttpListener();
            string sAddress = "http://127.0.0.1:" + FreePort() + "/";
            oListener.Prefixes.Add(sAddress);
            oListener.Start();
            System.Threading.Thread oThread = new System.Threading.Thread(delegate ()
            {
                // Serves forever; IsBackground lets the test process exit while this thread is
                // still blocked in GetContext. The request, including any Range header, is never
                // read.
                while (true)
                {
                    HttpListenerResponse oResponse = oListener.GetContext().Response;
                    oResponse.SendChunked = bChunked;
                    // Chunked responses carry no length, so ContentLength64 is set only in the
                    // fixed-length case.
                    if (!bChunked)
                        oResponse.ContentLength64 = arBody.Length;
                    oResponse.OutputStream.Write(arBody, 0, arBody.Length);
                    oResponse.Close();
                }
            });
            oThread.IsBackground = true;
            oThread.Start();
            return sAddress;
        }

        public static T Field<T>(object oForm, string sName)
        {
            // Only private instance fields match; a wrong name makes GetField return null, and the
            // call then throws.
            return (T)oForm.GetType().GetField(sName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oForm);
        }

        /// <summary>
        /// Clicks a button of a shown form and returns the captions of the message boxes that the
        /// click opened, each closed as soon as it shows.
        /// </summary>
        public static string[] ClickAndCloseMessages(Form oForm, string sButton)
        {
            var arCaptions = new System.Collections.Generic.List<string>();
            // A Windows Forms timer ticks on the UI thread, and ticks keep arriving while
            // PerformClick sits inside a modal loop. A modal window opened by the click is
            // therefore recorded and closed within about 100 ms.
            Timer oTimer = new Timer();
            oTimer.Interval = 100;
            oTimer.Tick += delegate
            {
                foreach (Form oOpen in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // Any other visible modal form counts, and its Text is taken as the caption.
                    if (oOpen != oForm && oOpen.Visible && oOpen.Modal)
                    {
                        arCaptions.Add(oOpen.Text);
                        oOpen.Close();
                    }
                }
            };
            oTimer.Start();
            Field<Button>(oForm, sButton).PerformClick();
            oTimer.Stop();
            oTimer.Dispose();
            return arCaptions.ToArray();
        }
    }
}
