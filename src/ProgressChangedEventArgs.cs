/*
 * Carries one progress report from the downloader to its listeners. It holds a whole-number
 * percentage, the expected total size and the bytes received so far, all set once through the
 * constructor. FileSize is -1 when the server gave no length, and Progress is then 0.
 */
using System;

namespace FastVideoConvertor
{
    /// <summary>
    /// Event handler for download progress event
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        private int m_Progress;
        private long m_FileSize;
        private long m_ReceivedSize;

        public int Progress
        {
            get { return m_Progress; }
            set { m_Progress = value; }
        }

        public long FileSize
        {
            get { return m_FileSize; }
            set { m_FileSize = value; }
        }

        public long ReceivedSize
        {
            get { return m_ReceivedSize; }
            set { m_ReceivedSize = value; }
        }

        public ProgressChangedEventArgs(int progress, long FileSize, long ReceivedSize)
        {
            this.Progress = progress;
            this.FileSize = FileSize;
            this.ReceivedSize = ReceivedSize;
        }
    }
}
