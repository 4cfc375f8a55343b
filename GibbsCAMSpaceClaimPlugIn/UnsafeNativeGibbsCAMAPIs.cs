using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Microsoft.Win32;

namespace GibbsCAMSpaceClaimPlugIn
{
    /// <summary>
    /// Managed declarations for entry points exported by Virtual.exe. Every call returns an int
    /// status, and 0 means success.
    /// </summary>
    public static class UnsafeNativeGibbsCAMAPIs
    {
        /// <summary>
        /// The file extension of GibbsCAM part files.
        /// </summary>
        public static readonly string GibbsCAMFileExtension = ".vnc";

        /// <summary>
        /// C# equivalents of GibbsCAM API enums used over PInvoke.
        /// </summary>        
        public enum gc_eFolderPaths
        {
            /// <summary>
            /// Members take implicit values starting at 0, so their order has to match the native
            /// enumeration exactly. Inserting or reordering a member shifts every value after it
            /// and makes gc_GetFolderPath return a different folder.
            /// </summary>
            gc_eAppPath,		 /* gibbscam program path */
            gc_eVMMPath,		/* virtual machine path */
            gc_eMDDPath,		/* machine definition path*/
            gc_ePluginPath,		/* plugin DLL path */
            gc_ePluginDataPath,		/* plugin private data path */
            gc_ePrefsPath,		/* preferences path */
            gc_eMyDocsPath,		/* My Documents path */
            gc_eGlobalPrefsPath,	/* global preferences path */
            gc_eTempPrefsPath,	/* temporary preferences path */
            gc_eTempCommonPrefsPath,	/* temporary common preferences path */
            gc_eGlobalMDDPath,	/* global machine definition path*/
            gc_eUserProcessListPath,	/* user process list path */
            gc_eUserCutDataPath,	/* user part library path */
            gc_eUserFontPath,		/* user font library path */
            gc_eReporterTemplatePath,	/* preferences path */
            gc_ePluginDataSetupPath,	/* plugin private setup data path */
            gc_eCommonDocsPath,	/* path to base directory for "Documents and Settings\All Users\Application Data" */
            gc_eGlobalPluginDataPath,	/* global plugin private data path */
            gc_eDefaultPartsPath,	/* default parts path */
            gc_eImportedPartsPath,	/* imported parts path */
            gc_eInstallDir,		/* GibbsCAM installation directory */
            gc_eBinPath,		/* GibbsCAM bin folder */
            gc_eResPath,		/* GibbsCAM resource/mdd folder */
            gc_eVMM_PF_Path,		/* machine maker definition folder*/
            gc_eVMM_PD_Path,		/* machine maker definition folder*/
            gc_eMDD_PF_Path,		/* shortcut MDD path */
            gc_eMDD_PD_Path,		/* MDD path */
            gc_ePluginData_PF_Path,	/* plugin private setup data path */
            gc_ePluginData_PD_Path,	/* plugin private setup data path */
            gc_ePluginData_User_Path,	/* plugin private user data path */
            gc_eReporterTemplate_PF_Path,	/* Report template path */
            gc_eReporterTemplate_PD_Path,	/* Report template path */
            gc_eReporterTemplate_User_Path,	/* Report template path */
            gc_eCommonDocsVerNumPath,	/* path to base directory for "Documents and Settings\All Users\Application Data" + Version number */
            gc_eHelpDir,		/* GibbsCAM help folder */
            gc_eMacros_PD_Path,	/* Macros folder */
        }

        /// <summary>
        /// Like gc_eFolderPaths, these values must match the native part-info field ids. Callers
        /// cast them to int for gc_GetPartInfoS.
        /// </summary>
        public enum tePartInfo
        {
            /// <summary>
            /// The implicit members esPartName through eiMachAxis5 take the values 0 to 29.
            /// </summary>
            esPartName,		/* part name					*/
            esPartComment,	/* part comment					*/
            esPartAlloy,	/* part alloy					*/
            esPartFamily,	/* part material family			*/
            esPartHardness,	/* part hardness				*/
            eiPartType,		/* part mach type:  mill/lathe  */
            eiPartUnit,		/* part units					*/
            efPartToolChange,/* tool change point			*/
            efPartCP1,		/* most common clearance plane	*/
            efPartStock,	/* stock weight					*/
            efPartClrRad,	/* clearance cylinder radius	*/
            eiPartRadius,	/* display as dia/rad			*/
            eiPartAutoClear,/* auto-clear flag				*/
            efPartAutoClearVal,/* auto-clear spacial note	*/
            esPostOutFile,	/* common NC output filename	*/
            esPostFile,		/* post filename				*/
            esMddName,		/* machine name					*/
            esMddFile,		/* machine file					*/
            eiMachAxes,		/* # of NC axes					*/
            efMachPos4,		/* position of 4th axis			*/
            efMachPos5,		/* position of 5th axis			*/
            efMachVec4,		/* 4th axis origin				*/
            efMachVec5,		/* 5th axis origin				*/
            efMachRange4,	/* 4th axis range				*/
            efMachRange5,	/* 5th axis range				*/
            eiMachLimits,	/* use axis range flag			*/
            gc_eiToolChangeValid,	/* whether tool change point is valid */
            eiMachUseRot4,	/* use rotation for 4th axis	*/
            eiMachAxis4,	/* axis vector for 4th axis		*/
            eiMachAxis5,	/* axis vector for 5th axis		*/
            /// <summary>
            /// This explicit value leaves a gap after eiMachAxis5. gc_eiPostSequence is 51, and
            /// each following member counts up from there, so new members belong at the end.
            /// </summary>
            gc_eiPostStartProgNum = 50,		/* start prog num */
            gc_eiPostSequence,			/* sequence */
            gc_eiPostAbsMoves,			/* abs moves */
            gc_eiPostInsertComments,		/* insert comments */
            gc_eiPostInsertOpStops,		/* insert op stops */
            gc_eiPostNumParts,			/* num parts */
            gc_eiPostWorkFixtures,		/* work fixtures */
            gc_efPostPartSpacing,		/* part spacing */
            gc_eiPostOnePartAllTools,		/* one part all tools */
            gc_eiPostInterPartFullUp,		/* inter part full up */
            gc_eiPostMinimize,			/* minimize */
            gc_eiPostSelectedOps,		/* selected ops */
            gc_eiPostPrefHeader,		/* header prefer flag */
            gc_eiPostPrefSub,			/* subpgm prefer flag */
            gc_eiPostPrefOperation,		/* operation prefer flag */
            gc_eiPostPrefFooter,		/* footer prefer flag */
            gc_eiMachFlows,			/* number of flows */
            gc_eiTGCount,			/* number of tool groups */
            gc_eiWPCount,			/* number of work planes */
            gc_eiToolEdgeCRC,		/* use tool edge machining */
            esPartFile,				/* part name (full path) */
            gc_eiPartClass,				/* part class */
            gc_eiMachiningPrefOmitSmallChordArcs, /* omit small chord arcs in machining */
            gc_eiMachiningPrefAllowMillMaterialOnly, /* allow mill of only material in machining */
            gc_eiMachiningPrefEntryLineApproach, /* entry approach moves in machining */
            gc_eiMachiningPrefUseSpunOutlineForLatheProfile, /* treat entry/exits lathe profile in machining*/
            gc_eiMachiningCRCEntryLineValidation, /* enable entry validation in machining*/
            gc_efGraphicPartDist,		/* delta distance for graphics rendereing */
            gc_eiGraphicPartDistOpt,	/* use delta distance for graphics rendereing */
            gc_eiPartReadOnly,			/* part readonly */
            gc_eiLToolEdgeCRC,		/* use lathe tool edge machining */
            /// <summary>
            /// The last member is 81 (gc_eiPostStartProgNum at 50, plus 31 following members).
            /// </summary>
            gc_eiPostOutputIsMetric,		/* true or false */
         }

        #region Application Level APIs

        /// <summary>
        /// This API retrieves the version string of GibbsCAM
        /// </summary>
        /// <param name="version">Version string which is assigned a value of ex: "10.5.0.0".</param>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_GetVersionString([MarshalAs(UnmanagedType.LPStr)] StringBuilder version);

        /// <summary>
        /// This API provides the major, minor, and build numbers of the GibbsCAM program interface which will not change between patches and upgrades, but will for major versions (i.e. version 10.5)
        /// </summary>
        /// <param name="version">int array with three values {majorVersion,minorVersion,buildNumber}.</param>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_GetAPIVersion([MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] int[] version);

        /// <summary>
        /// This API add a new entry to the Plug-Ins menu.
        /// </summary>
        /// <param name="id">Command id to be added.</param>
        /// <param name="label">The label of the new command.</param>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_AddPlugInMenuEntry(int id, [MarshalAs(UnmanagedType.LPStr)] string label);

        #endregion

        #region Part Level APIs

        /// <summary>
        /// This API checks to see if a part is currently opened.
        /// </summary>
        /// <returns>Returns OK if successful, or a Non Zero error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_IsPartOpen();

        /// <summary>
        /// This API creates a new part file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>Returns OK if successful, or a Non Zero error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_NewPart([MarshalAs(UnmanagedType.LPStr)] string fileName);

        /// <summary>
        /// This API returns the path and file name of the runmdd.exe used by GibbsCAM or retrieves a folder path useful for storing material or state information.
        /// </summary>
        /// <param name="eFolderPath">GibbsCAM directory path to retrieve.</param>
        /// <param name="path">Assigned to the appropriate path, may be empty if an optional path was not retrieved ex: machine maker data.</param>
        /// <param name="iSize">The size of the buffer assigned to folderPath. Defaults to -1 and is no longer used.</param>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_GetFolderPath(gc_eFolderPaths eFolderPath, [MarshalAs(UnmanagedType.LPStr)] StringBuilder path, int iSize = -1);

        /// <summary>
        /// The purpose of this API is to import a known file into GibbsCAM without changing the display orientation
        /// </summary>
        /// <param name="fileName">The file name to import.</param>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_GenericImportFile([MarshalAs(UnmanagedType.LPStr)] string fileName);

        /// <summary>
        /// This API will cause all visible geometry to be shrink-wrapped, setting current units the same at the base file. 
        /// </summary>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_ShrinkWrap();

        /// <summary>
        /// This API provides access to both string and integer values of key part file fields
        /// </summary>
        /// <param name="id">User defined part field.</param>
        /// <param name="val">User defined part value.</param>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_GetPartInfoS(int id, [MarshalAs(UnmanagedType.LPStr)] StringBuilder val);

        /// <summary>
        /// This API exports either visible or selected geometry to a model file format
        /// </summary>
        /// <param name="fileName">The file path to write to.</param>
        /// <param name="version">The version of parasolid to export.</param>
        /// <returns>Returns OK if successful or an error code</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_ExportParasolidFile(string fileName, int version);

        /// <summary>
        /// This API exports either visible or selected geometry to a model file format 
        /// </summary>
        /// <param name="fileName">The file path to write to.</param>
        /// <param name="version">The version of parasolid to export.</param>
        /// <param name="fileType">The file type to be exported</param>
        /// <param name="deleteAttributes">True to delete Gibbscam attributes or false not to</param>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_ExportParasolidFileEx(string fileName, int version, int fileType, int deleteAttributes);

        /// <summary>
        /// This API will cause all visible geometry to be selected. 
        /// </summary>
        /// <returns>Returns OK if successful, or a Non-Zero error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_SelectAllGeometry();

        /// <summary>
        /// The API retrieves the number of selected GibbsCAM solids of the specified type.
        /// </summary>
        /// <param name="type">Solid number to be tested.</param>
        /// <param name="num">Total number of selected solids.</param>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_GetNumSolSel(int type, ref int num);

        /// <summary>
        /// This API will deselect all geometry previously selected. 
        /// </summary>
        /// <param name="redraw">Flag to immediately redraw or to wait for later redraw (ie for colors).</param>
        /// <returns>Returns OK if successful, or a Non-Zero error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_ClearSolSel(int redraw);

        /// <summary>
        /// This API forces a full redraw of the current part.
        /// </summary>
        /// <returns>Returns OK if successful or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_Redraw();
        #endregion Part Level APIs

        #region UI APIs

        /// <summary>
        /// This API will set the text displayed in the Toolbar message area.
        /// </summary>
        /// <param name="msg">The message to display.</param>
        /// <returns>Returns 0 if successful, or an error code if not.</returns>
        [DllImport("Virtual.exe")]
        public static extern int gc_SetTBMessage([MarshalAs(UnmanagedType.LPStr)] string msg);
       
        #endregion UI APIs

    }
}
