/*
 * Reads the command line, sets up an updater control from it and shows that control alone on a
 * form until the form closes. The --autostart flag is taken out before the positional arguments
 * are counted, so it may appear anywhere.
 */
using System;
using System.Windows.Forms;
using BurracoWebUpdaterZIP;

namespace BurracoWebUpdaterExample
{
    /// <summary>
    /// Example host: a form holding the updater control.
    /// Usage: BurracoWebUpdaterExample.exe ServerURL DownloadPath ProgramPath [ProgramFileName] [--autostart]
    /// A ProgramFileName turns Restart on.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            bool bAutoStart = Array.IndexOf(args, "--autostart") >= 0;
            // With the flag gone, at least three positional arguments must remain; for example,
            // "url dl prog --autostart" still passes the length check below.
            args = Array.FindAll(args, a => a != "--autostart");
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: BurracoWebUpdaterExample.exe ServerURL DownloadPath ProgramPath [ProgramFileName] [--autostart]");
                Environment.Exit(2);
            }

            BurracoWepUpdaterCtrl bwuctrl = new BurracoWepUpdaterCtrl();
            bwuctrl.ServerURL = args[0];
            bwuctrl.DownloadPath = args[1];
            bwuctrl.ProgramPath = args[2];
            bwuctrl.ServerType = ServerType.Http;
            // Restart is set only when a fourth argument names the program to launch after the
            // update.
            if (args.Length > 3)
            {
                bwuctrl.ProgramFileName = args[3];
                bwuctrl.Restart = true;
            }
            bwuctrl.AutoStart = bAutoStart;

            Form form = new Form();
            form.Text = "BurracoWebUpdater";
            form.AutoSize = true;
            form.Controls.Add(bwuctrl);
            Application.Run(form);
        }
    }
}
