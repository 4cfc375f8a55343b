using System;
using System.IO;
using SpaceClaim.Api.V9;

namespace SpaceClaimAddInBridge
{
    /// <summary>
    /// Talks to the SpaceClaim session from an AppDomain of its own, which the plug-in unloads when
    /// it is done with the bridge.
    /// </summary>
    public class AddInBridge : MarshalByRefObject
    {
        private Session session;

        /// <summary>
        /// The domain the bridge lives in.
        /// </summary>
        public AppDomain AppDomain
        {
            get { return AppDomain.CurrentDomain; }
        }

        /// <summary>
        /// Attaches to the running session; when none runs, starts one only if startIfNotRunning.
        /// </summary>
        public bool AttachToSpaceClaim(bool startIfNotRunning)
        {
            this.session = Session.Attach();
            if (this.session == null && startIfNotRunning)
                this.session = Session.Start();
            return this.session != null;
        }

        /// <summary>
        /// Gets the format selected in the session. Returns false when none is selected or it names
        /// no ExportFormat.
        /// </summary>
        public bool TryGetExportFromSpaceClaimFormat(ref ExportFormat format)
        {
            string name = this.session.ExportFormat;
            if (name == null || !Enum.IsDefined(typeof(ExportFormat), name))
                return false;

            format = (ExportFormat)Enum.Parse(typeof(ExportFormat), name);
            return true;
        }

        /// <summary>
        /// Writes the active document into the temp folder, named after the document when
        /// useDocumentName, else by a fresh temporary name. fileName is assigned even on failure.
        /// </summary>
        public bool ExportFromSpaceClaim(ExportFormat format, bool useDocumentName, out string fileName)
        {
            Document document = this.session.ActiveDocument;
            string baseName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            if (useDocumentName && document != null)
                baseName = document.Name;
            fileName = Path.Combine(Path.GetTempPath(), baseName + GetFileExtension(format));

            if (document == null)
                return false;

            try
            {
                document.Export(fileName);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the documents open in the session, then opens the file as a document named
        /// documentName, or after the file when documentName is empty.
        /// </summary>
        public bool ImportToSpaceClaim(string fileName, string documentName)
        {
            if (string.IsNullOrEmpty(documentName))
                documentName = Path.GetFileNameWithoutExtension(fileName);

            try
            {
                this.session.CloseAllDocuments();
                this.session.Open(fileName, documentName);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// The same extensions as the plug-in's GetFileExtension: any format not listed, including
        /// ACIS_12000, is ".sab".
        /// </summary>
        private static string GetFileExtension(ExportFormat format)
        {
            switch (format)
            {
                case ExportFormat.ParasolidBinary:
                    return ".x_b";
                case ExportFormat.ParasolidTextByGibbsCAM:
                    return ".x_t";
                case ExportFormat.Step:
                    return ".stp";
                case ExportFormat.Sat:
                    return ".sat";
                default:
                    return ".sab";
            }
        }
    }
}
