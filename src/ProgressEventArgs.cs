/*
 * Carries one progress report: a percentage, an eProgressState and an error text that stays empty
 * unless given. cVideoConvertor creates one for each ProgressChanged event and uses the
 * three-argument form only when the encoder exits.
 */
using System;

namespace FastVideoConvertor
{
    public class ProgressEventArgs : System.EventArgs
    {
        private int m_Progress;
        private eProgressState m_ProgressState;
        private string m_ErrorText = string.Empty;
        public int Progress
        {
            set { m_Progress = value; }
            get { return m_Progress; }
        }
        public eProgressState ProgressState
        {
            set { m_ProgressState = value; }
            get { return m_ProgressState; }
        }
        public string ErrorText
        {
            set { m_ErrorText = value; }
            get { return m_ErrorText; }
        }
        /// <summary>
        /// Chains to the full constructor with an empty error text.
        /// </summary>
        public ProgressEventArgs(int nProgress, eProgressState oProgressState)
          : this(nProgress, oProgressState, string.Empty)
        {
        }
        public ProgressEventArgs(int nProgress, eProgressState oProgressState, string sErrorText)
        {
            m_Progress = nProgress;
            m_ProgressState = oProgressState;
            m_ErrorText = sErrorText;
        }
    }
}
