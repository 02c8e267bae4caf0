/*
 * Tests the WinForms control inside a real form on an STA thread of its own, with a timer acting
 * as the user. The timer dismisses message boxes, then clicks or closes as the control's state
 * changes. One test checks that AutoStart with Restart updates on load, launches the program and
 * closes the form by itself. The other clicks the update button against a dead port and reads the
 * error from the details box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace BurracoWebUpdaterZIP.Tests
{
    public class BurracoWepUpdaterCtrlTests
    {
        /// <summary>
        /// Shows a form holding the control on a UI thread of its own until the form closes, or
        /// gives up and returns false. Every 100 ms a tick closes any other open form (the
        /// control's message boxes) and then calls p_aOnTick.
        /// </summary>
        private static bool RunOnForm(Action<BurracoWepUpdaterCtrl> p_aSetUp, Action<Form, BurracoWepUpdaterCtrl> p_aOnTick)
        {
            // The form runs its own message loop on this thread, which leaves the test thread free
            // to wait on Join with a timeout.
            Thread t = new Thread(() =>
            {
                BurracoWepUpdaterCtrl bwuctrl = new BurracoWepUpdaterCtrl();
                p_aSetUp(bwuctrl);
                Form form = new Form();
                form.Controls.Add(bwuctrl);
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 100;
                timer.Tick += (s, e) =>
                {
                    List<Form> forms = new List<Form>();
                    // OpenForms is copied first, because closing forms while enumerating the live
                    // collection would change it mid-loop.
                    foreach (Form f in Application.OpenForms)
                        forms.Add(f);
                    foreach (Form f in forms)
                        if (f != form)
                            f.Close();
                    // p_aOnTick runs on the UI thread, so it can read and click controls directly.
                    p_aOnTick(form, bwuctrl);
                };
                timer.Start();
                Application.Run(form);
                timer.Dispose();
            });
            t.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if the form never closes.
            t.IsBackground = true;
            t.Start();
            // Returns false if the form is still open after 60 seconds.
            return t.Join(60000);
        }

        [Fact]
        public void AutoStartWithRestartUpdatesOnLoadStartsTheProgramAndClosesTheForm()
        {
            using (UpdateSite site = new UpdateSite())
            {
                site.List(new[] { "app.txt.zip", "", "false" });
                site.Files["app.txt.zip"] = UpdateSite.Zip("app.txt", "new app");
                string sMarker = Path.Combine(site.Root, "restarted");
                string sScript = Path.Combine(site.ProgramDir, "restart.sh");
                // A shell script stands in for the program; when it runs it writes the marker
                // file, which shows it was launched. chmod makes it executable.
                File.WriteAllText(sScript, "#!/bin/sh\necho started > '" + sMarker + "'\n");
                Process.Start("chmod", "+x " + sScript).WaitForExit();

                bool bClosed = RunOnForm(bwuctrl =>
                {
                    bwuctrl.ServerURL = site.ListUrl;
                    bwuctrl.DownloadPath = UpdateSite.UpdaterPath(site.DownloadDir);
                    bwuctrl.ProgramPath = UpdateSite.UpdaterPath(site.ProgramDir);
                    bwuctrl.ServerType = ServerType.Http;
                    bwuctrl.ProgramFileName = "restart.sh";
                    bwuctrl.Restart = true;
                    bwuctrl.AutoStart = true;
                }, (form, bwuctrl) => { });

                Assert.True(bClosed);
                Assert.Equal("new app", File.ReadAllText(Path.Combine(site.ProgramDir, "app.txt")));
                // The launched program runs on its own, so the test polls for the marker up to 50
                // × 100 ms = 5 s.
                for (int i = 0; i < 50 && !File.Exists(sMarker); i++)
                    Thread.Sleep(100);
                Assert.True(File.Exists(sMarker));
            }
        }

        [Fact]
        public void UpdateButtonAgainstAnUnreachableServerReportsTheError()
        {
            using (UpdateSite site = new UpdateSite())
            {
                bool bClicked = false;
                string sDetails = null;
                bool bClosed = RunOnForm(bwuctrl =>
                {
                    bwuctrl.ServerURL = "http://127.0.0.1:" + UpdateSite.FreePort() + "/update.xml";
                    bwuctrl.DownloadPath = UpdateSite.UpdaterPath(site.DownloadDir);
                    bwuctrl.ServerType = ServerType.Http;
                }, (form, bwuctrl) =>
                {
                    // The first tick clicks. Later ticks wait until the button is enabled again
                    // and reads "Chiudi", and only then copy the details and close the form.
                    if (!bClicked)
                    {
                        bClicked = true;
                        bwuctrl.UpdateButton.PerformClick();
                    }
                    else if (bwuctrl.UpdateButton.Enabled && bwuctrl.UpdateButton.Text == "Chiudi")
                    {
                        sDetails = bwuctrl.DetailsUpdate.Text;
                        form.Close();
                    }
                });

                Assert.True(bClosed);
                // The error appears at the start of a new line in the details text.
                Assert.Contains("\nErrore: ", sDetails);
            }
        }
    }
}
