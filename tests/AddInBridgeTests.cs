/*
 * Checks that the bridge, attached to a session folder of the test's own, reads the format
 * selected there and exports the active document under its name with that format's extension.
 */
using System;
using System.IO;
using SpaceClaimAddInBridge;
using Xunit;

namespace GibbsCAMSpaceClaimPlugIn.Tests
{
    public class AddInBridgeTests
    {
        [Fact]
        public void SelectedFormatGivesTheFileExtension()
        {
            string session = Path.Combine(Path.GetTempPath(), "session-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("SPACECLAIM_SESSION", session);
            // The folder must exist first, since AttachToSpaceClaim(false) starts no session.
            Directory.CreateDirectory(session);
            File.WriteAllText(Path.Combine(session, "Housing.x_t"), "shell");
            var bridge = new AddInBridge();
            var format = ExportFormat.Sat;
            string fileName;
            Assert.True(bridge.AttachToSpaceClaim(false));

            // A selection that names no ExportFormat leaves the format as it is.
            File.WriteAllText(Path.Combine(session, "export-format"), "IGES");
            Assert.False(bridge.TryGetExportFromSpaceClaimFormat(ref format));
            Assert.Equal(ExportFormat.Sat, format);

            // The session trims the selection's text, so the trailing newline still parses as
            // Step.
            File.WriteAllText(Path.Combine(session, "export-format"), "Step\n");
            Assert.True(bridge.TryGetExportFromSpaceClaimFormat(ref format));
            Assert.True(bridge.ExportFromSpaceClaim(format, true, out fileName));

            // Housing.x_t exported as Step gives Housing.stp, so the extension follows the format
            // and not the document's file.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "Housing.stp"), fileName);
            Assert.Equal("shell", File.ReadAllText(fileName));
            File.Delete(fileName);
            Directory.Delete(session, true);
        }
    }
}
