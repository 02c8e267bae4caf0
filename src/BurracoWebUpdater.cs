/*
 * Updates a program from an HTTP server in phases driven by Update. It fetches an XML update list,
 * compares each listed file's version with the local copy, downloads the needed ZIP archives to
 * DownloadPath, unpacks them, copies the unpacked files into ProgramPath, deletes the archives,
 * the unpacked files and any files flagged for removal, and finally deletes the list. Update loops
 * on m_usUpdateState, and each phase sets the next state or UpdateFailed, which ends the loop.
 * Downloads and unpacking run through delegates started with BeginInvoke and awaited at once with
 * EndInvoke, so each call blocks while the work runs on a thread-pool thread. Workers report
 * failure through shared flags and state fields rather than return values, and progress and errors
 * go out through events.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Diagnostics;

using ICSharpCode.SharpZipLib.Zip;
using System.Xml;

using log4net;
using log4net.Config;

namespace BurracoWebUpdaterZIP
{
	public class BurracoWebUpdater
	{
		/// <summary>
		/// Static, so all instances share one logger and each constructor reassigns it; the methods
		/// call it without null checks.
		/// </summary>
		private static ILog m_iLogger;

		/// <summary>
		/// Events for each step of a run. Events fired from the download and unpack workers run on
		/// that worker's thread-pool thread while Update waits for it.
		/// </summary>
		public event DeleteBurracoFileCompletedDelegate DeleteBurracoFileCompleted;
		public event DownloadStartedDelegate DownloadStarted;
		public event DownloadingDelegate DownloadingBurracoFile;
		public event DownloadFileCompletedDelegate DownloadBurracoFileCompleted;
		public event CompareVersionPhaseCompletedDelegate CompareVersionPhaseCompleted;
		public event DownloadUpdateListCompletedDelegate DownloadBurracoUpdateListCompleted;
		public event DownloadPhaseCompletedDelegate DownloadPhaseCompleted;
		public event DecompressionBurracoFileCompletedDelegate DecompressionBurracoFileCompleted;
		public event DecompressionFilesPhaseCompletedDelegate DecompressionFilesPhaseCompleted;
		public event UpdateCompletedDelegate UpdateCompleted;
		public event ErrorDelegate Error;

		/// <summary>
		/// Configuration set through the properties before Update. File names are appended straight
		/// onto DownloadPath and ProgramPath, so both are expected to end with a backslash; the
		/// path slicing that compares a last-backslash index with Length - 1 relies on this.
		/// m_sBaseServerPath is filled from the update list, not set by callers.
		/// </summary>
		private string m_sDownloadPath = string.Empty;
		private string m_sProgramPath = string.Empty;
		private string m_sServerURL = string.Empty;
		private ServerType m_stServerType;
		private string m_sBaseServerPath = string.Empty;

		/// <summary>
		/// Current phase of Update's loop and the state of the current download. The catch blocks
		/// in the workers read m_usUpdateState to pick which failure flag to set, then overwrite it
		/// with UpdateFailed.
		/// </summary>
		private UpdateState m_usUpdateState;
		private DownloadState m_dsState;

		/// <summary>
		/// Per-download state shared by Update, GetResponseAsync and ReadAsync. Update creates the
		/// request, GetResponseAsync fills in the response and its stream, and ReadAsync reads that
		/// stream in 1024-byte chunks into m_fsFileStream.
		/// </summary>
		private HttpWebRequest m_httpwrRequest = null;
		private HttpWebResponse m_httpwrResponse = null;
		private Stream m_sResponseStream = null;
		private int m_iByteRead = -1;
		private int m_iTotalByteRead = -1;
		private BinaryWriter m_bwWriteStream = null;
		private FileStream m_fsFileStream = null;
		private byte [] m_bBufferRead = null;
		private byte [] m_bBufferWrite = null;

		/// <summary>
		/// Set by the workers and checked by Update after each EndInvoke. Update clears them before
		/// each request so that a value left from an earlier file does not stop the run.
		/// </summary>
		private bool m_bFailDownloadUpdateList;
		private bool m_bFailDownloadBurracoFile;
		private bool m_bFailDecompressBurracoFile;

		/// <summary>
		/// Work lists for one run, cleared at its start. Compare holds [name, version, remove]
		/// triples from the list. Download holds the archives to fetch. Delete and Update each
		/// receive every archive that unpacked. Remove holds the names to delete from ProgramPath.
		/// </summary>
		private ArrayList m_alFilesToCompare;
		private ArrayList m_alFilesToDownload;
		private ArrayList m_alFilesToDelete;
		private ArrayList m_alFilesToUpdate;
		private ArrayList m_alFilesToRemove;

		Uri uriUpdateList;
		Uri uriUpdateFile;

		/// <summary>
		/// Names of the file being processed, read by the workers and copied into event args. Base
		/// names are folder or URL prefixes, short names are relative, and full names are base plus
		/// short. DecompressFileAsync slices its argument by the length of m_sBaseFileLocalName, so
		/// that field must hold the download path when it runs.
		/// </summary>
		private string m_sFullFileServerName = string.Empty;
		private string m_sFullFileLocalName = string.Empty;
		private string m_sBaseFileServerName = string.Empty;
		private string m_sBaseFileLocalName = string.Empty;
		private string m_sFlagRemoveFile = string.Empty;
				
		private string m_sFileServerName = string.Empty;
		private string m_sFileLocalName = string.Empty;
		private string m_sVersionFileServerName = string.Empty;

		/// <summary>
		/// Local path of the downloaded list, kept apart from m_sFullFileLocalName because that
		/// field is overwritten for every later file; the parse phase and the final delete phase
		/// read it.
		/// </summary>
		private string m_sFullUpdateListLocalName = string.Empty;

		/// <summary>
		/// Resets every field and creates the buffers and work lists. If anything throws, the error
		/// is logged only when the logger already exists, and it is reported through Error, though
		/// no handler can be attached while the constructor is still running.
		/// </summary>
		public BurracoWebUpdater()
		{
			ErrorEvtArgs eea = null;

			try
			{
				m_sDownloadPath = string.Empty;
				m_sProgramPath = string.Empty;
				m_sServerURL = string.Empty;
				m_stServerType = ServerType.Undefined;
				m_sBaseServerPath = string.Empty;
				m_usUpdateState = UpdateState.PhaseUndefined;
				m_dsState = DownloadState.Undefined;

				m_sFullFileServerName = string.Empty;
				m_sFullFileLocalName = string.Empty;
				m_sBaseFileServerName = string.Empty;
				m_sBaseFileLocalName = string.Empty;
				m_sFileServerName = string.Empty;
				m_sFileLocalName = string.Empty;
				m_sVersionFileServerName = string.Empty;

				m_sFullUpdateListLocalName = string.Empty;

				m_alFilesToCompare = new ArrayList();
				m_alFilesToDownload = new ArrayList();
				m_alFilesToDelete	= new ArrayList();
				m_alFilesToUpdate	= new ArrayList();
				m_alFilesToRemove	= new ArrayList();

				m_httpwrRequest = null;
				m_httpwrResponse = null;

				m_bBufferRead = new byte [1024];
				m_bBufferWrite = new byte [1024];

				m_iLogger = log4net.LogManager.GetLogger(this.GetType());

			}
			catch (Exception ex)
			{
				if (m_iLogger != null)
					m_iLogger.Error("ErrMsg = " + ex.Message + "\nStackTrace =\n" + ex.StackTrace);
                
				eea = new ErrorEvtArgs(ex.Message, string.Empty);
				OnError(this, eea);

			}
		}

		/// <summary>
		/// Local folder where the list and the archives are downloaded and unpacked; Update creates
		/// it if it is missing.
		/// </summary>
		public string DownloadPath
		{
			get
			{
				return m_sDownloadPath;
			}
			set
			{
				m_sDownloadPath = value;
			}
		}

		/// <summary>
		/// Folder of the installed program; local versions are read here and unpacked files are
		/// copied here.
		/// </summary>
		public string ProgramPath
		{
			get
			{
				return m_sProgramPath;
			}
			set
			{
				m_sProgramPath = value;
			}
		}

		/// <summary>
		/// Full address of the XML update list; the text after its last '/' becomes the local name
		/// of the list.
		/// </summary>
		public string ServerURL
		{
			get
			{
				return m_sServerURL;
			}
			set
			{
				m_sServerURL = value;
			}
		}
		
		/// <summary>
		/// Update acts only when this is ServerType.Http; with any other value, Update returns
		/// without doing anything or raising any event.
		/// </summary>
		public ServerType ServerType
		{
			get
			{
				return m_stServerType;
			}
			set
			{
				m_stServerType = value;
			}
		}


		/// <summary>
		/// Each On helper raises its event only when a handler is attached; with no handler the
		/// call does nothing.
		/// </summary>
		private void OnDeleteBurracoFileCompleted(object sender, DeleteBurracoFileCompletedArgs dbfca)
		{
			if (DeleteBurracoFileCompleted != null)
				DeleteBurracoFileCompleted(sender, dbfca);
		}

		private void OnDownloadStarted(object sender, DownloadFileStartedArgs dfsa)
		{
			if (DownloadStarted != null)
				DownloadStarted(sender, dfsa);
		}

		private void OnDownloadingBurracoFile(object sender, DownloadingFileArgs dfa)
		{
			if (DownloadingBurracoFile != null)
				DownloadingBurracoFile(sender, dfa);
		}

		private void OnDownloadBurracoFileCompleted(object sender, DownloadFileCompletedArgs dfca)
		{
			if (DownloadBurracoFileCompleted != null)
				DownloadBurracoFileCompleted(sender, dfca);
		}

		private void OnCompareVersionPhaseCompleted(object sender, EventArgs e)
		{
			if (CompareVersionPhaseCompleted != null)
				CompareVersionPhaseCompleted(sender, e);
		}

		private void OnDownloadBurracoUpdateListCompleted(object sender, DownloadUpdateListCompletedArgs dulca)
		{
			if (DownloadBurracoUpdateListCompleted != null)
				DownloadBurracoUpdateListCompleted(sender, dulca);
		}

		private void OnDownloadPhaseCompleted(object sender, EventArgs e)
		{
			if (DownloadPhaseCompleted != null)
				DownloadPhaseCompleted(sender, e);
		}

		private void OnDecompressionBurracoFileCompleted(object sender, DecompressionBurracoFileCompletedArgs dbfca)
		{
			if (DecompressionBurracoFileCompleted != null)
				DecompressionBurracoFileCompleted(sender, dbfca);
		}

		private void OnDecompressionFilesPhaseCompleted(object sender, EventArgs e)
		{
			if (DecompressionFilesPhaseCompleted != null)
				DecompressionFilesPhaseCompleted(sender, e);
		}

		private void OnUpdateCompleted(object sender, EventArgs e)
		{
			if (UpdateCompleted != null)
				UpdateCompleted(sender, e);
		}

		private void OnError(object sender, ErrorEvtArgs eea)
		{
			if (Error != null)
				Error(sender, eea);
		}

		/// <summary>
		/// Unpacks one ZIP into the folder that holds it. Each entry is written by file name alone,
		/// so folders inside the archive are dropped and entries with the same name overwrite one
		/// another. Failure sets m_bFailDecompressBurracoFile for Update to check. A null or empty
		/// name leaves the update state unchanged, while an exception also sets UpdateFailed.
		/// </summary>
		private delegate void DecompressFileAsyncDelegate(string p_sFileName);
		private void DecompressFileAsync(string p_sFileName)
		{
			ZipInputStream zis = null;
			ErrorEvtArgs eea = null;
			FileStream fsFileOut = null;
			ZipEntry zeEntry = null;
			string sFileName = string.Empty;
			int iSize = 2048;
			byte [] bData;

			try
			{
				// Null and empty names take the same failure path, and neither opens a file.
				if (p_sFileName == null)
				{
					m_iLogger.Error("File non specificato.");
					m_bFailDecompressBurracoFile = true;
					eea = new ErrorEvtArgs("File non specificato.", string.Empty);
					OnError(this, eea);

					return;
				}
                
				if (p_sFileName.Equals(string.Empty))
				{
					m_iLogger.Error("File non specificato.");
					m_bFailDecompressBurracoFile = true;
					eea = new ErrorEvtArgs("File non specificato.", string.Empty);
					OnError(this, eea);

					return;
				}

				zis = new ZipInputStream(File.OpenRead(p_sFileName));

				m_iLogger.Debug("p_sFileName = " + p_sFileName);
				// With m_sBaseFileLocalName "C:\dl\" (length 6) and "C:\dl\bin\p.zip", lio is 9
				// and the slice is "bin", so entries go to "C:\dl\bin\". For "C:\dl\p.zip", lio is
				// 5, which equals length minus one, so the slice is empty and sDirName becomes
				// "\".
				int lio = p_sFileName.LastIndexOf('\\');
				m_iLogger.Debug("lio = " + lio);
				string sDirectoryName = p_sFileName.Substring(m_sBaseFileLocalName.Length, (lio == (m_sBaseFileLocalName.Length - 1) ? 0 : lio - m_sBaseFileLocalName.Length));
				m_iLogger.Debug("sDirectoryName = " + sDirectoryName);
				string sDirName =  !sDirectoryName.Equals(string.Empty) ? sDirectoryName + @"\" : @"\";
				m_iLogger.Debug("sDirName = " + sDirName);
				while ((zeEntry = zis.GetNextEntry()) != null)
				{
					string zipFileName = Path.GetFileName(zeEntry.Name);
					m_iLogger.Debug("zipFileName = " + zipFileName);

					sFileName = m_sBaseFileLocalName + sDirName + zipFileName;
					m_iLogger.Debug("sFileName = " + sFileName);

					// The target folder is checked for each entry, since the first entry written
					// there may also create the folder.
					if (!Directory.Exists(Path.GetDirectoryName(sFileName)))
						Directory.CreateDirectory(Path.GetDirectoryName(sFileName));

					fsFileOut = File.Create(sFileName);

					// Copies the entry in 2048-byte chunks until Read returns zero, which marks
					// the end of the current entry, not of the whole archive.
					iSize = 2048;
					bData = new byte[iSize];
					while (true)
					{
						iSize = zis.Read(bData, 0, bData.Length);
						if (iSize <= 0)
						{
							break;
						}
						else
						{
							fsFileOut.Write(bData, 0, iSize);
						}
					}

					fsFileOut.Flush();
					fsFileOut.Close();

					fsFileOut = null;
				}

				zis.Close();

				zis = null;
			}
			catch (Exception ex)
			{
				m_iLogger.Error("\nErrMsg = " + ex.Message + "\nStackTrace =\n" + ex.StackTrace);
				// Closes any half-written file and the archive so their handles are released; a
				// partly written output file stays on disk.
				if (fsFileOut != null)
					fsFileOut.Close();
				if (zis != null)
					zis.Close();
				m_usUpdateState = UpdateState.UpdateFailed;
				m_bFailDecompressBurracoFile = true;
				eea = new ErrorEvtArgs(ex.Message, string.Empty);
				OnError(this, eea);
			}
		}

		/// <summary>
		/// Streams the response body into m_sFullFileLocalName, creating its folder and truncating
		/// any existing file. It raises DownloadingBurracoFile for each chunk with that chunk's
		/// byte count rather than a running total, then raises DownloadBurracoFileCompleted once
		/// the stream ends.
		/// </summary>
		private delegate void ReadAsyncDelegate();
		private void ReadAsync()
		{
			ErrorEvtArgs eea;
			DownloadingFileArgs dfa;

			try
			{
				m_iByteRead = 0;
				m_iTotalByteRead = 0;

				string sfileDir = Path.GetDirectoryName(m_sFullFileLocalName);
				if (!Directory.Exists(sfileDir))
					Directory.CreateDirectory(sfileDir);

				if (File.Exists(m_sFullFileLocalName))
				{
					m_fsFileStream = new FileStream(m_sFullFileLocalName, FileMode.Truncate);
				}
				else
				{
					m_fsFileStream = new FileStream(m_sFullFileLocalName, FileMode.Create);
				}

				m_bwWriteStream = new BinaryWriter(m_fsFileStream);

				m_iByteRead = m_sResponseStream.Read(m_bBufferRead, 0, m_bBufferRead.Length);
				// Stops when Read returns zero or when the total reaches ContentLength; a
				// ContentLength of -1 (unknown) leaves the end of the stream as the only stop.
				// Example: ContentLength 2500 with full 1024-byte reads writes 1024, 1024 and 452,
				// after which the total equals 2500 and the loop ends.
				while ((m_iByteRead > 0) && 
					((m_httpwrResponse.ContentLength < 0) || (m_iTotalByteRead < m_httpwrResponse.ContentLength)))
				{
					dfa = new DownloadingFileArgs(m_sFullFileServerName, m_sFullFileLocalName,
						Path.GetDirectoryName(m_sFullFileServerName), 
						Path.GetDirectoryName(m_sFullFileLocalName),
						m_sFileServerName, m_sFileLocalName, m_iByteRead);

					OnDownloadingBurracoFile(this, dfa);

					if (m_bwWriteStream != null)
					{
						m_bwWriteStream.Write(m_bBufferRead, 0, m_iByteRead);
					}

					m_iTotalByteRead += m_iByteRead;

					m_iByteRead = m_sResponseStream.Read(m_bBufferRead, 0, m_bBufferRead.Length);
				}

				m_sResponseStream.Close();
				m_bwWriteStream.Close();
				m_fsFileStream.Close();

				m_bwWriteStream = null;
				m_fsFileStream = null;

				m_dsState = DownloadState.DownloadCompleted;

				DownloadFileCompletedArgs dfca = new DownloadFileCompletedArgs(m_sFullFileServerName, m_sFullFileLocalName,
					Path.GetDirectoryName(m_sFullFileServerName), 
					Path.GetDirectoryName(m_sFullFileLocalName),
					m_sFileServerName, m_sFileLocalName);

				OnDownloadBurracoFileCompleted(this, dfca);
			}
			catch (Exception ex)
			{
				m_iLogger.Error("ErrMsg = " + ex.Message + "\nStackTrace =\n" + ex.StackTrace);
				
				// The flag set here depends on the phase the caller stored in m_usUpdateState
				// before starting the request; after EndInvoke, Update checks the flag, not the
				// state.
				if (m_usUpdateState == UpdateState.PhaseDownloadFiles)
					m_bFailDownloadBurracoFile = true;
				else if (m_usUpdateState == UpdateState.PhaseDownloadingUpdateList)
					m_bFailDownloadUpdateList = true;
				
				m_usUpdateState = UpdateState.UpdateFailed;
				
				eea = new ErrorEvtArgs(ex.Message, string.Empty);
				OnError(this, eea);
			}
		}

		/// <summary>
		/// Sends the request Update prepared, raises DownloadStarted with the announced
		/// ContentLength, and runs ReadAsync on another pool thread, waiting for it to finish. An
		/// exception from GetResponse, which includes an HTTP error status raised as a
		/// WebException, sets the same phase-chosen failure flag that ReadAsync uses.
		/// </summary>
		private delegate void GetResponseAsyncDelegate();
		private void GetResponseAsync()
		{
			ErrorEvtArgs eea;
			DownloadFileStartedArgs dfsa;

			try
			{
				m_httpwrResponse = (HttpWebResponse) m_httpwrRequest.GetResponse();

                m_sResponseStream = m_httpwrResponse.GetResponseStream();

				m_iLogger.Debug("m_httpwrResponse.ContentLength = " + m_httpwrResponse.ContentLength);

				dfsa = new DownloadFileStartedArgs(m_sFullFileServerName, m_sFullFileLocalName,
					Path.GetDirectoryName(m_sFullFileServerName), 
					Path.GetDirectoryName(m_sFullFileLocalName),
					m_sFileServerName, m_sFileLocalName, m_httpwrResponse.ContentLength);

				OnDownloadStarted(this, dfsa);

				m_dsState = DownloadState.DownloadStarted;

				ReadAsyncDelegate rad = new ReadAsyncDelegate(ReadAsync);
				IAsyncResult iar = rad.BeginInvoke(null, null);
				// EndInvoke blocks until ReadAsync returns; ReadAsync catches its own exceptions,
				// so its failures reach the caller only through the flags.
				rad.EndInvoke(iar);
			}
			catch (Exception ex)
			{
				m_iLogger.Error("ErrMsg = " + ex.Message + "\nStackTrace =\n" + ex.StackTrace);
				
				eea = new ErrorEvtArgs(ex.Message, string.Empty);
				OnError(this, eea);

				if (m_usUpdateState == UpdateState.PhaseDownloadFiles)
				{
					m_iLogger.Debug("m_bFailDownloadBurracoFile = true;");
					m_bFailDownloadBurracoFile = true;
				}
				else if (m_usUpdateState == UpdateState.PhaseDownloadingUpdateList)
				{
					m_iLogger.Debug("m_bFailDownloadUpdateList = true;");
					m_bFailDownloadUpdateList = true;
				}

				m_usUpdateState = UpdateState.UpdateFailed;
			}
		}

		/// <summary>
		/// Runs the full update and returns once the state is UpdateCompleted or UpdateFailed. Any
		/// exception that escapes a phase, such as an invalid file name, malformed XML or a
		/// non-numeric version, lands in the outer catch, which sets UpdateFailed and raises Error.
		/// Branches are chosen by state, so their order in the code is not the run order: list
		/// download, parse, compare, download, unpack, update, delete archives, delete list.
		/// </summary>
		public void Update()
		{
			FileVersionInfo fviLocalDll;
			XmlDocument xmlUpdateList = null;
			XmlNodeList xmlNodeList;
			XmlNode xmlNode;
			XmlAttribute xmlAttribute;
			XmlNodeList xmlFileList;
			ErrorEvtArgs eea = null;
			DownloadUpdateListCompletedArgs dulca;
			DownloadFileCompletedArgs dfca;
			DecompressionBurracoFileCompletedArgs dbfca;
			DeleteBurracoFileCompletedArgs dbfca2;
			ArrayList al1, al2;
			int i = -1, iIndex;
			bool bFailUpdateFile;

			try
			{
				if (m_stServerType == ServerType.Http)
				{
					m_usUpdateState = UpdateState.PhaseDownloadUpdateList;
					// Clearing the lists lets a repeated call on the same instance start from
					// nothing.
					m_alFilesToCompare.Clear();
					m_alFilesToDownload.Clear();
					m_alFilesToDelete.Clear();
					m_alFilesToUpdate.Clear();
					m_alFilesToRemove.Clear();
					while ((m_usUpdateState != UpdateState.UpdateCompleted) &&
						(m_usUpdateState != UpdateState.UpdateFailed))
					{
						if (m_usUpdateState == UpdateState.PhaseDownloadUpdateList)
						{
							m_iLogger.Debug("Fase di scaricamento della lista di aggiornamento dei files.");

							// Example: a ServerURL ending in "/upd/list.xml" gives "list.xml",
							// which is saved as DownloadPath + "list.xml".
							int lio = m_sServerURL.LastIndexOf("/");
							string sUpdateListName = m_sServerURL.Substring(lio + 1);
							m_sFileServerName = sUpdateListName;
							m_sFileLocalName = sUpdateListName;

							m_sBaseFileServerName = m_sServerURL;
							m_sBaseFileLocalName = m_sDownloadPath;

							m_sFullFileServerName = m_sBaseFileServerName;
							m_sFullFileLocalName = m_sBaseFileLocalName + m_sFileLocalName;

							m_iLogger.Debug("m_sFullFileServerName = " + m_sFullFileServerName);
							m_iLogger.Debug("m_sFullFileLocalName = " + m_sFullFileLocalName);
							m_sFullUpdateListLocalName = m_sFullFileLocalName;

							if (!Directory.Exists(m_sDownloadPath))
								Directory.CreateDirectory(m_sDownloadPath);

							uriUpdateList = new Uri(m_sFullFileServerName);

							// The state changes to PhaseDownloadingUpdateList before the request
							// so that a worker failure sets m_bFailDownloadUpdateList rather than
							// the file flag.
							m_usUpdateState = UpdateState.PhaseDownloadingUpdateList;

							m_httpwrRequest = (HttpWebRequest)WebRequest.Create(uriUpdateList);

							m_httpwrRequest.UseDefaultCredentials = true;

							m_bFailDownloadUpdateList = false;
							m_bFailDownloadBurracoFile = false;

							GetResponseAsyncDelegate grad = new GetResponseAsyncDelegate(GetResponseAsync);
							IAsyncResult iar = grad.BeginInvoke(null, null);
							grad.EndInvoke(iar);

							if (m_bFailDownloadUpdateList)
							{
								m_usUpdateState = UpdateState.UpdateFailed;
								m_iLogger.Error("Download update list failed.");
							}
							else
							{
								m_usUpdateState = UpdateState.PhaseDownloadUpdateListCompleted;
								m_iLogger.Debug("Sto per passare alla fase di analisi della lista di aggiornamento dei files.");
							}
						}
						else if (m_usUpdateState == UpdateState.PhaseDownloadUpdateListCompleted)
						{
							m_iLogger.Debug("Fase di analisi della lista di aggiornamento dei files.");

							// A download that reported no failure but left no file ends the run as
							// failed without raising Error.
							if (File.Exists(m_sFullUpdateListLocalName))
							{
								xmlUpdateList = new XmlDocument();
								xmlUpdateList.Load(m_sFullUpdateListLocalName);

								// Only the first path element is read, and its url attribute is
								// the prefix for every archive download; a list without that
								// element or attribute throws and fails the run.
								xmlNodeList = xmlUpdateList.GetElementsByTagName("path");
								xmlNode = xmlNodeList[0];
								xmlAttribute = xmlNode.Attributes["url"];
								m_sBaseServerPath = xmlAttribute.Value;
                    
								xmlFileList = xmlUpdateList.GetElementsByTagName("file");
								dulca = new DownloadUpdateListCompletedArgs((xmlFileList != null ? xmlFileList.Count : 0));

								OnDownloadBurracoUpdateListCompleted(this, dulca);

								// Each name is checked against both folders before use, since
								// later phases join it to each of them. A name that escapes either
								// folder, for example through "..\", throws and fails the whole
								// update before any archive is downloaded. Missing version or
								// remove attributes are stored as null.
								foreach (XmlNode xnFile in xmlFileList)
								{
									string sListFileName = xnFile.Attributes["name"].Value;
									if (!IsInsideFolder(m_sDownloadPath, m_sDownloadPath + sListFileName) ||
										!IsInsideFolder(m_sProgramPath, m_sProgramPath + sListFileName))
									{
										throw new IOException("Nome file non valido: " + sListFileName);
									}

									al1 = new ArrayList();
									al1.Add(sListFileName);
									al1.Add(xnFile.Attributes["version"]?.Value);
									al1.Add(xnFile.Attributes["remove"]?.Value);
									m_alFilesToCompare.Add(al1);
								}

								m_usUpdateState = UpdateState.PhaseCompareVersion;
								m_iLogger.Debug("Sto per passare alla fase di confronto delle versioni.");
							}
							else
							{
								m_usUpdateState = UpdateState.UpdateFailed;
							}
						}
						else if (m_usUpdateState == UpdateState.PhaseCompareVersion)
						{
							m_iLogger.Debug("Fase di confronto delle versioni.");

							for (i = 0; i < m_alFilesToCompare.Count; i++)
							{
								al2 = (ArrayList) m_alFilesToCompare[i];

								m_sFileServerName = (string)al2[0];
								m_sVersionFileServerName = (string)al2[1];
								m_sFlagRemoveFile = (string)al2[2];
                                
								m_iLogger.Debug("FileServerName = " + m_sFileServerName);
								m_iLogger.Debug("VersionFileServerName = " + m_sVersionFileServerName);
								m_iLogger.Debug("FlagRemoveFile = " + m_sFlagRemoveFile);

								// The local file is the listed name minus its last extension, so
								// "bin/Game.dll.zip" gives "bin/Game.dll". A name with no '.'
								// makes LastIndexOf return -1, Substring throws, and the run
								// fails.
								m_sFileLocalName = m_sFileServerName.Substring(0, m_sFileServerName.LastIndexOf('.'));
							
								m_sBaseFileLocalName = m_sProgramPath;
								m_sFullFileLocalName = m_sBaseFileLocalName + m_sFileLocalName;

								if (!IsInsideFolder(m_sProgramPath, m_sFullFileLocalName))
									throw new IOException("Nome file non valido: " + m_sFileServerName);

								m_iLogger.Debug("sFullFileLocalName = " + m_sFullFileLocalName);
								
								bool bAdded = false;
								// A remove value of "true" in any letter case sends the name to
								// m_alFilesToRemove and skips the version check. The name is kept
								// as listed, extension included, and is later deleted from
								// ProgramPath.
								if ((m_sFlagRemoveFile != null) && 
									(m_sFlagRemoveFile.ToUpper().Equals("TRUE")))
								{
									m_iLogger.Debug("E' necessario rimuovere il file " + m_sFileServerName);
									m_alFilesToRemove.Add(m_sFileServerName);
									bAdded = true;
								}

								if (!bAdded)
								{
									// A null version, a blank version or a missing local file each
									// lead to a download; the versions are compared only when both
									// exist.
									if (m_sVersionFileServerName == null)
									{
										m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);

										m_alFilesToDownload.Add(m_sFileServerName);
									}
									else if (m_sVersionFileServerName.Trim().Equals(string.Empty))
									{
										m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);

										m_alFilesToDownload.Add(m_sFileServerName);
									}
									else
									{
										if (!File.Exists(m_sProgramPath + m_sFileServerName.Substring(0, m_sFileServerName.LastIndexOf('.'))))
										{
											m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);

											m_alFilesToDownload.Add(m_sFileServerName);
										}
										else
										{
											int iFileMajorPart = -1;
											int iFileServerMajorPart = -1;
											int iFileMinorPart = -1;
											int iFileServerMinorPart = -1;
											int iFileBuildPart = -1;
											int iFileServerBuildPart = -1;
											int iFilePrivatePart = -1;
											int iFileServerPrivatePart = -1;

											m_iLogger.Debug("File di cui leggere la versione = " + m_sProgramPath + m_sFileServerName.Substring(0, m_sFileServerName.LastIndexOf('.')));
											fviLocalDll = FileVersionInfo.GetVersionInfo(m_sProgramPath + m_sFileServerName.Substring(0, m_sFileServerName.LastIndexOf('.')));
											m_iLogger.Debug("FileServerName = " + m_sFileServerName);
											m_iLogger.Debug("VersionFileLocalName = " + 
												fviLocalDll.FileMajorPart.ToString() + "." +
												fviLocalDll.FileMinorPart.ToString() + "." +
												fviLocalDll.FileBuildPart.ToString() + "." +
												fviLocalDll.FilePrivatePart.ToString());
									
											string [] sVersionSplitted = m_sVersionFileServerName.Split('.');
											if (sVersionSplitted == null)
											{
												m_alFilesToDownload.Add(m_sFileServerName);
												m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);
											}
											else if (sVersionSplitted.Length > 4)
											{
												m_alFilesToDownload.Add(m_sFileServerName);
												m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);
											}
											else
											{
												if (sVersionSplitted.Length < 4)
												{
													m_sVersionFileServerName = string.Empty;
													if (!sVersionSplitted[0].Equals(string.Empty))
													{
														for(iIndex = 0; iIndex < sVersionSplitted.Length; iIndex++)
														{
															if (iIndex < sVersionSplitted.Length - 1)
																m_sVersionFileServerName += sVersionSplitted[iIndex] + ".";
															else
																m_sVersionFileServerName += sVersionSplitted[iIndex];
														}

														for (iIndex = 0; iIndex < 4 - sVersionSplitted.Length; iIndex++)
														{
															m_sVersionFileServerName += ".0";
														}
													}
													else
													{
														m_sVersionFileServerName = "0.0.0.0";
													}

													sVersionSplitted = m_sVersionFileServerName.Split('.');
												}
												
												iFileMajorPart = -1;
												iFileServerMajorPart = -1;
												iFileMinorPart = -1;
												iFileServerMinorPart = -1;
												iFileBuildPart = -1;
												iFileServerBuildPart = -1;
												iFilePrivatePart = -1;
												iFileServerPrivatePart = -1;

												// Convert.ToInt32 throws on a non-numeric part, and
												// the outer catch turns that into a failed update.
												iFileServerMajorPart = Convert.ToInt32(sVersionSplitted[0]);
												iFileMajorPart = fviLocalDll.FileMajorPart;
												iFileServerMinorPart = Convert.ToInt32(sVersionSplitted[1]);
												iFileMinorPart = fviLocalDll.FileMinorPart;
												iFileServerBuildPart = Convert.ToInt32(sVersionSplitted[2]);
												iFileBuildPart = fviLocalDll.FileBuildPart;
												iFileServerPrivatePart = Convert.ToInt32(sVersionSplitted[3]);
												iFilePrivatePart = fviLocalDll.FilePrivatePart;

												if (iFileServerMajorPart > iFileMajorPart)
												{
													m_alFilesToDownload.Add(m_sFileServerName);
													m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);
												}
												else if (iFileServerMajorPart == iFileMajorPart)
												{
													if (iFileServerMinorPart > iFileMinorPart)
													{
														m_alFilesToDownload.Add(m_sFileServerName);
														m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);
													}
													else if (iFileServerMinorPart == iFileMinorPart)
													{
														if (iFileServerBuildPart > iFileBuildPart)
														{
															m_alFilesToDownload.Add(m_sFileServerName);
															m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);
														}
														else if (iFileServerBuildPart == iFileBuildPart)
														{
															if (iFileServerPrivatePart > iFilePrivatePart)
															{
																m_alFilesToDownload.Add(m_sFileServerName);
																m_iLogger.Debug("E' necessario l'aggiornamento del file " + m_sFileServerName);
															}
														}
													}
												}
											}
										}
									}
								}
							}
							
							// Fires even when no file needs downloading; the later phases then
							// loop over empty lists.
							OnCompareVersionPhaseCompleted(this, new EventArgs());
							m_usUpdateState = UpdateState.PhaseDownloadFiles;
						}
						else if (m_usUpdateState == UpdateState.PhaseDownloadFiles)
						{
							// Each archive is fetched from the list's base URL plus its listed
							// name into DownloadPath plus the same name. The loop stops at the
							// first failure, and the run then fails.
							for (i = 0; i < m_alFilesToDownload.Count; i++)
							{
								m_sFileServerName = (string)m_alFilesToDownload[i];
								m_sFileLocalName = m_sFileServerName;
							
								m_sBaseFileServerName = m_sBaseServerPath;
								m_sBaseFileLocalName = m_sDownloadPath;

								m_sFullFileServerName = m_sBaseFileServerName + m_sFileServerName;
								m_sFullFileLocalName = m_sBaseFileLocalName + m_sFileLocalName;

								m_iLogger.Debug("FullFileServerName = " + m_sFullFileServerName);
								m_iLogger.Debug("FullFileLocalName = " + m_sFullFileLocalName);

								uriUpdateFile = new Uri(m_sFullFileServerName);

								m_dsState = DownloadState.Downloading;

								m_httpwrRequest = (HttpWebRequest)WebRequest.Create(uriUpdateFile);

								m_httpwrRequest.UseDefaultCredentials = true;

								m_bFailDownloadUpdateList = false;
								m_bFailDownloadBurracoFile = false;

								GetResponseAsyncDelegate grad = new GetResponseAsyncDelegate(GetResponseAsync);
								IAsyncResult iar = grad.BeginInvoke(null, null);
								grad.EndInvoke(iar);

								if (m_bFailDownloadBurracoFile)
								{
									m_iLogger.Error("download of file " + m_sFullFileServerName + "failed.");
									break;
								}
								else
								{
									dfca = new DownloadFileCompletedArgs(m_sFullFileServerName, m_sFullFileLocalName,
										Path.GetDirectoryName(m_sFullFileServerName), 
										Path.GetDirectoryName(m_sFullFileLocalName),
										m_sFileServerName, m_sFileLocalName);

									OnDownloadBurracoFileCompleted(this, dfca);
								}
							}

							if (m_bFailDownloadBurracoFile)
							{
								m_usUpdateState = UpdateState.UpdateFailed;
								m_iLogger.Error("Download burraco file failed.");
							}
							else
							{
								OnDownloadPhaseCompleted(this, new EventArgs());
								m_usUpdateState = UpdateState.PhaseDecompressFiles;
								m_iLogger.Debug("Sto per passare alla fase di decompressione files.");
							}
						}
						else if (m_usUpdateState == UpdateState.PhaseDecompressFiles)
						{
							m_iLogger.Debug("Fase di decompressione files.");
							m_iLogger.Debug("\n");
							// Unpacks every downloaded archive in list order. m_sBaseFileLocalName
							// is set to DownloadPath because DecompressFileAsync measures the
							// relative folder by that field's length. '/' in listed names becomes
							// '\' so that the last-backslash search finds the archive's folder.
							for (i = 0; i < m_alFilesToDownload.Count; i++)
							{
								m_sFileServerName = (string)m_alFilesToDownload[i];
								m_sFileLocalName = m_sFileServerName;
								m_sBaseFileLocalName = m_sDownloadPath;
								m_sFullFileLocalName = m_sBaseFileLocalName + m_sFileLocalName.Replace('/', '\\');

								m_iLogger.Debug("Decompressing FullFileLocalName = " + m_sFullFileLocalName);

								m_bFailDecompressBurracoFile = false;

								DecompressFileAsyncDelegate dfad = new DecompressFileAsyncDelegate(DecompressFileAsync);
								IAsyncResult iar = dfad.BeginInvoke(m_sFullFileLocalName, null, null);
								dfad.EndInvoke(iar);

								if (m_bFailDecompressBurracoFile)
								{
									m_iLogger.Error("Decompression of file " + m_sFullFileLocalName + " failed.");
									break;
								}
								else
								{
									m_iLogger.Debug("Decompressed FullFileLocalName = " + m_sFullFileLocalName);

									dbfca = new DecompressionBurracoFileCompletedArgs(m_sFullFileLocalName, m_sBaseFileLocalName,
										m_sFileServerName);

									OnDecompressionBurracoFileCompleted(this, dbfca);

									m_iLogger.Debug("Sto per aggiungere " + m_sFileServerName + " alla lista dei file da cancellare e aggiornare.");
									
									// Only archives that unpacked are queued for copying and later
									// deletion; the first failure stops the loop and the run
									// fails.
									m_alFilesToDelete.Add(m_sFileServerName);
									m_alFilesToUpdate.Add(m_sFileServerName);

									m_iLogger.Debug("Ho aggiunto " + m_sFileServerName + " alla lista dei file da cancellare e aggiornare.");
								}
							}

							if (m_bFailDecompressBurracoFile)
							{
								m_usUpdateState = UpdateState.UpdateFailed;
								m_iLogger.Error("Fase di decompressione fallita.");
							}
							else
							{
								OnDecompressionFilesPhaseCompleted(this, new EventArgs());
								m_iLogger.Debug("Sto per passare alla fase di aggiornamento dei files.");
								m_usUpdateState = UpdateState.PhaseUpdateFiles;
							}
						}
						else if (m_usUpdateState == UpdateState.PhaseDeleteBurracoFile)
						{
							m_iLogger.Debug("Fase Cancellazione file scaricati e/o scompressi.");

							for (i = 0; i < m_alFilesToDelete.Count; i++)
							{
								m_sFileLocalName = (string) m_alFilesToDelete[i];
								
								m_iLogger.Debug("m_sFileLocalName = " +m_sFileLocalName);

								m_sFullFileLocalName = m_sDownloadPath + m_sFileLocalName;

								m_iLogger.Debug("m_sFullFileLocalName = " +m_sFullFileLocalName);

								int lio = m_sFullFileLocalName.LastIndexOf('\\');
								string sRelDir = m_sFullFileLocalName.Substring(m_sDownloadPath.Length, (lio == (m_sDownloadPath.Length - 1) ? 0 : lio - m_sDownloadPath.Length));
								m_iLogger.Debug("sRelDir = " + sRelDir);

								ArrayList alEntries = ReadZipEntries(m_sFullFileLocalName);
								for (int j = 0; j < alEntries.Count; j++)
								{
									string fzName = (string)alEntries[j];

									string fzn = m_sDownloadPath + sRelDir + fzName;
									// Only paths that stay inside DownloadPath are deleted, so an
									// entry name containing ".." cannot reach outside that folder.
									if (IsInsideFolder(m_sDownloadPath, fzn) && File.Exists(fzn))
									{
										File.Delete(fzn);
									}									
								}

								if (File.Exists(m_sFullFileLocalName))
								{
									File.Delete(m_sFullFileLocalName);
								}

								dbfca2 = new DeleteBurracoFileCompletedArgs(m_sFullFileLocalName, Path.GetDirectoryName(m_sFullFileLocalName),
									m_sFileLocalName);

								OnDeleteBurracoFileCompleted(this, dbfca2);
							}

							// Deletes each file flagged for removal from ProgramPath; a file that
							// is already missing is skipped.
							for (i = 0; i < m_alFilesToRemove.Count; i++)
							{
								m_sFileLocalName = (string)m_alFilesToRemove[i];

								m_sFullFileLocalName = m_sProgramPath + m_sFileLocalName;

								if (File.Exists(m_sFullFileLocalName))
								{
									File.Delete(m_sFullFileLocalName);
								}
							}

							m_iLogger.Debug("Sto per passare alla fase di cancellazione della lista di aggiornamento.");
							m_usUpdateState = UpdateState.PhaseDeleteUpdateList;
						}
						else if (m_usUpdateState == UpdateState.PhaseUpdateFiles)
						{
							m_iLogger.Debug("Fase di aggiornamento files.");
							
							bFailUpdateFile = false;
							for (i = 0; i < m_alFilesToUpdate.Count; i++)
							{
								string zipName = (string) m_alFilesToUpdate[i];

								m_iLogger.Debug("zipName = " + zipName);

								string zipFullName = m_sDownloadPath + zipName.Replace('/', '\\');

								m_iLogger.Debug("zipFullName = " + zipFullName);

								// With DownloadPath "C:\dl\" and "bin/pack.zip", the full name is
								// "C:\dl\bin\pack.zip", lio is 9 and zipRelDirName is "bin", so
								// entry "a.dll" moves from "C:\dl\bin\a.dll" to ProgramPath +
								// "bin\a.dll". An archive in the root gives lio 5 and an empty
								// folder name.
								int lio = zipFullName.LastIndexOf('\\');
								m_iLogger.Debug("lio = " + lio);

								string zipRelDirName = zipFullName.Substring(m_sDownloadPath.Length, (lio == (m_sDownloadPath.Length - 1) ? 0 : lio - m_sDownloadPath.Length));

								m_iLogger.Debug("zipRelDirName = " + zipRelDirName);

								al2 = ReadZipEntries(zipFullName);
								for (int j = 0; j < al2.Count; j++)
								{
									string fzName = (string) al2[j];
									string fzn = m_sDownloadPath + (!zipRelDirName.Equals(string.Empty) ? zipRelDirName + @"\" + fzName : fzName);
									string fzl = m_sProgramPath + (!zipRelDirName.Equals(string.Empty) ? zipRelDirName + @"\" + fzName : fzName);

									// An entry whose path would leave either folder ends the phase
									// instead of being copied.
									if (!IsInsideFolder(m_sDownloadPath, fzn) || !IsInsideFolder(m_sProgramPath, fzl))
									{
										bFailUpdateFile = true;
										m_iLogger.Debug("Aggiornamento del file " + fzName + " fallito: percorso non valido.");
										break;
									}

									if (UpdateFile(fzn, fzl))
									{
										m_iLogger.Debug("Aggiornamento del file " + fzName + " effettuato con successo.");
									}
									else
									{
										bFailUpdateFile = true;
										m_iLogger.Debug("Aggiornamento del file " + fzName + " fallito.");
										break;
									}
								}

								// The first failed entry ends both loops. Files already copied
								// stay in ProgramPath, and because the run moves to UpdateFailed,
								// the delete phases are skipped and the archives remain.
								if (bFailUpdateFile)
									break;
							}

							if (bFailUpdateFile)
							{
								m_iLogger.Error("Aggiornamento file fallito.");
								m_usUpdateState = UpdateState.UpdateFailed;
		
								eea = new ErrorEvtArgs("Aggiornamento file fallito", string.Empty);
								OnError(this, eea);
							}
							else
							{
								m_iLogger.Debug("Aggiornamento file completato.");
								m_iLogger.Debug("Sto per passare alla fase di cancellazione dei file scaricati e/o decompressi.");
								m_usUpdateState = UpdateState.PhaseDeleteBurracoFile;
							}
						}
						else if (m_usUpdateState == UpdateState.PhaseDeleteUpdateList)
						{
							m_iLogger.Debug("Fase di cancellazione della lista di aggiornamento.");

							// The list is removed last, and UpdateCompleted is raised only after
							// every earlier phase has succeeded.
							if (File.Exists(m_sFullUpdateListLocalName))
							{
								File.Delete(m_sFullUpdateListLocalName);
							}

							m_usUpdateState = UpdateState.UpdateCompleted;
							OnUpdateCompleted(this, new EventArgs());
						}
					}
				}
			}
			catch (Exception ex)
			{
				m_iLogger.Error("ErrMsg = " + ex.Message + "\nStackTrace =\n" + ex.StackTrace);
				m_usUpdateState = UpdateState.UpdateFailed;
		
				eea = new ErrorEvtArgs(ex.Message, string.Empty);
				OnError(this, eea);
			}
		}
		
		/// <summary>
		/// Moves src to dst by copying and then deleting, overwriting dst and creating its folder
		/// first. Returns false instead of throwing on any error; if the copy succeeds and the
		/// delete fails, dst has already been replaced even though false is returned.
		/// </summary>
		private bool UpdateFile(string src, string dst)
		{
			try
			{
				m_iLogger.Debug("Inizio Copia del file " + src + " in " + dst);

				string dir = Path.GetDirectoryName(dst);
				if ((!dir.Equals(string.Empty)) && (!Directory.Exists(dir)))
					Directory.CreateDirectory(dir);

				File.Copy(src, dst, true);

				m_iLogger.Debug("Fine Copia del file " + src + " in " + dst);
				m_iLogger.Debug("Inizio Cancellazione del file " + src);
				if (File.Exists(src))
				{
					File.Delete(src);
				}
				m_iLogger.Debug("Fine Cancellazione del file " + src);

				return true;
			}
			catch (Exception ex)
			{
				m_iLogger.Error("ErrMsg = " + ex.Message + "\nStackTrace =\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Tells whether p_sPath, once resolved to a full path, lies under p_sFolder; a null or
		/// empty folder means the current directory. The folder gets a trailing separator so
		/// "C:\app" does not match "C:\app2\x". Resolving first means "C:\app\..\x" becomes "C:\x"
		/// and fails the test. Letter case is ignored.
		/// </summary>
		private static bool IsInsideFolder(string p_sFolder, string p_sPath)
		{
			string sFolder = Path.GetFullPath(string.IsNullOrEmpty(p_sFolder) ? "." : p_sFolder);
			if (!sFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
				sFolder += Path.DirectorySeparatorChar;
			return Path.GetFullPath(p_sPath).StartsWith(sFolder, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns the archive's entry names in stored order, including any folders inside them.
		/// Returns null for an archive with no entries, and also, after logging, for one that
		/// cannot be opened or read.
		/// </summary>
		private ArrayList ReadZipEntries(string p_sFileName)
		{
			ArrayList alEntries = null;
			ZipInputStream zis = null;
			ZipEntry entry = null;

			try
			{
				zis = new ZipInputStream(File.OpenRead(p_sFileName));
				while ((entry = zis.GetNextEntry()) != null)
				{
					if (alEntries == null)
						alEntries = new ArrayList();

					alEntries.Add(entry.Name);
				}

				zis.Close();

				zis = null;

				return alEntries;
			}
			catch (Exception ex)
			{
				m_iLogger.Error("\nErrMsg = " + ex.Message + "\nStackTrace =\n" + ex.StackTrace);
				if (zis != null)
					zis.Close();
				return null;
			}
		}

		/// <summary>
		/// Handler signatures for the events above; because they are nested, code outside the class
		/// refers to them as BurracoWebUpdater.&lt;name&gt;.
		/// </summary>
		public delegate void CompareVersionPhaseCompletedDelegate(object sender, EventArgs e);
		public delegate void DecompressionBurracoFileCompletedDelegate(object sender, DecompressionBurracoFileCompletedArgs dbfca);
		public delegate void DecompressionFilesPhaseCompletedDelegate(object sender, EventArgs e);
		public delegate void DeleteBurracoFileCompletedDelegate(object sender, DeleteBurracoFileCompletedArgs dbfca);
		public delegate void DownloadFileCompletedDelegate(object sender, DownloadFileCompletedArgs dfca);
		public delegate void DownloadPhaseCompletedDelegate(object sender, EventArgs e);
		public delegate void DownloadStartedDelegate(object sender, DownloadFileStartedArgs dfsa);
		public delegate void DownloadUpdateListCompletedDelegate(object sender, DownloadUpdateListCompletedArgs dulca);
		public delegate void DownloadingDelegate(object sender, DownloadingFileArgs dfa);
		public delegate void ErrorDelegate(object sender, ErrorEvtArgs eea);
		public delegate void UpdateCompletedDelegate(object sender, EventArgs e);
	}
}
