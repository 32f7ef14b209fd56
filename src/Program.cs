/*
 * Starts the converter. It reads the user's settings from the registry, sets the UI language from
 * them, makes sure an encoder exists beside the executable, optionally checks an update list, then
 * runs the main form. A second entry mode, chosen by the command-line arguments, only carries out
 * copy or run steps on downloaded files and exits without any window. The static fields are
 * program-wide state: LoadSettings fills them, saving in frmSettings updates them and the main
 * form reads sLocation. CheckForUpdate fills dtUpdates, which CheckUpdateVersion then searches, so
 * those two must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FastVideoConvertor
{
    static class Program
    {
        /// <summary>
        /// Static initializers run in textual order, so the fields below that derive from
        /// sApplicationProduct must stay after it; placed above it, they would read null.
        /// </summary>
        public static string sApplicationProduct = typeof(Program).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
        public static string sApplicationCompany = typeof(Program).Assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
        public static string sApplicationName = sApplicationProduct;
        /// <summary>
        /// Serves both as the value name under the Run key and as the folder name under local
        /// application data; a product "Video Tool" gives "VideoTool".
        /// </summary>
        public static string sApplicationProductWithoutSpace = sApplicationProduct.Replace(" ", string.Empty);

        public static bool DisableLogging = false;
        public static cErrorLog oErrorLog = new cErrorLog();

        /// <summary>
        /// Key is the language code saved in the registry and Value is the name shown in the settings.
        /// </summary>
        public static Dictionary<string, string> oLanguageDict = new Dictionary<string, string>() { { "en", "English" }, { "fr", "Français" } };

        public static string sLocation = string.Empty;
        public static string sLanguageCode = "en";
        public static bool bLaunchAtStartup = false;
        public static bool bAutoUpdate = true;
        public static bool bUseProxy = false;
        public static string sAddress = string.Empty;
        public static int nPort = 0;

        /// <summary>
        /// The update list: columns type (0 program, 1 ffmpeg), version, title, url, filename, action.
        /// </summary>
        public static DataTable dtUpdates = new DataTable();

        [STAThread]
        static void Main(string[] args)
        {
            // The relaunch mode needs exactly two arguments with "takeaction" first. It returns
            // before visual styles, settings or any form, so this path shows no window.
            if (args.Length == 2 && args[0] == "takeaction")
            {
                TakeAction(args[1]);
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            LoadSettings();
            // Set after LoadSettings so that every form built afterwards loads its resources in
            // the saved language; the default also covers threads started later.
            CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(sLanguageCode);

            // Without an encoder beside the executable, the download dialog comes first; startup
            // goes on to the main form whatever that dialog did.
            if (!File.Exists(Path.Combine(Application.StartupPath, "ffmpeg.exe")))
            {
                using (frmDownload ofrmDownload = new frmDownload())
                {
                    ofrmDownload.CheckFFmpeg = true;
                    ofrmDownload.ShowDialog();
                }
            }

            string sMessage = string.Empty;
            DataRow oDR = null;
            // The conditions short-circuit left to right, so the version check runs only after
            // CheckForUpdate has loaded dtUpdates; the message from a failed check is not shown at
            // startup.
            if (bAutoUpdate && CheckForUpdate(out sMessage) && CheckUpdateVersion(out oDR))
            {
                using (frmDownload ofrmDownload = new frmDownload())
                {
                    ofrmDownload.bAutoUpdate = true;
                    ofrmDownload.oUpdateItemRow = oDR;
                    ofrmDownload.ShowDialog();
                }
            }

            Application.Run(new frmMain());
        }

        /// <summary>
        /// sParam is the base64 of "file*action?file*action" that frmDownload relaunches the program
        /// with. The files are in the folder frmDownload saves them to.
        /// </summary>
        private static void TakeAction(string sParam)
        {
            try
            {
                string sSaveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), sApplicationProductWithoutSpace);
                // Example: the base64 of "a.exe*copy?b.exe*run" copies a.exe over the file of that
                // name beside the executable, then starts b.exe. Items run in order, and an action
                // other than copy or run does nothing beyond the Unix chmod.
                foreach (string sItem in Encoding.UTF8.GetString(Convert.FromBase64String(sParam)).Split('?'))
                {
                    // An item without '*' makes arItem[1] throw. That lands in the catch, as bad
                    // base64 or a failed copy does, and every later item is skipped.
                    string[] arItem = sItem.Split('*');
                    string sFile = Path.Combine(sSaveFolder, arItem[0]);
                    // Under Mono on Unix a downloaded program runs, and its copy too, once it is marked executable.
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        Process.Start("chmod", "+x \"" + sFile + "\"").WaitForExit();
                    }
                    if (arItem[1] == "copy")
                    {
                        File.Copy(sFile, Path.Combine(Application.StartupPath, arItem[0]), true);
                    }
                    else if (arItem[1] == "run")
                    {
                        Process.Start(sFile);
                    }
                }
            }
            catch (Exception oEx)
            {
                oErrorLog.Write("TakeAction", oEx.Message, "Program");
            }
        }

        /// <summary>
        /// Reads what frmSettings.SaveSettings writes. Nothing saved yet leaves the defaults. A
        /// language code that is not in oLanguageDict keeps the current language.
        /// </summary>
        public static void LoadSettings()
        {
            try
            {
                // sLocation and bAutoUpdate go back to their defaults on every call, but
                // sLanguageCode does not, so with no saved key it keeps whatever it held before.
                sLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                bAutoUpdate = true;
                using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(String.Format("Software\\{0}\\{1}", sApplicationCompany, sApplicationProduct)))
                {
                    if (oKey != null)
                    {
                        // Each GetValue falls back to the current value when the name is missing,
                        // so a partly filled key changes only what it holds.
                        sLocation = Convert.ToString(oKey.GetValue("Location", sLocation));
                        string sCode = Convert.ToString(oKey.GetValue("Language", sLanguageCode));
                        if (oLanguageDict.ContainsKey(sCode))
                        {
                            sLanguageCode = sCode;
                        }
                        // Convert.ToBoolean parses stored text such as "False"; text it cannot
                        // parse throws into the catch, and the values read before it stay.
                        bAutoUpdate = Convert.ToBoolean(oKey.GetValue("AutoUpdate", bAutoUpdate));
                    }
                }
                using (RegistryKey oRunKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    // Launch at startup counts as on whenever the Run key holds a value named with
                    // the product name without spaces; what that value contains is not checked.
                    bLaunchAtStartup = oRunKey != null && oRunKey.GetValue(sApplicationProductWithoutSpace) != null;
                }
            }
            catch (Exception oEx)
            {
                oErrorLog.Write("LoadSettings", oEx.Message, "Program");
            }
        }

        /// <summary>
        /// Reads the update list at the UpdateUrl setting into dtUpdates.
        /// </summary>
        public static bool CheckForUpdate(out string sMessage)
        {
            sMessage = string.Empty;
            try
            {
                WebClient oWebClient = new WebClient();
                if (bUseProxy)
                {
                    oWebClient.Proxy = new WebProxy(sAddress, nPort);
                }
                DataSet oDataSet = new DataSet();
                using (Stream oStream = oWebClient.OpenRead(Properties.Settings.Default.UpdateUrl))
                {
                    // ReadXml infers the tables from the document and only the first one is kept;
                    // a document that yields no table counts as a failed check.
                    oDataSet.ReadXml(oStream);
                }
                if (oDataSet.Tables.Count == 0)
                {
                    sMessage = Properties.Resources.Main_CheckInternetConnection;
                    return false;
                }
                dtUpdates = oDataSet.Tables[0];
                return true;
            }
            catch (WebException oEx)
            {
                oErrorLog.Write("CheckForUpdate", oEx.Message, "Program");
                sMessage = Properties.Resources.Main_CheckInternetConnection;
            }
            catch (Exception oEx)
            {
                oErrorLog.Write("CheckForUpdate", oEx.Message, "Program");
                sMessage = oEx.Message;
            }
            return false;
        }

        /// <summary>
        /// Finds the program's row (type 0) of dtUpdates whose version is newer than the running one.
        /// </summary>
        public static bool CheckUpdateVersion(out DataRow oDataRow)
        {
            oDataRow = null;
            Version oCurrentVersion = typeof(Program).Assembly.GetName().Version;
            // The filter needs a column named type. Rows are visited in table order and the first
            // newer one wins, which is not necessarily the newest.
            foreach (DataRow oRow in dtUpdates.Select("type=0"))
            {
                if (new Version(Convert.ToString(oRow["version"])) > oCurrentVersion)
                {
                    oDataRow = oRow;
                    return true;
                }
            }
            return false;
        }
    }
}
