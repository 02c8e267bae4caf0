/*
 * Event argument types the updater passes to its handlers. Each is a read-only snapshot: its
 * values are fixed by its constructor and exposed only through getters. The download events share
 * one abstract base that carries the server and local file in three forms: full name, folder and
 * bare name. The started and progress variants add only a file length or a chunk size. Deletion,
 * decompression and the update list each have their own argument type, and errors carry a short
 * message apart from its details.
 */
using System;

namespace BurracoWebUpdaterZIP
{
    /// <summary>
    /// Arguments of the Error event.
    /// </summary>
    public class ErrorEvtArgs : EventArgs
    {
        /// <summary>
        /// The tests match Error handlers against this text, for example "Nome file non valido:
        /// ../evil.txt.zip", so changing its wording changes what handlers see.
        /// </summary>
        private string m_sErrMsg;
        /// <summary>
        /// Longer text kept apart from ErrMsg, so a handler can show the short message and still
        /// have the details.
        /// </summary>
        private string m_sErrDetails;

        public ErrorEvtArgs(string p_sErrMsg, string p_sErrDetails)
        {
            m_sErrMsg = p_sErrMsg;
            m_sErrDetails = p_sErrDetails;
        }

        public string ErrMsg
        {
            get
            {
                return m_sErrMsg;
            }
        }

        public string ErrDetails
        {
            get
            {
                return m_sErrDetails;
            }
        }
    }

    /// <summary>
    /// The file being downloaded, on the server and on the local disk: full name, folder and name.
    /// </summary>
    public abstract class DownloadFileArgs : EventArgs
    {
        private string m_sFullServerFileName;
        private string m_sFullLocalFileName;
        private string m_sPathServerFileName;
        private string m_sPathLocalFileName;
        private string m_sServerFileName;
        private string m_sLocalFileName;

        /// <summary>
        /// The constructor is protected, so only the derived event types can build it. All six
        /// arguments are strings grouped by form (full, folder, bare) with server before local in
        /// each pair. A caller that swaps two of them compiles fine and only mislabels the names.
        /// </summary>
        protected DownloadFileArgs(string p_sFullServerFileName, string p_sFullLocalFileName,
            string p_sPathServerFileName, string p_sPathLocalFileName,
            string p_sServerFileName, string p_sLocalFileName)
        {
            m_sFullServerFileName = p_sFullServerFileName;
            m_sFullLocalFileName = p_sFullLocalFileName;
            m_sPathServerFileName = p_sPathServerFileName;
            m_sPathLocalFileName = p_sPathLocalFileName;
            m_sServerFileName = p_sServerFileName;
            m_sLocalFileName = p_sLocalFileName;
        }

        public string FullServerFileName
        {
            get
            {
                return m_sFullServerFileName;
            }
        }

        public string FullLocalFileName
        {
            get
            {
                return m_sFullLocalFileName;
            }
        }

        public string PathServerFileName
        {
            get
            {
                return m_sPathServerFileName;
            }
        }

        public string PathLocalFileName
        {
            get
            {
                return m_sPathLocalFileName;
            }
        }

        public string ServerFileName
        {
            get
            {
                return m_sServerFileName;
            }
        }

        public string LocalFileName
        {
            get
            {
                return m_sLocalFileName;
            }
        }
    }

    /// <summary>
    /// Adds the size of the file to the shared names at the start of a download.
    /// </summary>
    public class DownloadFileStartedArgs : DownloadFileArgs
    {
        /// <summary>
        /// Stored as long, so lengths beyond the int range can be carried.
        /// </summary>
        private long m_lLengthFile;

        public DownloadFileStartedArgs(string p_sFullServerFileName, string p_sFullLocalFileName,
            string p_sPathServerFileName, string p_sPathLocalFileName,
            string p_sServerFileName, string p_sLocalFileName, long p_lLengthFile)
            : base(p_sFullServerFileName, p_sFullLocalFileName, p_sPathServerFileName,
                p_sPathLocalFileName, p_sServerFileName, p_sLocalFileName)
        {
            m_lLengthFile = p_lLengthFile;
        }

        public long LengthFile
        {
            get
            {
                return m_lLengthFile;
            }
        }
    }

    /// <summary>
    /// Adds one chunk count to the shared names. To show progress, a handler must add these counts
    /// up itself and can compare the sum with LengthFile from the started event.
    /// </summary>
    public class DownloadingFileArgs : DownloadFileArgs
    {
        /// <summary>
        /// An int is enough here, because it holds the size of one read and not the size of the
        /// file.
        /// </summary>
        private int m_iByteDownloaded;

        public DownloadingFileArgs(string p_sFullServerFileName, string p_sFullLocalFileName,
            string p_sPathServerFileName, string p_sPathLocalFileName,
            string p_sServerFileName, string p_sLocalFileName, int p_iByteDownloaded)
            : base(p_sFullServerFileName, p_sFullLocalFileName, p_sPathServerFileName,
                p_sPathLocalFileName, p_sServerFileName, p_sLocalFileName)
        {
            m_iByteDownloaded = p_iByteDownloaded;
        }

        /// <summary>
        /// Bytes of the last chunk read, not the running total.
        /// </summary>
        public int ByteDownloaded
        {
            get
            {
                return m_iByteDownloaded;
            }
        }
    }

    /// <summary>
    /// Carries only the base fields; the type alone tells handlers that the download has ended.
    /// </summary>
    public class DownloadFileCompletedArgs : DownloadFileArgs
    {
        public DownloadFileCompletedArgs(string p_sFullServerFileName, string p_sFullLocalFileName,
            string p_sPathServerFileName, string p_sPathLocalFileName,
            string p_sServerFileName, string p_sLocalFileName)
            : base(p_sFullServerFileName, p_sFullLocalFileName, p_sPathServerFileName,
                p_sPathLocalFileName, p_sServerFileName, p_sLocalFileName)
        {
        }
    }

    /// <summary>
    /// Holds only local names, because a deletion touches no server file.
    /// </summary>
    public class DeleteBurracoFileCompletedArgs : EventArgs
    {
        private string m_sFullLocalFileName;
        private string m_sPathLocalFileName;
        private string m_sLocalFileName;

        public DeleteBurracoFileCompletedArgs(string p_sFullLocalFileName, string p_sPathLocalFileName, string p_sLocalFileName)
        {
            m_sFullLocalFileName = p_sFullLocalFileName;
            m_sPathLocalFileName = p_sPathLocalFileName;
            m_sLocalFileName = p_sLocalFileName;
        }

        public string FullLocalFileName
        {
            get
            {
                return m_sFullLocalFileName;
            }
        }

        public string PathLocalFileName
        {
            get
            {
                return m_sPathLocalFileName;
            }
        }

        public string LocalFileName
        {
            get
            {
                return m_sLocalFileName;
            }
        }
    }

    /// <summary>
    /// Mixes local and server data: the full local name, a base local folder and the server file
    /// name. It has no bare local name.
    /// </summary>
    public class DecompressionBurracoFileCompletedArgs : EventArgs
    {
        private string m_sFullLocalFileName;
        private string m_sBaseLocalPath;
        private string m_sServerFileName;

        public DecompressionBurracoFileCompletedArgs(string p_sFullLocalFileName, string p_sBaseLocalPath, string p_sServerFileName)
        {
            m_sFullLocalFileName = p_sFullLocalFileName;
            m_sBaseLocalPath = p_sBaseLocalPath;
            m_sServerFileName = p_sServerFileName;
        }

        public string FullLocalFileName
        {
            get
            {
                return m_sFullLocalFileName;
            }
        }

        public string BaseLocalPath
        {
            get
            {
                return m_sBaseLocalPath;
            }
        }

        public string ServerFileName
        {
            get
            {
                return m_sServerFileName;
            }
        }
    }

    public class DownloadUpdateListCompletedArgs : EventArgs
    {
        private int m_iNumberFiles;

        /// <summary>
        /// In the tests a list with four entries reports 4, even though one of them is skipped.
        /// </summary>
        public DownloadUpdateListCompletedArgs(int p_iNumberFiles)
        {
            m_iNumberFiles = p_iNumberFiles;
        }

        /// <summary>
        /// Number of file entries in the update list, whether or not they need an update.
        /// </summary>
        public int NumberFiles
        {
            get
            {
                return m_iNumberFiles;
            }
        }
    }
}
