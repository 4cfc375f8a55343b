/*
 * Each test builds a part through the host's native calls, dispatches a menu id, and then checks
 * the errors shown, the part's solids and the files in the session folder. The constructor points
 * SPACECLAIM_SESSION at a fresh folder that does not exist yet, so a test can tell whether a
 * command started a session. Dispose deletes that folder and clears GIBBSCAM_VERSION so that
 * nothing carries over to the next test. These process-wide settings and the host's current part
 * depend on the assembly-wide attribute in ShownErrors.cs that runs tests one at a time.
 */
using System;
using System.IO;
using System.Threading;
using SpaceClaimPlugInBase;
using Xunit;
using static GibbsCAMSpaceClaimPlugIn.UnsafeNativeGibbsCAMAPIs;

namespace GibbsCAMSpaceClaimPlugIn.Tests
{
    /// <summary>
    /// Drives the plug-in as the host does: Init_Plugin, then menu ids through Dispatch, over the
    /// host's part and a CAD session folder of the test's own.
    /// </summary>
    public class PlugInTests : IDisposable
    {
        /// <summary>
        /// These are the menu ids passed to Dispatch; the first test uses 3 as an id that is not
        /// registered.
        /// </summary>
        const int ImportCommand = 1, ExportCommand = 2;
        readonly GibbsCAMPlugIn plugIn = new GibbsCAMPlugIn();
        readonly string session = Path.Combine(Path.GetTempPath(), "session-" + Guid.NewGuid());

        public PlugInTests()
        {
            Environment.SetEnvironmentVariable("SPACECLAIM_SESSION", session);
            string label = null;
            plugIn.Init_Plugin(ref label);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GIBBSCAM_VERSION", null);
            if (Directory.Exists(session))
                Directory.Delete(session, true);
        }

        /// <summary>
        /// With no solids the part stays empty; otherwise each solid is written as one line of a
        /// temporary file that the host imports and that is then deleted.
        /// </summary>
        static void NewPart(string name, params string[] solids)
        {
            gc_NewPart(name);
            if (solids.Length == 0)
                return;
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, solids);
            gc_GenericImportFile(file);
            File.Delete(file);
        }

        /// <summary>
        /// Selects all geometry in the current part and counts the selected solids.
        /// </summary>
        static int SolidsInPart()
        {
            int count = 0;
            gc_SelectAllGeometry();
            gc_GetNumSolSel(0, ref count);
            return count;
        }

        [Fact]
        public void LoadsWithItsLabelAndIgnoresUnregisteredIds()
        {
            string label = null, displayName = null;
            Assert.Equal(0, new GibbsCAMPlugIn().Init_Plugin(ref label));
            Assert.Equal(0, plugIn.GetPluginString(0, ref displayName));
            Assert.Equal("GibbsCAM SpaceClaim PlugIn", label);
            Assert.Equal(label, displayName);

            NewPart("Unregistered", "solid 1");
            // An unregistered id returns 0, shows no error, starts no session and exports nothing.
            Assert.Empty(ShownErrors.While(() => Assert.Equal(0, plugIn.Dispatch(3))));
            Assert.False(Directory.Exists(session));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "Unregistered.x_t")));
        }

        [Fact]
        public void OlderHostShowsVersionErrorAndRunsNoCommand()
        {
            // 10.4.0 is below the 10.5.0 minimum that the message names, so the command is refused
            // before it runs.
            Environment.SetEnvironmentVariable("GIBBSCAM_VERSION", "10.4.0");
            NewPart("OldHost", "solid 1");
            string exported = Path.Combine(Path.GetTempPath(), "OldHost.x_t");
            // Removing a leftover export from an earlier run keeps the final absence check
            // meaningful.
            File.Delete(exported);

            var errors = ShownErrors.While(() => plugIn.Dispatch(ExportCommand));

            Assert.Equal(new[] { "This version of the SpaceClaim plug-in requires at least GibbsCAM version 10.5.0." }, errors);
            Assert.False(File.Exists(exported));
        }

        [Fact]
        public void ImportAddsTheActiveDocumentsSolidsAndDeletesTheTempFile()
        {
            Directory.CreateDirectory(session);
            string older = Path.Combine(session, "older.x_t");
            File.WriteAllLines(older, new[] { "older solid" });
            // Dating this file a minute back makes gear.x_t the last written, and so the active,
            // document.
            File.SetLastWriteTimeUtc(older, DateTime.UtcNow.AddMinutes(-1));
            File.WriteAllLines(Path.Combine(session, "gear.x_t"), new[] { "hub", "", "tooth", "bore" });
            NewPart("Importing");
            // Comparing the temp folder's .sab files before and after shows that the import left
            // no file of its own behind.
            var tempFiles = Directory.GetFiles(Path.GetTempPath(), "*.sab");

            Assert.Empty(ShownErrors.While(() => plugIn.Dispatch(ImportCommand)));

            // The four lines of gear.x_t include one blank line, so three solids are expected and
            // none from older.x_t.
            Assert.Equal(3, SolidsInPart());
            Assert.Equal(tempFiles, Directory.GetFiles(Path.GetTempPath(), "*.sab"));
        }

        [Fact]
        public void ExportOpensThePartAsTheOnlySessionDocument()
        {
            Directory.CreateDirectory(session);
            File.WriteAllText(Path.Combine(session, "open before.x_t"), "old solid");
            NewPart("Bracket", "base plate", "rib", "boss");
            string document = Path.Combine(session, "Bracket.x_t");

            Assert.Empty(ShownErrors.While(() => plugIn.Dispatch(ExportCommand)));

            // The export can still be running after Dispatch returns, so this waits up to 200 × 50
            // ms = 10 s for the document to appear and the gate keeper to be free.
            for (int wait = 0; wait < 200 && (!File.Exists(document) || AddInGateKeeper.Busy); wait++)
                Thread.Sleep(50);
            Assert.Equal(new[] { "base plate", "rib", "boss" }, File.ReadAllLines(document));
            // The document opened before the export was closed, which leaves Bracket.x_t alone.
            Assert.Equal(new[] { document }, Directory.GetFiles(session));
        }

        [Fact]
        public void CommandErrors()
        {
            // Import attaches only to a running session, and starts none.
            NewPart("NoSession");
            Assert.Equal(new[] { "Could not attach to SpaceClaim session." }, ShownErrors.While(() => plugIn.Dispatch(ImportCommand)));
            Assert.False(Directory.Exists(session));

            // A command while another runs is refused.
            using (new AddInGateKeeper())
                Assert.Equal(new[] { "Another add-in is currently busy performing an operation. Try again later." },
                    ShownErrors.While(() => plugIn.Dispatch(ExportCommand)));
            // Disposing the gate keeper clears Busy, and the refused command did not leave it set.
            Assert.False(AddInGateKeeper.Busy);

            // An empty part has nothing to send: no error, and no session is started.
            NewPart("Empty");
            Assert.Empty(ShownErrors.While(() => plugIn.Dispatch(ExportCommand)));
            // With nothing to send, the export neither attaches to a session nor starts one.
            Assert.False(Directory.Exists(session));
        }
    }
}
