/*
 * Moves geometry between GibbsCAM and a running SpaceClaim session through a bridge object created
 * in a separate app domain. Init_Plugin registers two menu commands and creates the helper, and
 * Dispatch checks the GibbsCAM API version before sending each command id to Import or Export.
 * Import has SpaceClaim write its active document to a file, loads that file into GibbsCAM,
 * deletes it, then shrink-wraps. Export writes the selected solids, or all visible geometry, as a
 * Parasolid text file in the temp folder, then queues thread-pool work that has the bridge open it
 * in SpaceClaim. AddInGateKeeper instances mark the add-in busy so a second command is refused
 * while one runs, and MessageWrapper shows toolbar text for the span of a using block.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using GibbsCAM;
using SpaceClaimAddInBridge;
using SpaceClaimPlugInBase;

namespace GibbsCAMSpaceClaimPlugIn
{
    /// <summary>
    /// GibbsCAM calls this object through GibbsPluginV2; plugInHelper is assigned only in
    /// Init_Plugin, so Import and Export rely on Init_Plugin having run first.
    /// </summary>
    public class GibbsCAMPlugIn : GibbsPluginV2
    {
        // GibbsCAM to SpaceClaim Export Format Types
        const ExportFormat DefaultGibbsCAMToSpaceClaimFormat = ExportFormat.ParasolidTextByGibbsCAM;
        // SpaceClaim to GibbsCAM Import Format Types
        const ExportFormat DefaultSpaceClaimToGibbsCAMFormat = ExportFormat.ACIS_12000;
        /// <summary>
        /// Passed to gc_AddPlugInMenuEntry and matched again in Dispatch, so each id must stay
        /// distinct and identical in both places.
        /// </summary>
        const int importCommandID = 1;
        const int exportCommandID = 2;

        private SpaceClaimPlugInBaseHelper plugInHelper;

        /// <summary>
        /// Runs once, before any instance of the plug-in is created, so the resolver is registered
        /// before Init_Plugin builds the helper from the plug-in base assembly.
        /// </summary>
        static GibbsCAMPlugIn()
        {
            //
            // Need to assembly resolver to load our AddInBridge, so that we can grab
            // types across the app domain boundary
            //
            Assembly ourAssembly = typeof(GibbsCAMPlugIn).Assembly;
            // Both DLLs are loaded from the folder holding this plug-in's own assembly rather than
            // from the host's probing path.
            string bridgeAssyLocation = Path.Combine(Path.GetDirectoryName(ourAssembly.Location), "SpaceClaimAddInBridge.dll");
            string bridgeAssyFullName = "SpaceClaimAddInBridge, Version=1.0.0.0, Culture=neutral, PublicKeyToken=7210645d4d5e3a39";
            string plugInBaseAssyLocation = Path.Combine(Path.GetDirectoryName(ourAssembly.Location), "SpaceClaimPlugInBase.dll");
            string plugInBaseAssyFullName = "SpaceClaimPlugInBase, Version=1.0.0.0, Culture=neutral, PublicKeyToken=7210645d4d5e3a39";
            // Matches exact full display names, so a request differing in version or public key
            // token falls through this handler.
            AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs args)
            {
                if (args.Name == bridgeAssyFullName)
                    return Assembly.LoadFrom(bridgeAssyLocation);

                if (args.Name == plugInBaseAssyFullName)
                    return Assembly.LoadFrom(plugInBaseAssyLocation);

                // Returning null tells the runtime this handler does not supply the requested
                // assembly.
                return null;
            };
        }

        #region GibbsPluginV2 Members

        public int Init_Plugin(ref string label)
        {
            label = Properties.Resources.GibbsCAMSpaceClaimAddinDialogTitleText;

            UnsafeNativeGibbsCAMAPIs.gc_AddPlugInMenuEntry(importCommandID, Properties.Resources.ImportTip);
            UnsafeNativeGibbsCAMAPIs.gc_AddPlugInMenuEntry(exportCommandID, Properties.Resources.ExportTip);
            // The helper is handed DisplayErrorMessage as the callback it uses for reporting.
            this.plugInHelper = new SpaceClaimPlugInBaseHelper(GibbsCAMPlugIn.DisplayErrorMessage);

            return 0;
        }

        public int Unload(int dispatchID)
        {
            return 0;
        }

        public int Dispatch(int dispatchID)
        {
            // A failed check has already shown its message; 0 is returned just as on success, and
            // no command runs.
            if (!CheckGibbsCAMVersion())
                return 0;

            // Ids other than the two registered ones are ignored.
            switch (dispatchID)
            {
                case importCommandID:
                    Import();
                    break;
                case exportCommandID:
                    Export();
                    break;
                default:
                    break;
            }
            return 0;
        }

        public int GetInfo(int dispatchID, int command, ref IntPtr data1, ref IntPtr data2)
        {
            return 0;
        }

        public int GetPluginString(int command, ref string display_name)
        {
            display_name = Properties.Resources.GibbsCAMSpaceClaimAddinDialogTitleText;
            return 0;
        }
        #endregion
        #region Convert C API calls to C#

        /// <summary>
        /// Packs three parts into one comparable number, e.g. 10.5.0 gives 10*100000 + 5*1000 + 0 =
        /// 1,005,000; a minor of 100 or more, or a build of 1000 or more, spills into the next
        /// field.
        /// </summary>
        private Int64 UnifiedVersion(Int64 major, Int64 minor, Int64 buildNo)
        {
            return ((major * 100 * 1000) + (minor * 1000) + buildNo);
        }

        public bool CheckGibbsCAMVersion()
        {
            StringBuilder version = new StringBuilder(1024);

            UnsafeNativeGibbsCAMAPIs.gc_GetVersionString(version);

            int[] v = new int[3];

            // Fills v with major, minor and build, per the three-int array marshaling of
            // gc_GetAPIVersion.
            UnsafeNativeGibbsCAMAPIs.gc_GetAPIVersion(v);

            // E.g. API 10.4.999 packs to 1,004,999, which is below 1,005,000 and is rejected;
            // 10.5.0 and later pass.
            if (UnifiedVersion(10, 5, 0) > UnifiedVersion(v[0], v[1], v[2]))
            {
                string message = String.Format(Properties.Resources.CheckGibbsCAMVersionError, 10, 5, 0);
                GibbsCAMPlugIn.DisplayErrorMessage(message);
                return false;
            }
            return true;
        }

        #endregion

        #region Import
        /// <summary>
        /// Retrieves the active document from SpaceClaim. Saves it outside the SpaceClaim process's private
        /// memory and delivers the location to GibbsCAM for import. 
        /// </summary>
        public bool Import()
        {
            // A gate keeper still held elsewhere, including one held by Export's queued bridge
            // work, makes this command refuse to start.
            if (AddInGateKeeper.Busy)
            {
                GibbsCAMPlugIn.DisplayErrorMessage(Properties.Resources.AddinBusy);
                return false;
            }

            using (AddInGateKeeper gateKeeper = new AddInGateKeeper())
            {
                // Check to see if the current SpaceClaim API version match the version required.
                if (!this.plugInHelper.CheckSpaceClaimApiVersion())
                {
                    return false;
                }

                // Disposal at the end of the using block clears the toolbar text, including when
                // the block exits through an exception.
                using (MessageWrapper message = new MessageWrapper(Properties.Resources.ImportingActiveDocumentFromSpaceClaim))
                {
                    try
                    {
                        // Overwritten either by the bridge's reported format or, when the bridge
                        // reports none, by the ACIS default.
                        ExportFormat fmt = default(ExportFormat);
                        string saveFileName;
                        var bridge = AppDomainHelper.CreateTypeInNewDomain<AddInBridge>("GibbsCAMSpaceClaim AddInBridge");

                        if (bridge == null)
                            throw new ApplicationException(Properties.Resources.CouldnotCreateAddinBridge);

                        using (AppDomainWrapper bridgeDomain = new AppDomainWrapper(bridge.AppDomain))
                        {
                            // Import passes false here, while Export passes true.
                            if (!bridge.AttachToSpaceClaim(false))
                                throw new ApplicationException(Properties.Resources.CouldnotAttachToSpaceClaimSession);

                            if (!bridge.TryGetExportFromSpaceClaimFormat(ref fmt))
                                fmt = GibbsCAMPlugIn.DefaultSpaceClaimToGibbsCAMFormat;

                            // The error text includes whatever path the bridge placed in
                            // saveFileName.
                            if (!bridge.ExportFromSpaceClaim(fmt, false, out saveFileName))
                                throw new ApplicationException(string.Format(Properties.Resources.FailedToExportFileFromSpaceClaim, saveFileName));
                        }

                        // load the file into GibbsCAM
                        int retVal = UnsafeNativeGibbsCAMAPIs.gc_GenericImportFile(saveFileName);
                        // A nonzero result throws before the delete below, so a file that failed
                        // to load stays on disk.
                        if (retVal != 0)
                        {
                            throw new System.ApplicationException(string.Format(Properties.Resources.FailedToLoadFileToGibbsCAM, saveFileName));
                        }

                        // delete the file
                        if (File.Exists(saveFileName))
                        {
                            File.Delete(saveFileName);
                        }

                        // Its return value is ignored, so Import reports success whatever
                        // shrink-wrap returns.
                        UnsafeNativeGibbsCAMAPIs.gc_ShrinkWrap();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Every failure in the try ends here, and the method then returns false
                        // below.
                        this.plugInHelper.DisplayError(ex);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Any format not listed, such as the ACIS_12000 default, falls to ".sab".
        /// </summary>
        private static string GetFileExtension(ExportFormat fmt)
        {
            switch (fmt)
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
        #endregion Import

        #region Export
        public bool Export()
        {
            if (AddInGateKeeper.Busy)
            {
                GibbsCAMPlugIn.DisplayErrorMessage(Properties.Resources.AddinBusy);
                return false;
            }

            using (AddInGateKeeper gateKeeper = new AddInGateKeeper())
            {
                // Check to see if the current SpaceClaim API version match the version required.
                if (!this.plugInHelper.CheckSpaceClaimApiVersion())
                {
                    return false;
                }

                using (MessageWrapper message = new MessageWrapper(Properties.Resources.ExportingActivePartToSpaceClaim))
                {
                    try
                    {
                        // A random file name is used as the base name when the part has no name
                        // yet.
                        string saveFileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                        StringBuilder fileName = new StringBuilder(1024);
                        UnsafeNativeGibbsCAMAPIs.gc_GetPartInfoS((int)UnsafeNativeGibbsCAMAPIs.tePartInfo.esPartName, fileName);
                        string currentFileName = fileName.ToString();

                        if (!string.IsNullOrEmpty(currentFileName))
                        {
                            // E.g. a part name of "C:\parts\bracket.vnc" becomes "bracket", giving
                            // "bracket.x_t" in the temp folder.
                            saveFileName = Path.GetFileNameWithoutExtension(currentFileName);
                        }
                        // The extension is always .x_t, matching the Parasolid text written by
                        // gc_ExportParasolidFile.
                        saveFileName = Path.Combine(Path.GetTempPath(), saveFileName + ".x_t");

                        int numSel = 0;

                        UnsafeNativeGibbsCAMAPIs.gc_GetNumSolSel(0, ref numSel);

                        // With nothing selected, all visible geometry is selected and recounted,
                        // so numSel reflects what is exported; that selection remains afterward.
                        if (numSel == 0)
                        {
                            UnsafeNativeGibbsCAMAPIs.gc_SelectAllGeometry();
                            UnsafeNativeGibbsCAMAPIs.gc_GetNumSolSel(0, ref numSel);
                        }

                        int retVal = UnsafeNativeGibbsCAMAPIs.gc_ExportParasolidFile(saveFileName, 0);

                        // A failed export with solids selected is an error; with zero solids there
                        // was nothing to export, so the method reports success without contacting
                        // SpaceClaim.
                        if (retVal != 0 || !File.Exists(saveFileName))
                        {
                            if (numSel > 0)
                                throw new ApplicationException(string.Format(Properties.Resources.FailedToExportGibbsCAMDoc, saveFileName));
                            else
                            {
                                // user hasn't modeled anything yet.
                                return true;
                            }
                        }

                        // get the bridge and wait for a response when the file is opened into SpaceClaim

                        // Held until the bridge work below ends, so no other command starts while
                        // it runs.
                        AddInGateKeeper bridgeGateKeeper = new AddInGateKeeper();
                        // Captures saveFileName and currentFileName and may still be running after
                        // Export has returned and released its own gate keeper.
                        WaitCallback waitCallback = delegate(object state)
                        {
                            try
                            {
                                var bridge = AppDomainHelper.CreateTypeInNewDomain<AddInBridge>("GibbsCAMSpaceClaim AddInBridge");

                                if (bridge == null)
                                    throw new ApplicationException(Properties.Resources.CouldnotCreateAddinBridge);

                                using (AppDomainWrapper bridgeDomain = new AppDomainWrapper(bridge.AppDomain))
                                {
                                    if (!bridge.AttachToSpaceClaim(true))
                                        throw new ApplicationException(Properties.Resources.CouldnotAttachToSpaceClaimSession);

                                    // currentFileName may be empty when the part has no name; it
                                    // is passed alongside the temp path.
                                    if (!bridge.ImportToSpaceClaim(saveFileName, currentFileName))
                                        throw new ApplicationException(string.Format(Properties.Resources.FailedToLoadFileInSpaceClaim, saveFileName));
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors are reported on the pool thread itself, since nothing
                                // waits on this work item.
                                this.plugInHelper.DisplayError(ex);
                            }
                            finally
                            {
                                // In finally, so the busy state ends whether the bridge work
                                // succeeds or throws.
                                bridgeGateKeeper.Dispose();
                            }
                        };

                        // Once the work is queued, the toolbar message is cleared as Export
                        // returns, while the bridge work may still be running.
                        ThreadPool.QueueUserWorkItem(waitCallback);

                        // True means the bridge work was queued, not that SpaceClaim has opened
                        // the file.
                        return true;
                    }
                    catch (Exception ex)
                    {
                        this.plugInHelper.DisplayError(ex);
                    }
                }

                return false;
            }
        }
        #endregion Export

        #region HelperMethods
        /// <summary>
        /// Writes the message to trace listeners, then shows a modal error box titled with the
        /// add-in name.
        /// </summary>
        static void DisplayErrorMessage(string message)
        {
            Trace.WriteLine(message);
            MessageBox.Show(message, Properties.Resources.GibbsCAMSpaceClaimAddinDialogTitleText, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion

    }

    /// <summary>
    /// Sets toolbar text on construction and blanks it on Dispose; use it in a using block so the
    /// text clears on every exit path.
    /// </summary>
    public class MessageWrapper : IDisposable
    {
        public MessageWrapper(string message)
        {
            DisplayMessage(message);
        }

        /// <summary>
        /// Can be called again to replace the text during an operation; Dispose still clears
        /// whatever is shown.
        /// </summary>
        public void DisplayMessage(string message)
        {
            UnsafeNativeGibbsCAMAPIs.gc_SetTBMessage(message);
        }

        public void Dispose()
        {
            UnsafeNativeGibbsCAMAPIs.gc_SetTBMessage(string.Empty);
        }
    }
}
