/*
 * Provides a self-updating panel. A click, or the Load event when AutoStart is set, builds a new
 * BurracoWebUpdater from the control's path, URL and server-type properties. It then subscribes to
 * the updater's phase events and runs its Update on a thread-pool thread through an asynchronous
 * delegate. Each event handler re-enters itself on the UI thread through Invoke and then writes to
 * the log box, the labels and two progress bars: the total bar counts files against the
 * update-list count, and the per-file bar counts bytes against the announced file length. On
 * completion the control either starts the program and closes its parent form, or shows a message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace BurracoWebUpdaterZIP
{
    public class BurracoWepUpdaterCtrl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox rtbDetailsUpdate;
        private System.Windows.Forms.Button btnDetails;
        private System.Windows.Forms.Label lblTotalProgressUpdate;
        private System.Windows.Forms.ProgressBar pbTotalProgressUpdate;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Label lblUpdateStatus;
        private System.Windows.Forms.Label lblProgressUpdate;
        private System.Windows.Forms.ProgressBar pbProgressUpdate;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.Label lblByteDownloaded;

        /// <summary>
        /// These settings are copied into each new updater when the button is clicked, so changing
        /// them while an update runs affects only the next run; the program path and file name are
        /// also joined to restart the program.
        /// </summary>
        private String m_sDownloadPath = String.Empty;
        private String m_sProgramPath = String.Empty;
        private String m_sProgramFileName = String.Empty;
        private String m_sServerURL = String.Empty;

        /// <summary>
        /// Static because UpdateProgram_Callback is static and has no instance to log through; each
        /// constructor reassigns it.
        /// </summary>
        private static log4net.ILog m_iLogger;
        
        /// <summary>
        /// Passed unchanged to the updater; the constructor starts it at Undefined.
        /// </summary>
        private ServerType m_stServerType;

        /// <summary>
        /// The updater created by this control's most recent click.
        /// </summary>
        private BurracoWebUpdater bwu;

        /// <summary>
        /// When true, a successful update starts the program and closes the parent form instead of
        /// showing a message box.
        /// </summary>
        private Boolean m_bRestart;
        /// <summary>
        /// Read only in the Load handler, so it must be set before the control loads to have any
        /// effect.
        /// </summary>
        private Boolean m_bAutoStart;

        /// <summary>
        /// Kept in a field so the static callback can reach it through AsyncState and call
        /// EndInvoke on the same delegate that started the work.
        /// </summary>
        private UpdateDelegate ud;
        private IAsyncResult ar;
        
        public BurracoWepUpdaterCtrl()
        {
            InitializeComponent();
            
            // GetType() names the logger after the runtime type, so a derived control logs under
            // its own name.
            m_iLogger = log4net.LogManager.GetLogger(this.GetType());
            // Configura il Logger
            log4net.Config.XmlConfigurator.Configure();
            
            m_sDownloadPath = String.Empty;
            m_sProgramPath = String.Empty;
            m_sServerURL = String.Empty;

            m_stServerType = ServerType.Undefined;
            
            // Clears the placeholder byte counter text set by InitializeComponent; the first
            // Downloading event fills it in again.
            lblByteDownloaded.Text = "";

            // With AutoSize on and the default grow-only mode, the Size set below acts as a
            // minimum that child controls can push larger.
            this.AutoSize = true;

            // Qui la this.size di sicuro imposto le proprieta'
            this.Size = new System.Drawing.Size(520, 600);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            // Imposta lo stato iniziale del control
            rtbDetailsUpdate.Visible = true;
            // The details box is shown from the start even though InitializeComponent hides it,
            // while the details button stays disabled and has no Click handler attached.
            btnDetails.Enabled = false;
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione componenti

        /// <summary>
        /// Creates and positions the child controls; only btnUpdate.Click and this control's Load
        /// event get handlers here.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtbDetailsUpdate = new System.Windows.Forms.RichTextBox();
            this.btnDetails = new System.Windows.Forms.Button();
            this.lblTotalProgressUpdate = new System.Windows.Forms.Label();
            this.pbTotalProgressUpdate = new System.Windows.Forms.ProgressBar();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.lblUpdateStatus = new System.Windows.Forms.Label();
            this.lblProgressUpdate = new System.Windows.Forms.Label();
            this.pbProgressUpdate = new System.Windows.Forms.ProgressBar();
            this.lblFileName = new System.Windows.Forms.Label();
            this.lblPath = new System.Windows.Forms.Label();
            this.lblByteDownloaded = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rtbDetailsUpdate
            // 
            this.rtbDetailsUpdate.Location = new System.Drawing.Point(13, 256);
            this.rtbDetailsUpdate.Name = "rtbDetailsUpdate";
            this.rtbDetailsUpdate.Size = new System.Drawing.Size(409, 334);
            this.rtbDetailsUpdate.TabIndex = 9;
            this.rtbDetailsUpdate.Text = "";
            this.rtbDetailsUpdate.Visible = false;
            // 
            // btnDetails
            // 
            this.btnDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDetails.Location = new System.Drawing.Point(428, 45);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(89, 23);
            this.btnDetails.TabIndex = 8;
            this.btnDetails.Text = "Dettagli >";
            this.btnDetails.UseVisualStyleBackColor = true;
            // 
            // lblTotalProgressUpdate
            // 
            this.lblTotalProgressUpdate.AutoSize = true;
            this.lblTotalProgressUpdate.Location = new System.Drawing.Point(10, 45);
            this.lblTotalProgressUpdate.Name = "lblTotalProgressUpdate";
            this.lblTotalProgressUpdate.Size = new System.Drawing.Size(48, 13);
            this.lblTotalProgressUpdate.TabIndex = 7;
            this.lblTotalProgressUpdate.Text = "File totali";
            // 
            // pbTotalProgressUpdate
            // 
            this.pbTotalProgressUpdate.Location = new System.Drawing.Point(13, 70);
            this.pbTotalProgressUpdate.Name = "pbTotalProgressUpdate";
            this.pbTotalProgressUpdate.Size = new System.Drawing.Size(409, 23);
            this.pbTotalProgressUpdate.TabIndex = 6;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new System.Drawing.Point(428, 13);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(89, 23);
            this.btnUpdate.TabIndex = 5;
            this.btnUpdate.Text = "Aggiorna";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblUpdateStatus
            // 
            this.lblUpdateStatus.AutoSize = true;
            this.lblUpdateStatus.Location = new System.Drawing.Point(10, 13);
            this.lblUpdateStatus.Name = "lblUpdateStatus";
            this.lblUpdateStatus.Size = new System.Drawing.Size(146, 13);
            this.lblUpdateStatus.TabIndex = 10;
            this.lblUpdateStatus.Text = "Download dell'aggiornamento";
            // 
            // lblProgressUpdate
            // 
            this.lblProgressUpdate.AutoSize = true;
            this.lblProgressUpdate.Location = new System.Drawing.Point(10, 112);
            this.lblProgressUpdate.Name = "lblProgressUpdate";
            this.lblProgressUpdate.Size = new System.Drawing.Size(65, 13);
            this.lblProgressUpdate.TabIndex = 11;
            this.lblProgressUpdate.Text = "File corrente";
            // 
            // pbProgressUpdate
            // 
            this.pbProgressUpdate.Location = new System.Drawing.Point(13, 132);
            this.pbProgressUpdate.Name = "pbProgressUpdate";
            this.pbProgressUpdate.Size = new System.Drawing.Size(409, 23);
            this.pbProgressUpdate.TabIndex = 12;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(10, 180);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(57, 13);
            this.lblFileName.TabIndex = 13;
            this.lblFileName.Text = "Nome File:";
            // 
            // lblPath
            // 
            this.lblPath.AutoSize = true;
            this.lblPath.Location = new System.Drawing.Point(10, 215);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(52, 13);
            this.lblPath.TabIndex = 14;
            this.lblPath.Text = "Percorso:";
            // 
            // lblByteDownloaded
            // 
            this.lblByteDownloaded.AutoSize = true;
            this.lblByteDownloaded.Location = new System.Drawing.Point(331, 180);
            this.lblByteDownloaded.Name = "lblByteDownloaded";
            this.lblByteDownloaded.Size = new System.Drawing.Size(91, 13);
            this.lblByteDownloaded.TabIndex = 15;
            this.lblByteDownloaded.Text = "(10 KB di 250 KB)";
            // 
            // BurracoWepUpdaterCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lblByteDownloaded);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.pbProgressUpdate);
            this.Controls.Add(this.lblProgressUpdate);
            this.Controls.Add(this.lblUpdateStatus);
            this.Controls.Add(this.rtbDetailsUpdate);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.lblTotalProgressUpdate);
            this.Controls.Add(this.pbTotalProgressUpdate);
            this.Controls.Add(this.btnUpdate);
            this.Name = "BurracoWepUpdaterCtrl";
            this.Size = new System.Drawing.Size(522, 600);
            this.Load += new System.EventHandler(this.BurracoWepUpdaterCtrl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Exposes the log box that every updater handler appends to, so a host can read or restyle
        /// it.
        /// </summary>
        public RichTextBox DetailsUpdate
        {
            get
            {
                return rtbDetailsUpdate;
            }
        }
        
        public Button Details
        {
            get
            {
                return btnDetails;
            }
        }

        /// <summary>
        /// Returns the total-files label, not the per-file one.
        /// </summary>
        public Label ProgressUpdateLabel
        {
            get
            {
                return lblTotalProgressUpdate;
            }
        }

        /// <summary>
        /// Returns the total-files bar, whose range is set from the update list's file count.
        /// </summary>
        public ProgressBar ProgressUpdate
        {
            get
            {
                return pbTotalProgressUpdate;
            }
        }

        public Button UpdateButton
        {
            get
            {
                return btnUpdate;
            }
        }
        
        public Boolean AutoStart
        {
            get
            {
                return m_bAutoStart;
            }
            set
            {
                m_bAutoStart = value;
            }
        }

        public Boolean Restart
        {
            get
            {
                return m_bRestart;
            }
            set
            {
                m_bRestart = value;
            }
        }

        public String DownloadPath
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
        
        public String ProgramPath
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
        /// Appended directly to ProgramPath with no separator when restarting, so ProgramPath needs
        /// its trailing separator for the combined path to resolve.
        /// </summary>
        public String ProgramFileName
        {
            get
            {
                return m_sProgramFileName;
            }
            set
            {
                m_sProgramFileName = value;
            }
        }

        public String ServerURL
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
        /// Runs on a thread-pool thread through ud.BeginInvoke, so the updater raises its events
        /// off the UI thread and each handler must marshal back.
        /// </summary>
        private void UpdateProgram()
        {
            // Avvia l'aggiornamento di Burraco
            bwu.Update();
        }

        /// <summary>
        /// Completion callback, run on the worker thread. AsyncState is the control passed to
        /// BeginInvoke, and EndInvoke rethrows any exception Update threw, so failures land in the
        /// catch to be logged and reported.
        /// </summary>
        private static void UpdateProgram_Callback(IAsyncResult ar)
        {
            try
            {
                BurracoWepUpdaterCtrl bwuctrl = (BurracoWepUpdaterCtrl)ar.AsyncState;
                UpdateDelegate ud = bwuctrl.ud;
                
                // Termina l'asynchronous execution
                ud.EndInvoke(ar);
            }
            catch (Exception e)
            {
                m_iLogger.Error("ErrMsg = " + e.Message + "\nStackTrace =\n" + e.StackTrace);
                MessageBox.Show("Si è verificato un errore durante l'aggiornamento di BurracoWeb", "BurracoWebUpdater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        #region Eventi BurracoWebUpdater

        // Dichiaro qui i delegates

        private delegate void bwu_DownloadBurracoUpdateListCompletedDelegate(Object sender, DownloadUpdateListCompletedArgs dulca);

        /// <summary>
        /// Each private delegate matches one handler's signature so that handler can pass itself to
        /// Control.Invoke.
        /// </summary>
        private delegate void bwu_CompareVersionPhaseCompletedDelegate(Object sender, EventArgs e);

        private delegate void bwu_DownloadStartedDelegate(Object sender, DownloadFileStartedArgs dfsa);

        /// <summary>
        /// Parameterless so UpdateProgram can be started asynchronously with BeginInvoke and
        /// finished with EndInvoke.
        /// </summary>
        private delegate void UpdateDelegate();

        private delegate void bwu_DownloadingBurracoFileDelegate(Object sender, DownloadingFileArgs dfa);

        private delegate void bwu_DownloadBurracoFileCompletedDelegate(Object sender, DownloadFileCompletedArgs dfca);

        private delegate void bwu_DeleteBurracoFileCompletedDelegate(Object sender, DeleteBurracoFileCompletedArgs dbfca);

        private delegate void bwu_DownloadPhaseCompletedDelegate(Object sender, EventArgs e);

        private delegate void bwu_DecompressionBurracoFileCompletedDelegate(Object sender, DecompressionBurracoFileCompletedArgs dbfca);

        private delegate void bwu_DecompressionFilesPhaseCompletedDelegate(Object sender, EventArgs e);

        private delegate void bwu_UpdateCompletedDelegate(Object sender, EventArgs e);

        private delegate void bwu_ErrorDelegate(Object sender, ErrorEvtArgs eea);

        /// <summary>
        /// Disabling the button keeps a second updater from starting while this one runs; only the
        /// Error handler enables it again. A new updater is created on every click, so handlers are
        /// never attached twice to the same instance.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // Abilita/Disabilita i pulsanti
            btnUpdate.Enabled = false;
            // Aggiunge il testo di attesa
            rtbDetailsUpdate.Text += "\nAggiornamento del client di BurracoWeb in corso...";

            // Crea un oggetto per l'update
            bwu = new BurracoWebUpdater();

            // Imposta le proprieta'
            bwu.DownloadPath = m_sDownloadPath;
            bwu.ProgramPath = m_sProgramPath;
            bwu.ServerURL = m_sServerURL;
            bwu.ServerType = m_stServerType;
            
            // Assegna gli eventi
            bwu.DownloadBurracoUpdateListCompleted += new BurracoWebUpdater.DownloadUpdateListCompletedDelegate(bwu_DownloadBurracoUpdateListCompleted);
            // Every handler is attached before BeginInvoke below; an event raised before its
            // subscription, such as the update-list count, would reach no handler.
            bwu.DownloadBurracoFileCompleted += new BurracoWebUpdater.DownloadFileCompletedDelegate(bwu_DownloadBurracoFileCompleted);
            bwu.UpdateCompleted += new BurracoWebUpdater.UpdateCompletedDelegate(bwu_UpdateCompleted);
            bwu.DownloadStarted += new BurracoWebUpdater.DownloadStartedDelegate(bwu_DownloadStarted);
            bwu.CompareVersionPhaseCompleted += new BurracoWebUpdater.CompareVersionPhaseCompletedDelegate(bwu_CompareVersionPhaseCompleted);
            bwu.DeleteBurracoFileCompleted += new BurracoWebUpdater.DeleteBurracoFileCompletedDelegate(bwu_DeleteBurracoFileCompleted);
            bwu.DownloadingBurracoFile += new BurracoWebUpdater.DownloadingDelegate(bwu_DownloadingBurracoFile);
            bwu.DownloadPhaseCompleted += new BurracoWebUpdater.DownloadPhaseCompletedDelegate(bwu_DownloadPhaseCompleted);
            bwu.DecompressionBurracoFileCompleted += new BurracoWebUpdater.DecompressionBurracoFileCompletedDelegate(bwu_DecompressionBurracoFileCompleted);
            bwu.DecompressionFilesPhaseCompleted += new BurracoWebUpdater.DecompressionFilesPhaseCompletedDelegate(bwu_DecompressionFilesPhaseCompleted);
            bwu.Error += new BurracoWebUpdater.ErrorDelegate(bwu_Error);
            
            // Crea il delegato ad hoc
            ud = new UpdateDelegate(UpdateProgram);
            // Passing this as AsyncState lets the static callback find ud. The call returns at
            // once, so the UI thread stays free to process the Invoke calls the handlers make.
            ar = ud.BeginInvoke(new AsyncCallback(UpdateProgram_Callback), this);
        }

        /// <summary>
        /// The first call, on the worker thread, sees InvokeRequired and calls itself again on the
        /// UI thread through Invoke, which blocks the worker until it returns. The second call, on
        /// the UI thread, appends the message. Every other updater handler below follows this same
        /// pattern.
        /// </summary>
        void bwu_DecompressionFilesPhaseCompleted(object sender, EventArgs e)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_DecompressionFilesPhaseCompletedDelegate dfpcd = new bwu_DecompressionFilesPhaseCompletedDelegate(bwu_DecompressionFilesPhaseCompleted);
                // Avvia l'operazione
                this.Invoke(dfpcd, new object[] { sender, e });
            }
            else
            {
                // Avvisa l'utente
                rtbDetailsUpdate.Text += "\nFase di decompressione files di aggiornamento completata con successo.";
            }
        }

        /// <summary>
        /// Besides logging the message, this handler relabels btnUpdate and is the only place that
        /// enables it again after a click.
        /// </summary>
        void bwu_Error(Object sender, ErrorEvtArgs eea)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_ErrorDelegate be = new bwu_ErrorDelegate(bwu_Error);
                // Avvia l'operazione
                this.Invoke(be, new object[] { sender, eea });
            }
            else
            {
                // Avvisa l'utente
                rtbDetailsUpdate.Text += "\nErrore: " + eea.ErrMsg;

                // Avvisa l'utente
                MessageBox.Show("Si è verificato un errore durante la fase di aggiornamento di BurracoWeb", "BurracoWebUpdates", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Cambia il testo del pulsante
                btnUpdate.Text = "Chiudi";

                // Lo riabilita
                btnUpdate.Enabled = true;
            }
        }

        /// <summary>
        /// Logs the full local path of each unpacked file.
        /// </summary>
        void bwu_DecompressionBurracoFileCompleted(Object sender, DecompressionBurracoFileCompletedArgs dbfca)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_DecompressionBurracoFileCompletedDelegate dbfcd = new bwu_DecompressionBurracoFileCompletedDelegate(bwu_DecompressionBurracoFileCompleted);
                // Avvia l'operazione
                this.Invoke(dbfcd, new object[] { sender, dbfca });
            }
            else
            {
                // Avvisa l'utente
                rtbDetailsUpdate.Text += "\nDecompressione del file " + dbfca.FullLocalFileName + " completata con successo.";
            }
        }

        /// <summary>
        /// Writes to the status label, replacing its text, rather than appending to the log box.
        /// </summary>
        void bwu_DownloadPhaseCompleted(Object sender, EventArgs e)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_DownloadPhaseCompletedDelegate dpcd = new bwu_DownloadPhaseCompletedDelegate(bwu_DownloadPhaseCompleted);
                // Avvia l'operazione
                this.Invoke(dpcd, new object[] { sender, e });
            }
            else
            {
                // Avvisa l'utente
                lblUpdateStatus.Text = "Fase di scaricamento file completata.";
            }
        }

        void bwu_DownloadingBurracoFile(Object sender, DownloadingFileArgs dfa)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_DownloadingBurracoFileDelegate dbf = new bwu_DownloadingBurracoFileDelegate(bwu_DownloadingBurracoFile);
                // Avvia l'operazione
                this.Invoke(dbf, new object[] { sender, dfa });
            }
            else
            {
                // Both KB figures are read from the bar before this chunk is added, and integer
                // division truncates them. For example, Maximum 256000 and Value 10240 give "(10
                // KB di 250 KB)", while a Value of 1500 shows as 1 KB.
                int iByteTotDownloaded = pbProgressUpdate.Maximum / 1024;
                int iByteDownloaded = pbProgressUpdate.Value / 1024;

                // Aggiorna la barra di progresso
                pbProgressUpdate.Value += dfa.ByteDownloaded;

                lblByteDownloaded.Text = "(" + iByteDownloaded.ToString() + " KB di " + iByteTotDownloaded.ToString() + " KB)";
            }
        }

        /// <summary>
        /// Deleting a file also advances the total bar, so deletes and downloads share it. That is
        /// why the step is clamped.
        /// </summary>
        void bwu_DeleteBurracoFileCompleted(Object sender, DeleteBurracoFileCompletedArgs dbfca)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_DeleteBurracoFileCompletedDelegate dbfcd = new bwu_DeleteBurracoFileCompletedDelegate(bwu_DeleteBurracoFileCompleted);
                // Avvia l'operazione
                this.Invoke(dbfcd, new object[] { sender, dbfca });
            }
            else
            {
                // Clamped because ProgressBar.Value throws when set above Maximum. For example,
                // with Maximum 3 and Value 3, iValue becomes 4 and the bar stays at 3.
                int iValue = pbTotalProgressUpdate.Value;

                // Aggiorna la barra di progresso
                iValue++;

                // Si assicura di non superare il valore massimo
                if (iValue > pbTotalProgressUpdate.Maximum)
                {
                    pbTotalProgressUpdate.Value = pbTotalProgressUpdate.Maximum;
                }
                else
                {
                    pbTotalProgressUpdate.Value = iValue;
                }

                // Avvisa l'utente
                rtbDetailsUpdate.Text += "\nCancellazione del file " + dbfca.LocalFileName + " effettuata con successo.";
            }
        }

        void bwu_CompareVersionPhaseCompleted(Object sender, EventArgs e)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_CompareVersionPhaseCompletedDelegate cvpcd = new bwu_CompareVersionPhaseCompletedDelegate(bwu_CompareVersionPhaseCompleted);
                // Avvia l'operazione
                this.Invoke(cvpcd, new object[] { sender, e });
            }
            else
            {
                // Avvisa l'utente
                rtbDetailsUpdate.Text += "\nFase di confronto versione completata con successo.";
            }
        }

        /// <summary>
        /// Resets the per-file bar for each new file. Its range becomes the file length in bytes,
        /// so the Downloading handler can add raw byte counts to Value.
        /// </summary>
        void bwu_DownloadStarted(Object sender, DownloadFileStartedArgs dfsa)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_DownloadStartedDelegate dsd = new bwu_DownloadStartedDelegate(bwu_DownloadStarted);
                // Avvia l'operazione
                this.Invoke(dsd, new object[] { sender, dfsa });
            }
            else
            {
                lblFileName.Text = "File Name: " + dfsa.LocalFileName;
                lblPath.Text = "Percorso: " + dfsa.PathLocalFileName;
                lblTotalProgressUpdate.Text = "Download del file " + dfsa.LocalFileName + " avviato.";

                rtbDetailsUpdate.Text += "\nDownload del file " + dfsa.LocalFileName + " avviato.";

                // Init pbProgress
                pbProgressUpdate.Minimum = 0;
                // Cast to int because ProgressBar ranges are int.
                pbProgressUpdate.Maximum = (int)dfsa.LengthFile;
                pbProgressUpdate.Value = 0;
            }
        }

        void bwu_UpdateCompleted(Object sender, EventArgs e)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_UpdateCompletedDelegate ucd = new bwu_UpdateCompletedDelegate(bwu_UpdateCompleted);
                // Avvia l'operazione
                this.Invoke(ucd, new object[] { sender, e });
            }
            else
            {
                // Avvisa l'utente
                rtbDetailsUpdate.Text += "\nAggiornamento di BurracoWeb completato con successo.";

                // Cambia il testo del pulsante
                btnUpdate.Text = "Chiudi";

                // With Restart set, the program at ProgramPath followed by ProgramFileName is
                // launched and then the parent form is closed. This needs the control to sit on a
                // form, so that ParentForm is not null.
                if (m_bRestart == true)
                {
                    // Restart
                    System.Diagnostics.Process.Start(m_sProgramPath + m_sProgramFileName);
                    // Close the parent form
                    ParentForm.Close();
                }
                else
                {
                    // Avvisa l'utente
                    System.Windows.Forms.MessageBox.Show("Aggiornamento di BurracoWeb completato con successo.", "BurracoWebUpdater", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Sets the total bar's range to the number of files in the list. Later download-completed
        /// and delete-completed events each step it by one.
        /// </summary>
        void bwu_DownloadBurracoUpdateListCompleted(Object sender, DownloadUpdateListCompletedArgs dulca)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_DownloadBurracoUpdateListCompletedDelegate dbulcd = new bwu_DownloadBurracoUpdateListCompletedDelegate(bwu_DownloadBurracoUpdateListCompleted);
                // Avvia l'operazione
                this.Invoke(dbulcd, new object[] { sender, dulca });
            }
            else
            {
                rtbDetailsUpdate.Text += "\nScaricamento lista di aggiornamento di BurracoWeb completato con successo.\nNumero di file da aggiornare = " + dulca.NumberFiles;

                // Init pbTotalProgress
                pbTotalProgressUpdate.Minimum = 0;
                pbTotalProgressUpdate.Maximum = dulca.NumberFiles;
                pbTotalProgressUpdate.Value = 0;
            }
        }

        void bwu_DownloadBurracoFileCompleted(Object sender, DownloadFileCompletedArgs dfca)
        {
            // Controlla se bisogna effettuare l'invoke del delegate
            if (this.InvokeRequired)
            {
                // Crea il delegate
                bwu_DownloadBurracoFileCompletedDelegate dbfcd = new bwu_DownloadBurracoFileCompletedDelegate(bwu_DownloadBurracoFileCompleted);
                // Avvia l'operazione
                this.Invoke(dbfcd, new object[] { sender, dfca });
            }
            else
            {
                // Uses the same clamped one-step advance as the delete handler.
                int iValue = pbTotalProgressUpdate.Value;

                    // Aggiorna la barra di progresso
                    iValue++;

                    // Si assicura di non superare il valore massimo
                    if (iValue > pbTotalProgressUpdate.Maximum)
                    {
                        pbTotalProgressUpdate.Value = pbTotalProgressUpdate.Maximum;
                    }
                    else
                    {
                        pbTotalProgressUpdate.Value = iValue;
                    }

                // Shows the full file size as both figures. For example, Maximum 256000 gives
                // "(250 KB di 250 KB)", overwriting the last Downloading text, which reflects the
                // count before that event's own chunk.
                int iTotalByte = pbProgressUpdate.Maximum / 1024;

                lblByteDownloaded.Text = "(" + iTotalByte.ToString() + " KB di " + iTotalByte.ToString() + " KB)";
            }
        }
        #endregion

        #region Eventi BurracoWepUpdaterCtrl

        /// <summary>
        /// Lets a host start the update without a click by setting AutoStart before the control
        /// loads. The click handler is called directly with the Load event's sender and arguments.
        /// </summary>
        private void BurracoWepUpdaterCtrl_Load(object sender, EventArgs e)
        {
            if (m_bAutoStart == true)
            {
                // Effettua le stesse operazioni che avrebbe
                // fatto cliccando su btnUpdate
                btnUpdate_Click(sender, e);
            }
        }
        #endregion
    }

    
}
