/*
 * Tests BurracoWebUpdater end to end against an UpdateSite. Each test writes an update list and
 * zips, runs one Update and checks the events raised and the files left behind. Run subscribes
 * before calling Update and reads the list right after it returns, so the tests rely on Update
 * finishing its events before it returns. The cases cover version comparison, missing local files,
 * chunked responses, removal entries, names that lead out of the folders, and failures that must
 * end a run with exactly one Error.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BurracoWebUpdaterZIP.Tests
{
    public class BurracoWebUpdaterTests
    {
        /// <summary>
        /// The names of the events one run raised, in order; an Error adds its message.
        /// </summary>
        private static List<string> Run(BurracoWebUpdater bwu)
        {
            List<string> events = new List<string>();
            // Handlers are attached before Update, so no event is missed; only these four event
            // kinds are recorded.
            bwu.DownloadBurracoUpdateListCompleted += (s, e) => events.Add("ListCompleted " + e.NumberFiles);
            bwu.CompareVersionPhaseCompleted += (s, e) => events.Add("CompareCompleted");
            bwu.UpdateCompleted += (s, e) => events.Add("UpdateCompleted");
            bwu.Error += (s, e) => events.Add("Error " + e.ErrMsg);
            bwu.Update();
            return events;
        }

        [Fact]
        public void UpdateInstallsMissingAndNewerFilesAndSkipsCurrentOnes()
        {
            using (UpdateSite site = new UpdateSite())
            {
                // This assembly's FileVersion is 1.0.0.0.
                string sDll = typeof(BurracoWebUpdater).Assembly.Location;
                // Real copies of a versioned assembly give the local side a FileVersion to compare
                // against.
                File.Copy(sDll, Path.Combine(site.ProgramDir, "newer.dll"));
                File.Copy(sDll, Path.Combine(site.ProgramDir, "current.dll"));
                File.Copy(sDll, Path.Combine(site.ProgramDir, "short.dll"));
                site.List(new[] { "newer.dll.zip", "1.0.0.1", "false" },
                    new[] { "short.dll.zip", "1.1", "false" },
                    new[] { "current.dll.zip", "1.0.0.0", "false" },
                    new[] { "sub/missing.txt.zip", "1.0.0.0", "false" });
                site.Files["newer.dll.zip"] = UpdateSite.Zip("newer.dll", "new dll");
                site.Files["current.dll.zip"] = UpdateSite.Zip("current.dll", "must not be installed");
                site.Files["short.dll.zip"] = UpdateSite.Zip("short.dll", "short version");
                site.Files["sub/missing.txt.zip"] = UpdateSite.Zip("missing.txt", "missing file");

                List<string> events = Run(site.NewUpdater(site.ListUrl));

                Assert.Equal(new[] { "ListCompleted 4", "CompareCompleted", "UpdateCompleted" }, events);
                Assert.Equal("new dll", File.ReadAllText(Path.Combine(site.ProgramDir, "newer.dll")));
                Assert.Equal("short version", File.ReadAllText(Path.Combine(site.ProgramDir, "short.dll")));
                // current.dll must keep the original assembly bytes, which proves its zip was not
                // unpacked over it.
                Assert.Equal(File.ReadAllBytes(sDll), File.ReadAllBytes(Path.Combine(site.ProgramDir, "current.dll")));
                Assert.Equal("missing file", File.ReadAllText(Path.Combine(site.ProgramDir, "sub", "missing.txt")));
                // A skipped entry is never downloaded at all, not merely left unpacked.
                Assert.DoesNotContain("current.dll.zip", site.Requested);
                // After a successful run the download folder holds no files, neither zips nor the
                // list.
                Assert.Empty(Directory.GetFiles(site.DownloadDir, "*", SearchOption.AllDirectories));

                // A server that sends no Content-Length.
                site.Chunked = true;
                // An empty version with no local file still gets installed.
                site.List(new[] { "chunked.txt.zip", "", "false" });
                site.Files["chunked.txt.zip"] = UpdateSite.Zip("chunked.txt", "chunked file");
                Assert.Contains("UpdateCompleted", Run(site.NewUpdater(site.ListUrl)));
                Assert.Equal("chunked file", File.ReadAllText(Path.Combine(site.ProgramDir, "chunked.txt")));
            }
        }

        [Fact]
        public void RemoveEntryDeletesTheFileFromProgramPath()
        {
            using (UpdateSite site = new UpdateSite())
            {
                string sOld = Path.Combine(site.ProgramDir, "old.dll");
                File.WriteAllText(sOld, "old");
                // A removal entry has no .zip suffix, and no zip is served for it.
                site.List(new[] { "old.dll", "", "true" });

                List<string> events = Run(site.NewUpdater(site.ListUrl));

                Assert.Contains("UpdateCompleted", events);
                Assert.False(File.Exists(sOld));
            }
        }

        [Fact]
        public void NamesLeadingOutsideTheFoldersAreRefused()
        {
            using (UpdateSite site = new UpdateSite())
            {
                // A list entry that climbs out of the folders.
                site.List(new[] { "../evil.txt.zip", "", "false" });
                // The zip is served at the name the "../" would reach, so the error below cannot
                // come from a 404.
                site.Files["evil.txt.zip"] = UpdateSite.Zip("evil.txt", "evil");
                List<string> events = Run(site.NewUpdater(site.ListUrl));
                // The name is refused right after the list is read: neither a compare phase nor a
                // download follows.
                Assert.Equal(new[] { "ListCompleted 1", "Error Nome file non valido: ../evil.txt.zip" }, events);

                // A zip entry that climbs out of the program folder.
                site.List(new[] { "good.txt.zip", "", "false" });
                // The list name is fine here, but the entry inside the zip would unpack to Root.
                site.Files["good.txt.zip"] = UpdateSite.Zip("../evil.txt", "evil");
                events = Run(site.NewUpdater(site.ListUrl));
                Assert.Contains("Error Aggiornamento file fallito", events);
                Assert.DoesNotContain("UpdateCompleted", events);

                // Nothing may be written straight into Root; only the two folders live there.
                Assert.Empty(Directory.GetFiles(site.Root));
            }
        }

        [Fact]
        public void FailuresEndTheRunWithOneError()
        {
            using (UpdateSite site = new UpdateSite())
            {
                // The zip the list names is missing on the server.
                site.List(new[] { "app.txt.zip", "", "false" });
                List<string> events = Run(site.NewUpdater(site.ListUrl));
                // The list and compare phases still report, and the failed download is the third
                // and last event, with no UpdateCompleted.
                Assert.Equal(3, events.Count);
                Assert.StartsWith("Error ", events[2]);

                // That run left its list behind; an unreachable server must not make it read again.
                Assert.True(File.Exists(Path.Combine(site.DownloadDir, "update.xml")));
                // FreePort returns a port with no listener. A single Error with no ListCompleted
                // shows that the stale update.xml was not read as if it had just been downloaded.
                events = Run(site.NewUpdater("http://127.0.0.1:" + UpdateSite.FreePort() + "/update.xml"));
                Assert.StartsWith("Error ", Assert.Single(events));

                // A zip that is no zip.
                site.Files["app.txt.zip"] = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
                events = Run(site.NewUpdater(site.ListUrl));
                Assert.Equal(3, events.Count);
                Assert.StartsWith("Error ", events[2]);
                // A failed unpack leaves no partial app.txt behind.
                Assert.False(File.Exists(Path.Combine(site.ProgramDir, "app.txt")));
            }
        }
    }
}
