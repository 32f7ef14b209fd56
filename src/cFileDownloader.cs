/*
 * Downloads one HTTP resource to a local file on a background thread and reports through events. A
 * caller sets DownloadUrl, FileName, Resume and the proxy settings, subscribes to the events and
 * calls Start. Start takes a byte offset from any existing file and passes url, path and offset to
 * DoWork on a new thread. DoWork streams the body to disk in 2048-byte chunks, updates the shared
 * fields and raises ProgressChanged after each chunk. Setting Cancel or Pause stops the loop after
 * the current chunk. The run ends by raising Complete, Cancelled or DownloadError on the worker
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using System.IO;
using System.Reflection;

namespace FastVideoConvertor
{
    /// <summary>
    /// An instance keeps the state of its last run in its fields, and frmDownload creates a fresh
    /// instance for every file.
    /// </summary>
    public class cFileDownloader
    {
        /// <summary>
        /// Local path of the remote file
        /// </summary>
        private string m_FileName = string.Empty;
        /// <summary>
        /// URL of the remote file
        /// </summary>
        private string m_DownloadUrl = string.Empty;

        /// <summary>
        /// Default Construntor
        /// </summary>
        public cFileDownloader()
        {
        }

        /// <summary>
        /// Start point of the remote file
        /// </summary>
        private long m_StartPoint;
        /// <summary>
        /// Proxy address
        /// </summary>
        private string m_Address = string.Empty;
        /// <summary>
        /// Flag indicating that the download process is to be resumed
        /// </summary>
        private bool m_Resume = false;
        /// <summary>
        /// Flag indicating that the download process is to cancelled
        /// </summary>
        private bool m_Cancel = false;
        /// <summary>
        /// Flag indicating that the download process is to paused
        /// </summary>
        private bool m_Pause = false;
        /// <summary>
        /// Flag indicating that proxied server is to be used to connect to internet
        /// </summary>
        private bool m_UseProxy = false;
        /// <summary>
        /// Proxy port
        /// </summary>
        private int m_Port;
        /// <summary>
        /// Remote file size
        /// </summary>
        private long m_FileSize;
        /// <summary>
        /// Store current download state of the file
        /// </summary>
        private enumDownloadState m_DownloadState = enumDownloadState.Stopped;
        /// <summary>
        /// Download progress holder variable
        /// </summary>
        private int m_Progress = 0;
        /// <summary>
        /// Overrides "DownloadStarted" event of FileDownloader
        /// </summary>
        /// <param name="sender">FileDownloader Object</param>
        /// <param name="sTitle">Title</param>
        /// <param name="sImagePath">Image path</param>
        public delegate void delDownloadStarted(object sender, string sTitle, string sImagePath);
        /// <summary>
        /// Occurs when the remote file starts downloading
        /// </summary>
        public event delDownloadStarted DownloadStarted;
        /// <summary>
        /// Occurs when the remote file is downloaded completely
        /// </summary>
        public event EventHandler Complete;
        /// <summary>
        /// Occurs when the download process is cancelled by the user
        /// </summary>
        public event EventHandler Cancelled;
        /// <summary>
        /// Occurs when the download progress changes
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        /// <summary>
        /// Flag indicating that the download process is stopped
        /// </summary>
        private bool m_Stop;
        /// <summary>
        /// Size of downloaded file
        /// </summary>
        private long m_ReceiveSize;
        /// <summary>
        /// Overrides Download Error
        /// </summary>
        /// <param name="sender">File downloader object</param>
        /// <param name="oEx">Exception object</param>
        public delegate void delDownloadError(object sender, Exception oEx);
        /// <summary>
        /// Occurs when an error occurs while downloading the remote file
        /// </summary>
        public event delDownloadError DownloadError;

        /// <summary>
        /// Property to get/ set URL of the remote file
        /// </summary>
        public string DownloadUrl
        {
            get { return m_DownloadUrl; }
            set { m_DownloadUrl = value; }
        }

        /// <summary>
        /// Property to get/ set local file path 
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        /// <summary>
        /// Property to get download progress
        /// </summary>
        public int Progress
        {
            get { return m_Progress; }
            set { m_Progress = value; }
        }

        /// <summary>
        /// Property to get/ set flag to use proxied server
        /// </summary>
        public bool UseProxy
        {
            get { return m_UseProxy; }
            set { m_UseProxy = value; }
        }

        /// <summary>
        /// Property to get/ set current download state
        /// </summary>
        public enumDownloadState DownloadState
        {
            // DoWork overwrites this value. It becomes Downloading once the body starts and ends
            // as Completed, Paused, Stopped or ErrorOccured. Callers read it after the worker
            // finishes to learn what happened.
            get { return m_DownloadState; }
            set { m_DownloadState = value; }
        }

        /// <summary>
        /// Property to get/ set proxy address
        /// </summary>
        public string Address
        {
            get { return m_Address; }
            set { m_Address = value; }
        }

        /// <summary>
        /// Property to get/ set proxy port
        /// </summary>
        public int Port
        {
            get { return m_Port; }
            set { m_Port = value; }
        }

        /// <summary>
        /// Property to get/ set flag indicating that the download process is to be resumed
        /// </summary>
        public bool Resume
        {
            // Read only by the public Start. When this is true and FileName exists, the download
            // continues from the file's current length.
            get { return m_Resume; }
            set { m_Resume = value; }
        }

        /// <summary>
        /// Property to get/ set flag indicating that the download process is to cancelled
        /// </summary>
        public bool Cancel
        {
            // The worker polls this after every chunk. Setting it mid-download ends the loop and
            // leaves the state Stopped, unless Pause is also set.
            get { return m_Cancel; }
            set { m_Cancel = value; }
        }

        /// <summary>
        /// Property to get/ set flag indicating that the download process is to paused
        /// </summary>
        public bool Pause
        {
            // The worker polls this after every chunk. It wins over Cancel: the loop ends, the
            // state becomes Paused and the partial file stays in place.
            get { return m_Pause; }
            set { m_Pause = value; }
        }

        /// <summary>
        /// Method to call start method of the downloader class
        /// </summary>
        public void Start()
        {
            // Failures here, such as FileInfo throwing on an invalid path, are swallowed. No
            // thread then starts and no event is raised.
            try
            {
                //initialize the starting point
                m_StartPoint = 0;
                //a paused or cancelled download runs again
                m_Stop = false;
                //check if local file exists
                if (m_Resume)
                {
                    // Example: a 400-byte partial file gives a start point of 400, so the request
                    // asks for bytes from offset 400 onward and the body is appended.
                    if (File.Exists(m_FileName))
                    {
                        //get file information of the file
                        FileInfo fi = new FileInfo(m_FileName);
                        //set starting point as file size
                        m_StartPoint = fi.Length;
                        //destroy object
                        fi = null;
                    }
                }
                //call overloaded start method
                Start(m_DownloadUrl, m_FileName, m_StartPoint);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Start method that take complete URL and complete local path as parameter
        /// </summary>
        /// <param name="url">URL of the remote file</param>
        /// <param name="path">Local path</param>
        /// <param name="startPoint">Start point</param>
        private void Start(string url, string path, long startPoint)
        {
            // Failures in creating or starting the thread are swallowed the same way, and
            // DownloadState stays unchanged.
            try
            {
                // ParameterizedThreadStart passes a single object, so url, path and offset travel
                // in one list. DoWork reads them back by index 0, 1 and 2.
                List<object> arguments = new List<object>();
                arguments.Add(url);
                arguments.Add(path);
                arguments.Add(startPoint);
                //create thread to download
                Thread workerThread = new Thread(new ParameterizedThreadStart(DoWork));
                // A background thread does not keep the process alive, so exiting the application
                // abandons an unfinished download.
                workerThread.IsBackground = true;
                workerThread.Start(arguments);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method to download file
        /// </summary>
        /// <param name="objArguments">List of arguments</param>
        private void DoWork(object objArguments)
        {
            // These ServicePointManager settings apply to the whole process. Turning off Expect:
            // 100-continue and raising the per-host connection limit affect every later
            // HttpWebRequest in the program.
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            
            //Recieve parameters
            List<object> arguments = (List<object>)objArguments;
            //WebRequest from where the file is to be downloaded
            HttpWebRequest FileDownloadRequest = null;
            //Response of the above request
            HttpWebResponse FileDownloadResponse = null;
            //Stream to read file
            Stream SourceStream = null;
            //Stream to write file
            Stream TargetStream = null;
            //Mark the process as completed
            bool Completed = false;

            try
            {
                //create a request to file to be downloaded
                FileDownloadRequest = (HttpWebRequest)WebRequest.Create((string)arguments[0]);
                if (m_UseProxy)
                {
                    //create object of WebProxy
                    WebProxy wp = new WebProxy(m_Address, m_Port);
                    //set proxy for the request
                    FileDownloadRequest.Proxy = wp;
                }
                //set starting point of the request
                if (System.Convert.ToInt64(arguments[2]) > 0)
                {
                    // HttpWebRequest treats Range as a restricted header that cannot be set
                    // through the Headers collection. The non-public AddWithoutValidate method is
                    // therefore looked up by reflection and invoked on the request's header
                    // collection.
                    MethodInfo mi = typeof(WebHeaderCollection).GetMethod("AddWithoutValidate", BindingFlags.Instance | BindingFlags.NonPublic);
                    string sHeaderName = "Range";
                    // The end position is left empty, which gives an open-ended range. With offset
                    // 400 the header value is bytes=400-.
                    string sHeaderValue = string.Format("bytes={0}-{1}", System.Convert.ToInt64(arguments[2]), string.Empty);
                    mi.Invoke(FileDownloadRequest.Headers, new object[] { sHeaderName, sHeaderValue });
                }

                FileDownloadRequest.UserAgent = "Mozilla/5.0";
                FileDownloadRequest.Method = "GET";
                System.Net.Cache.RequestCachePolicy noCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                FileDownloadRequest.CachePolicy = noCachePolicy;
                // A Timeout of int.MaxValue waits for the response without practical limit.
                // NoCacheNoStore keeps the local cache from answering or storing the request.
                FileDownloadRequest.Timeout = int.MaxValue;
                // DefaultCredentials sends the current Windows user's credentials when the server
                // asks for authentication.
                FileDownloadRequest.Credentials = CredentialCache.DefaultCredentials;

                //retrieve the response from the server
                FileDownloadResponse = (HttpWebResponse)FileDownloadRequest.GetResponse();
                //a server that ignores the range sends the whole file, which replaces the partial one
                if (FileDownloadResponse.StatusCode != HttpStatusCode.PartialContent)
                {
                    // Resetting the offset to 0 has two effects: the size below is computed from
                    // the full length, and the file is opened with FileMode.Create, which
                    // truncates what was there.
                    arguments[2] = 0L;
                }

                //ask the server for the file size and store it; -1 when the server does not tell it (chunked transfer)
                m_FileSize = FileDownloadResponse.ContentLength < 0 ? -1 : FileDownloadResponse.ContentLength + System.Convert.ToInt64(arguments[2]);
                //open stream to read file
                SourceStream = FileDownloadResponse.GetResponseStream();

                //use FileStream object for writing downloaded file
                if (System.Convert.ToInt64(arguments[2]) == 0)
                {
                    // FileShare.None keeps any other handle, including a second downloader on the
                    // same path, from opening the file while it is being written.
                    TargetStream = new FileStream((string)arguments[1], FileMode.Create, FileAccess.Write, FileShare.None);
                }
                else
                {
                    // Append positions the stream at the end of the partial file, so
                    // TargetStream.Length below counts both the old and the new bytes.
                    TargetStream = new FileStream((string)arguments[1], FileMode.Append, FileAccess.Write, FileShare.None);
                }

                //file parts are downloaded, the default is 2kb
                int bytesSize = 0;
                byte[] downBuffer = new byte[2048];

                // Set only after the response and both streams are open. An earlier failure skips
                // this line and goes straight to the catch, which sets ErrorOccured.
                m_DownloadState = enumDownloadState.Downloading;

                //identified that the process was completed
                while ((bytesSize = SourceStream.Read(downBuffer, 0, downBuffer.Length)) > 0)
                {
                    // write the downloaded stream to FileStream
                    TargetStream.Write(downBuffer, 0, bytesSize);

                    // Reading the file length, rather than adding up bytesSize, includes the bytes
                    // kept from a resumed run.
                    m_ReceiveSize = TargetStream.Length;

                    // Percentage of the whole file, in whole numbers. Example: a 400-byte start
                    // with a ContentLength of 600 gives m_FileSize 1000; after one 100-byte read
                    // the file holds 500 bytes, so 500*100/1000 = 50. The > 0 test avoids dividing
                    // by zero and reports 0 throughout when the size is unknown (-1).
                    m_Progress = m_FileSize > 0 ? System.Convert.ToInt32(TargetStream.Length * 100 / m_FileSize) : 0;

                    if (ProgressChanged != null)
                    {
                        // Raised on the worker thread for every chunk, so subscribers that touch
                        // UI controls must marshal to the UI thread, as frmDownload does with
                        // Invoke.
                        ProgressChanged(this, new ProgressChangedEventArgs(m_Progress, m_FileSize, m_ReceiveSize));
                    }

                    // The flags are checked only after the chunk is written and reported, so a
                    // pause or cancel takes effect at the next chunk boundary.
                    if (m_Cancel || m_Pause)
                    {
                        m_Stop = true;
                    }

                    if (m_Stop)
                    {
                        break;
                    }
                }
            }
            catch (WebException ex)
            {
                //to check for the response code stating that the request range could not be satisfied by the server

                bool bNotEdited = false;

                // ex.Response is null when no HTTP reply arrived, for example on DNS or connection
                // errors. Such failures are always reported as errors.
                HttpWebResponse oResp = (HttpWebResponse)ex.Response;
                if (oResp != null)
                {
                    string responseText;
                    using (var reader = new StreamReader(oResp.GetResponseStream(), Encoding.Default))
                    {
                        responseText = reader.ReadToEnd();
                    }
                    // A 416 reply means the requested range starts at or past the end of the
                    // resource, as when the local file is already complete. This case is not
                    // reported as an error and reaches the final block with Completed still false.
                    if (oResp.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                    {
                        bNotEdited = true;
                    }
                }

                if (!bNotEdited)
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    if (DownloadError != null)
                    {
                        DownloadError(this, ex);
                    }

                    // Completed here means the outcome has already been reported. The final block
                    // below is then skipped, so no second event is raised.
                    Completed = true;
                }
            }
            catch (Exception ex)
            {
                m_DownloadState = enumDownloadState.ErrorOccured;
                if (DownloadError != null)
                {
                    DownloadError(this, ex);
                }

                Completed = true;
            }
            finally
            {
                //clean all the objects used
                if (FileDownloadRequest != null)
                {
                    FileDownloadRequest = null;
                }
                if (FileDownloadResponse != null)
                {
                    // Closing happens on every path, so the file handle is released before any
                    // Complete or Cancelled listener runs.
                    FileDownloadResponse.Close();
                }
                if (SourceStream != null)
                {
                    SourceStream.Close();
                }
                if (TargetStream != null)
                {
                    TargetStream.Close();
                }
            }

            // Reached after a normal end of stream, a pause or cancel, or a 416 reply. Errors that
            // were already reported set Completed and skip this block.
            if (!Completed)
            {
                //check if the process is to be cancelled
                if (m_Stop)
                {
                    // The Cancelled event is raised for both pause and cancel. The file is left in
                    // place in both cases, so a later Start with Resume can continue it.
                    if (m_Pause)
                    {
                        m_DownloadState = enumDownloadState.Paused;
                    }
                    else
                    {
                        m_DownloadState = enumDownloadState.Stopped;
                    }

                    if (Cancelled != null)
                    {
                        Cancelled(this, new System.EventArgs());
                    }
                }
                else//in case the process is not to be cancelled and file is not sucessfully downloaded completly
                {
                    //verify completed file, where its size is known
                    if (m_FileSize >= 0 && m_ReceiveSize != m_FileSize)
                    {
                        // A size mismatch is reported through DownloadError with a plain
                        // Exception, for example 900 of 1000 bytes when the stream ended early.
                        // When the size is unknown (-1), any length counts as complete.
                        Exception ex = new Exception();
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        if (DownloadError != null)
                        {
                            DownloadError(this, ex);
                        }
                    }
                    else
                    {
                        // The state is set before Complete is raised, so a handler that reads
                        // DownloadState sees Completed.
                        m_DownloadState = enumDownloadState.Completed;
                        if (Complete != null)
                        {
                            Complete(this, new System.EventArgs());
                        }
                    }
                }
            }
        }
    }
}
