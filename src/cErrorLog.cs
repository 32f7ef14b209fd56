/*
 * Appends error lines with a timestamp to ErrorLog.txt under the user's local application data
 * folder, in a subfolder named by Program.sApplicationProductWithoutSpace. A caller sets ClassName
 * once and then calls the two-argument Write, which puts that class name on each line. Setting
 * DisableLogging makes every Write return without touching the disk.
 */
using System;
using System.IO;
namespace FastVideoConvertor
{
    public class cErrorLog
    {
        private string m_LogFile = string.Empty;
        private string m_ClassName = string.Empty;
        private bool m_DisableLogging = false;
        public cErrorLog()
        {
            string sLogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Program.sApplicationProductWithoutSpace);
            m_LogFile = Path.Combine(sLogFolder, "ErrorLog.txt");
        }

        public string ClassName
        {
            get { return m_ClassName; }
            set { m_ClassName = value; }
        }

        public bool DisableLogging
        {
            get { return m_DisableLogging; }
            set { m_DisableLogging = value; }
        }

        public void Write(string sFunctionName, string sErrorText)
        {
            Write(sFunctionName, sErrorText, m_ClassName);
        }

        public void Write(string sFunctionName, string sErrorText, string sClassName)
        {
            if (m_DisableLogging)
            {
                return;
            }

            string sLogFolder = Path.GetDirectoryName(m_LogFile);
            // CreateDirectory does nothing when the folder already exists, so it only has an
            // effect if the folder was removed after construction.
            Directory.CreateDirectory(sLogFolder);

            if (Directory.Exists(sLogFolder))
            {
                // Each entry is one line of three pipe-separated fields: local time to the second,
                // Class.Function, and the text. AppendAllText creates the file if it is missing,
                // and its exceptions are not caught here.
                File.AppendAllText(m_LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "|" + sClassName + "." + sFunctionName + "|" + sErrorText + Environment.NewLine);
            }
        }
    }
}
