/*
 * Wraps the native report engine in cmll12.dll and the storage and mail library in cmls12.dll for
 * managed callers. Each public method forwards to a P/Invoke declaration, passing the job handle
 * in m_hJob and usually routing the integer result through LLException.CheckReturn. A job is
 * opened with LlJobOpen or LlJobOpenLCID and closed by LlJobClose or Dispose. A print run goes
 * from LlPrintStart or LlPrintWithBoxStart through LlPrint and LlPrintFields calls to LlPrintEnd,
 * and several print calls end the run themselves on error. While a run is active, the Is...Used
 * queries answer from an identifier list read from the project file or from per-run caches.
 */
using System;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel12
{
	/// <summary>
	/// The attribute removes the runtime's code-access security stack walk from every P/Invoke call
	/// declared in this class.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	public sealed class LlCore : IDisposable
	{
		/// <summary>
		/// Capacity, in characters, of nearly every StringBuilder handed to the native side for
		/// string output, and the size value sent with it, so longer results cannot come back
		/// through these buffers. LlGetUsedIdentifiers uses 32768 instead, and LlRTFGetText sizes
		/// its buffer from a length query.
		/// </summary>
		private const int m_BufferSize = 4096;
		/// <summary>
		/// Native result for an unavailable language. LlJobOpen and LsMailJobOpen react to it by
		/// retrying with the LlLanguage values, and LlJobOpenLCID reacts by falling back to
		/// LlJobOpen.
		/// </summary>
		private const int LL_ERR_USER_LANGUAGE_RC = -101;
		/// <summary>
		/// User-abort code. LlPrint turns it into a false result, and LlPrint, LlPrintFields and
		/// LlPrintFieldsEnd do not end the run when they see it.
		/// </summary>
		private const int LL_USER_ABORTED = -998;
		/// <summary>
		/// LlPrintFields and LlPrintFieldsEnd treat this code like the abort code and leave an
		/// active run open.
		/// </summary>
		private const int LL_ERR_BOX_CANCELED = -996;
		/// <summary>
		/// LlPrintOptionsDialogTitle ends an active run only for this code; its other nonzero
		/// results go straight to CheckReturn.
		/// </summary>
		private const int LL_ERR_BAD_DEFINITION_USE = -99;
		/// <summary>
		/// Only the DEVMODE overload of LlSetPrinterInPrinterFile tests for this code, raising an
		/// LL_Parameter_Exception with a printer-name hint instead of the generic check.
		/// </summary>
		private const int LL_ERR_BAD_PARAM = -18;
		/// <summary>
		/// Set only after LlPrintStart or LlPrintWithBoxStart gets past CheckReturn, and cleared by
		/// both LlPrintEnd overloads. The error branches of the print, dialog and box-text calls
		/// read it to decide whether to call LlPrintEnd, and the Is...Used queries read it through
		/// IsPrinting.
		/// </summary>
		private bool m_bPrintingActive;
		/// <summary>
		/// Job handle passed to every job-bound import, with -1 meaning no job is open. LlJobClose
		/// resets it to -1, and Dispose closes only when it differs. LlJobOpen stores the raw open
		/// result before checking it, so a failed open leaves the error code here.
		/// </summary>
		private int m_hJob=-1;
		/// <summary>
		/// Module handles from LoadLibrary for the five add-on modules. Zero means not loaded, and
		/// LoadAddOnModules calls LoadLibrary for a module only while its field is still zero.
		/// </summary>
		private int xlDLLHandle;
		private int ocDLLHandle;
		private int pwDLLHandle;
		private int bcDLLHandle;
		private int htDLLHandle;
		private bool m_bDisposed;
		/// <summary>
		/// Starts as the user's temp directory from Path.GetTempPath. LlPreviewSetTempPath
		/// overwrites it even when the native call that follows is rejected.
		/// </summary>
		internal string TempPath = System.IO.Path.GetTempPath();
		/// <summary>
		/// Owning ListLabel, or null when the parameterless constructor was used. The layout,
		/// print-start and print-end paths check it before UpdateLLXBase or RemoveLLXBase, Dispose
		/// checks it before reading EnableCallbacks, and the Db methods read its Dictionary for
		/// display names.
		/// </summary>
		private ListLabel m_Parent;
		/// <summary>
		/// Identifiers that LlGetUsedIdentifiers read for the pending project file; null until
		/// FileNamePendingPrint is first given a non-empty name. The Is...Used queries answer from
		/// this list while a pending name is set and the list has entries.
		/// </summary>
		private ArrayList m_UsedIdentifiers;
		/// <summary>
		/// Project file of the starting or running print run. The print starts set it through
		/// FileNamePendingPrint, while the end paths and a failed LlPrintWithBoxStart reset the
		/// field directly to empty without touching the identifier list.
		/// </summary>
		private string m_FileNamePendingPrint = string.Empty;
		/// <summary>
		/// Per-run memo mapping a name to the bool answer of the native field-usage query.
		/// LlPrintIsFieldUsed fills it and both print starts clear it; the chart-field and variable
		/// tables below follow the same rule for their own queries.
		/// </summary>
		private Hashtable m_UsedFieldsCache = new Hashtable();
		private Hashtable m_UsedChartFieldsCache = new Hashtable();
		private Hashtable m_UsedVariablesCache = new Hashtable();

		/// <summary>
		/// Supplies the parent window handle that LsMailSendFile passes to the native send call.
		/// </summary>
		[DllImport("user32", ExactSpelling=true)] private static extern int GetActiveWindow();
		/// <summary>
		/// Imported with Cdecl, unlike the stdcall engine imports. LoadAddOnModules uses it to read
		/// the floating-point control word before the module loads and restore it after them.
		/// </summary>
		[DllImport("msvcrt.dll", EntryPoint="_controlfp", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)] private static extern int controlfp(int n, int mask);

#region DLL Handling

		/// <summary>
		/// Loads the add-on modules by file name through the normal library search. The control
		/// word is read with a zero mask, which changes nothing, before any load and written back
		/// after all five, so any change the modules' load code makes to it does not stay in
		/// effect. A module that fails to load leaves its handle at zero, and no error is raised.
		/// </summary>
		private void LoadAddOnModules()
		{
			//Save FPU Control Word
			int controlWord = controlfp(0, 0);
			// Each guard skips a module whose handle is already nonzero. The five loads are
			// independent, so one failure does not stop the others.
			if ( xlDLLHandle == 0 )
				xlDLLHandle = LoadLibrary("cmll12xl.dll");
			if ( ocDLLHandle == 0 )
				ocDLLHandle = LoadLibrary("cmll12oc.llx");
			if ( pwDLLHandle == 0 )
				pwDLLHandle = LoadLibrary("cmll12pw.llx");
			if ( bcDLLHandle == 0 )
				bcDLLHandle = LoadLibrary("cmll12bc.llx");
			if ( htDLLHandle == 0 )
				htDLLHandle = LoadLibrary("cmll12ht.llx");
			//Restore FPU Control Word
			controlfp(controlWord, 0xFFFFF);
		}
		/// <summary>
		/// The EntryPoint names use 32-bit stdcall decoration: the number after @ is the byte count
		/// of the arguments and must match the declared parameters. For example,
		/// _LlDefineFieldExtA@20 takes five 4-byte values (job, two string pointers, lPara, lpPtr).
		/// Job, storage and object handles are carried as int throughout.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlJobOpen@4", ExactSpelling=true)] private static extern int _LlJobOpen(int nLanguage);
		[DllImport("cmll12.dll", EntryPoint="_LlJobOpenLCID@4", ExactSpelling=true)] private static extern int _LlJobOpenLCID(int nLCID);
		[DllImport("cmll12.dll", EntryPoint="_LlJobClose@4", ExactSpelling=true)] private static extern void _LlJobClose(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlSetDebug@4", ExactSpelling=true)] private static extern void _LlSetDebug(int nOnOff);
		[DllImport("cmll12.dll", EntryPoint="_LlGetVersion@4", ExactSpelling=true)] private static extern int _LlGetVersion(int nCmd);
		/// <summary>
		/// The delegate is marshalled to a native function pointer, and the runtime does not keep
		/// it alive on the engine's behalf. The caller must therefore hold a reference to the
		/// LlCallbackHandler for as long as it is registered.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="LlSetNotificationCallback")] private static extern int _LlSetNotificationCallback(int hLlJob, LlCallbackHandler callback);
		/// <summary>
		/// The A entry points with CharSet.Ansi convert managed strings to the system ANSI code
		/// page, so characters outside that code page do not reach the engine unchanged.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlDefineFieldA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineField(int hLlJob, string VarName, string Contents);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineFieldExtA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineFieldExt(int hLlJob, string VarName, string Contents, int lPara, int lpPtr);
		/// <summary>
		/// The Handle variants pass the contents as an IntPtr rather than a string, so the value
		/// reaches the engine as an unconverted pointer-sized handle.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlDefineFieldExtHandleA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineFieldExtHandle(int hLlJob, string VarName, IntPtr hContents, int lPara, int lpPtr);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineFieldStart@4", ExactSpelling=true)] private static extern void _LlDefineFieldStart(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineVariableA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineVariable(int hLlJob, string VarName, string Contents);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineVariableExtA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineVariableExt(int hLlJob, string VarName, string Contents, int lPara, int lpPtr);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineVariableExtHandleA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineVariableExtHandle(int hLlJob, string VarName, IntPtr hContents, int lPara, int lpPtr);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineVariableStart@4", ExactSpelling=true)] private static extern void _LlDefineVariableStart(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineSumVariableA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineSumVariable(int hLlJob, string VarName, string Contents);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineLayoutA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineLayout(int hLlJob, IntPtr hWnd, string pszTitle, int nObjType, string pszObjName);
		[DllImport("cmll12.dll", EntryPoint="_LlDlgEditLineA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDlgEditLine(int hLlJob, IntPtr hWnd, string lpBuf, int nBufSize);
		/// <summary>
		/// pszBuffer is both input and output: the StringBuilder's current text is sent and the
		/// edited text is read back, limited to nBufSize. bTable is marshalled as a 4-byte BOOL.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlDlgEditLineExA@32", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDlgEditLineEx(int hLlJob, IntPtr hWnd, StringBuilder pszBuffer, int nBufSize, int nParaTypes, string pszTitle, [MarshalAs(UnmanagedType.Bool)] bool bTable, int pvReserved);
		[DllImport("cmll12.dll", EntryPoint="_LlPreviewSetTempPathA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPreviewSetTempPath(int hLlJob, string pszPath);
		[DllImport("cmll12.dll", EntryPoint="_LlPreviewDeleteFilesA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPreviewDeleteFiles(int hLlJob, string pszObjName, string pszPath);
		[DllImport("cmll12.dll", EntryPoint="_LlPreviewDisplayA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPreviewDisplay(int hLlJob, string pszObjName, string pszPath, IntPtr Wnd);
		[DllImport("cmll12.dll", EntryPoint="_LlPreviewDisplayExA@24", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPreviewDisplayEx(int hLlJob, string pszObjName, string pszPath, IntPtr Wnd, int nOptions, int pOptions);
		[DllImport("cmll12.dll", EntryPoint="_LlPrint@4", ExactSpelling=true)] private static extern int _LlPrint(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintAbort@4", ExactSpelling=true)] private static extern int _LlPrintAbort(int hLlJob);
		/// <summary>
		/// A plain bool return is marshalled by default as a 4-byte Win32 BOOL, where any nonzero
		/// value reads as true.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlPrintCheckLineFit@4", ExactSpelling=true)] private static extern bool _LlPrintCheckLineFit(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintEnd@8", ExactSpelling=true)] private static extern int _LlPrintEnd(int hLlJob, int nPages);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintFields@4", ExactSpelling=true)] private static extern int _LlPrintFields(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintFieldsEnd@4", ExactSpelling=true)] private static extern int _LlPrintFieldsEnd(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetCurrentPage@4", ExactSpelling=true)] private static extern int _LlPrintGetCurrentPage(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetItemsPerPage@4", ExactSpelling=true)] private static extern int _LlPrintGetItemsPerPage(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetItemsPerTable@4", ExactSpelling=true)] private static extern int _LlPrintGetItemsPerTable(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetRemainingItemsPerTableA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintGetRemainingItemsPerTable(int hLlJob, string pszField);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetOption@8", ExactSpelling=true)] private static extern int _LlPrintGetOption(int hLlJob, int nIndex);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetPrinterInfoA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintGetPrinterInfo(int hLlJob, StringBuilder pszPrn, int nPrnLen, StringBuilder pszPort, int nPortLen);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintOptionsDialogA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintOptionsDialog(int hLlJob, IntPtr hWnd, string pszText);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintSelectOffsetEx@8", ExactSpelling=true)] private static extern int _LlPrintSelectOffsetEx(int hLlJob, IntPtr hWnd);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintSetBoxTextA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintSetBoxText(int hLlJob, string szText, int nPercentage);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintSetOption@12", ExactSpelling=true)] private static extern int _LlPrintSetOption(int hLlJob, int nIndex, int nValue);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintUpdateBox@4", ExactSpelling=true)] private static extern int _LlPrintUpdateBox(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintStartA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintStart(int hLlJob, int nObjType, string pszObjName, int nPrintOptions, int dummy);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintWithBoxStartA@28", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintWithBoxStart(int hLlJob, int nObjType, string pszObjName, int nPrintOptions, int nBoxType, IntPtr hWnd, string pszTitle);
		[DllImport("cmll12.dll", EntryPoint="_LlPrinterSetupA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrinterSetup(int hLlJob, IntPtr hWnd, int nObjType, string pszObjName);
		[DllImport("cmll12.dll", EntryPoint="_LlSelectFileDlgTitleExA@28", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlSelectFileDlgTitleEx(int hLlJob, IntPtr hWnd, string pszTitle, int nObjType, StringBuilder pszObjName, int nBufSize, int pReserved);
		[DllImport("cmll12.dll", EntryPoint="_LlSetDlgboxMode@4", ExactSpelling=true)] private static extern void _LlSetDlgboxMode(int nMode);
		[DllImport("cmll12.dll", EntryPoint="_LlGetDlgboxMode", ExactSpelling=true)] private static extern int _LlGetDlgboxMode();
		[DllImport("cmll12.dll", EntryPoint="_LlExprParseA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlExprParse(int hLlJob, string lpExprText, [MarshalAs(UnmanagedType.Bool)]bool bIncludeFields);
		[DllImport("cmll12.dll", EntryPoint="_LlExprType@8", ExactSpelling=true)] private static extern int _LlExprType(int hLlJob, int lpExpr);
		[DllImport("cmll12.dll", EntryPoint="_LlExprErrorA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern void _LlExprError(int hLlJob, StringBuilder pszBuf, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlExprFree@8", ExactSpelling=true)] private static extern void _LlExprFree(int hLlJob, int lpExpr);
		[DllImport("cmll12.dll", EntryPoint="_LlExprEvaluateA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlExprEvaluate(int hLlJob, int lpExpr, StringBuilder pszBuf, int nBufSize);
		/// <summary>
		/// An object passed by ref is marshalled as a VARIANT in both directions, so the evaluated
		/// result arrives as the managed type that the VARIANT maps to.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlExprEvaluateVar@12", ExactSpelling=true)] private static extern int _LlExprEvaluateVar(int hLlJob, int lpExpr, ref object pVar);
		[DllImport("cmll12.dll", EntryPoint="_LlSetOption@12", ExactSpelling=true)] private static extern int _LlSetOption(int hLlJob, int nMode, int nValue);
		[DllImport("cmll12.dll", EntryPoint="_LlGetOption@8", ExactSpelling=true)] private static extern int _LlGetOption(int hLlJob, int nMode);
		[DllImport("cmll12.dll", EntryPoint="_LlSetOptionStringA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlSetOptionString(int hLlJob, int nIndex, string pszBuffer);
		[DllImport("cmll12.dll", EntryPoint="_LlGetOptionStringA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetOptionString(int hLlJob, int nIndex, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintSetOptionStringA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintSetOptionString(int hLlJob, int nIndex, string pszBuffer);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetOptionStringA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintGetOptionString(int hLlJob, int nIndex, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlDesignerProhibitAction@8", ExactSpelling=true)] private static extern int _LlDesignerProhibitAction(int hLlJob, int nMenuID);
		[DllImport("cmll12.dll", EntryPoint="_LlDesignerProhibitFunctionA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDesignerProhibitFunction(int hLlJob, string pszFunction);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintEnableObjectA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintEnableObject(int hLlJob, string pszObjectName, [MarshalAs(UnmanagedType.Bool)] bool bEnable);
		[DllImport("cmll12.dll", EntryPoint="_LlSetFileExtensionsA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlSetFileExtensions(int hLlJob, int nObjType, string pszObjectExt, string pszPrinterExt, string pszSketchExt);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintIsVariableUsedA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintIsVariableUsed(int hLlJob, string VarName);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintIsFieldUsedA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintIsFieldUsed(int hLlJob, string pszFieldName);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintOptionsDialogTitleA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintOptionsDialogTitle(int hLlJob, IntPtr hWnd, string pszTitle, string pszText);
		[DllImport("cmll12.dll", EntryPoint="_LlSetPrinterToDefaultA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlSetPrinterToDefault(int hLlJob, int nObjType, string pszObjName);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineSortOrderStart@4", ExactSpelling=true)] private static extern int _LlDefineSortOrderStart(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineSortOrderA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineSortOrder(int hLlJob, string pszIdentifier, string pszText);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetSortOrderA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintGetSortOrder(int hLlJob, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlAddCtlSupportA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlAddCtlSupport(IntPtr hWnd, int nFlags, string pszInifile);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetFilterExpressionA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintGetFilterExpression(int hLlJob, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintWillMatchFilter@4", ExactSpelling=true)] private static extern int _LlPrintWillMatchFilter(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintDidMatchFilter@4", ExactSpelling=true)] private static extern int _LlPrintDidMatchFilter(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlGetFieldContentsA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetFieldContents(int hLlJob, string pszName, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlGetVariableContentsA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetVariableContents(int hLlJob, string pszName, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlGetSumVariableContentsA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetSumVariableContents(int hLlJob, string pszName, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlGetUserVariableContentsA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetUserVariableContents(int hLlJob, string pszName, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlGetVariableTypeA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetVariableType(int hLlJob, string pszName);
		[DllImport("cmll12.dll", EntryPoint="_LlGetFieldTypeA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetFieldType(int hLlJob, string pszName);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetColumnInfoA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintGetColumnInfo(int hLlJob, string pszObjectName, int nCol, LlColumn pCol);
		[DllImport("cmll12.dll", EntryPoint="_LlSetPrinterDefaultsDirA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlSetPrinterDefaultsDir(int hLlJob, string pszDir);
		[DllImport("cmll12.dll", EntryPoint="_LlCreateSketchA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlCreateSketch(int hLlJob, int nObjType, string lpszObjName);
		[DllImport("cmll12.dll", EntryPoint="_LlViewerProhibitAction@8", ExactSpelling=true)] private static extern int _LlViewerProhibitAction(int hLlJob, int nMenuID);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintCopyPrinterConfigurationA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintCopyPrinterConfiguration(int hLlJob, string lpszFilename, int nFunction);

		/// <summary>
		/// These storage-file calls take a storage handle hStg instead of the job handle, so none
		/// of them needs m_hJob.
		/// </summary>
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysStorageOpenA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysStorageOpen(string lpszFilename, string pszTempPath, [MarshalAs(UnmanagedType.Bool)] bool bReadOnly, [MarshalAs(UnmanagedType.Bool)] bool bOneJobTranslation);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysStorageClose@4", ExactSpelling=true)] private static extern void _LlStgsysStorageClose(int hStg);
		/// <summary>
		/// bPhysicalPage has no MarshalAs and still goes out as a 4-byte BOOL by default. prcArea
		/// is a pointer carried as int, and LlStgsysStorageCreate passes zero for it.
		/// </summary>
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysStorageCreateA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysStorageCreate(string lpszFilename, string pszTempPath, IntPtr hRefDC, int prcArea, bool bPhysicalPage);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysAppendEMF@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysAppendEMF(int hStg, int hEMFToAppend, IntPtr hRefDC, int prcArea, bool bPhysicalPage);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetAPIVersion@4", ExactSpelling=true)] private static extern int _LlStgsysGetAPIVersion(int hStg);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetFileVersion@4", ExactSpelling=true)] private static extern int _LlStgsysGetFileVersion(int hStg);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetFilenameA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysGetFilename(int hStg, int nJob, int nFile, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetJobCount@4", ExactSpelling=true)] private static extern int _LlStgsysGetJobCount(int hStg);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysSetJob@8", ExactSpelling=true)] private static extern int _LlStgsysSetJob(int hStg, int nJob);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetPageCount@4", ExactSpelling=true)] private static extern int _LlStgsysGetPageCount(int hStg);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetJobOptionValue@8", ExactSpelling=true)] private static extern int _LlStgsysGetJobOptionValue(int hStg, int nOption);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetPageOptionValue@12", ExactSpelling=true)] private static extern int _LlStgsysGetPageOptionValue(int hStg, int nPageIndex, int nOption);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetPageOptionStringA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysGetPageOptionString(int hStg, int nPageIndex, int nOption, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysSetPageOptionStringA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysSetPageOptionString(int hStg, int nPageIndex, int nOption, string pszBuffer);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysAppend@8", ExactSpelling=true)] private static extern int _LlStgsysAppend(int hStg, int hStgToAppend);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysDeleteJob@8", ExactSpelling=true)] private static extern int _LlStgsysDeleteJob(int hStg, int nJobIndex);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysDeletePage@8", ExactSpelling=true)] private static extern int _LlStgsysDeletePage(int hStg, int nPageIndex);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetPageMetafile@8", ExactSpelling=true)] private static extern int _LlStgsysGetPageMetafile(int hStg, int nPageIndex);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetPageMetafile16@8", ExactSpelling=true)] private static extern int _LlStgsysGetPageMetafile16(int hStg, int nPageIndex);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysDestroyMetafile@4", ExactSpelling=true)] private static extern int _LlStgsysDestroyMetafile(int hMF);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysDrawPage@32", ExactSpelling=true)] private static extern int _LlStgsysDrawPage(int hStg, IntPtr hDC, IntPtr hPrnDC, [MarshalAs(UnmanagedType.Bool)] bool bAskPrinter, int pRC, int nPageIndex, [MarshalAs(UnmanagedType.Bool)] bool bFit, int pReserved);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysGetLastError@4", ExactSpelling=true)] private static extern int _LlStgsysGetLastError(int hStg);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysDeleteFiles@4", ExactSpelling=true)] private static extern int _LlStgsysDeleteFiles(int hStg);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysPrintA@36", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysPrint(int hStg, string pszPrinterName1, string pszPrinterName2, int nStartPageIndex, int nEndPageIndex, int nCopies, int nFlags, string pszMessage, IntPtr hWndParent);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysStoragePrintA@40", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysStoragePrint(string lpszFilename, string pszTempPath, string pszPrinterName1, string pszPrinterName2, int nStartPageIndex, int nEndPageIndex, int nCopies, int nFlags, string pszMessage, IntPtr hWndParent);
		[DllImport("cmls12.dll", EntryPoint="_LlStgsysConvertA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlStgsysConvert(int hStg, string pszDestFilename, string pszFormat);
		/// <summary>
		/// The mail functions work on their own mail job handle from LsMailJobOpen, which is
		/// separate from m_hJob and is released with LsMailJobClose.
		/// </summary>
		[DllImport("cmls12.dll", EntryPoint="_LsMailConfigurationDialogA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LsMailConfigurationDialog(IntPtr hWnd, string pszSubkey, int nFlags, int nLanguage);
		[DllImport("cmls12.dll", EntryPoint="_LsMailJobOpen@4", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LsMailJobOpen(int nLanguage);
		[DllImport("cmls12.dll", EntryPoint="_LsMailJobClose@4", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LsMailJobClose(int hMailJob);
		[DllImport("cmls12.dll", EntryPoint="_LsMailSetOptionStringA@12", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LsMailSetOptionString(int hMailJob, string pszOption, string pszValue);
		[DllImport("cmls12.dll", EntryPoint="_LsMailSendFile@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LsMailSendFile(int hMailJob, IntPtr hWnd);
		[DllImport("cmls12.dll", EntryPoint="_LsSetDebug@4", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LsSetDebug(int nEnable);

		[DllImport("cmll12.dll", EntryPoint="_LlDebugOutputA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern void _LlDebugOutput(int nIndent, string pszText);

		[DllImport("cmll12.dll", EntryPoint="_LlEnumGetFirstVar@8", ExactSpelling=true)] private static extern int _LlEnumGetFirstVar(int hLlJob, int nFlags);
		[DllImport("cmll12.dll", EntryPoint="_LlEnumGetFirstField@8", ExactSpelling=true)] private static extern int _LlEnumGetFirstField(int hLlJob, int nFlags);
		[DllImport("cmll12.dll", EntryPoint="_LlEnumGetNextEntry@12", ExactSpelling=true)] private static extern int _LlEnumGetNextEntry(int hLlJob, int nPos, int nFlags);
		[DllImport("cmll12.dll", EntryPoint="_LlEnumGetEntryA@32", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlEnumGetEntry(int hLlJob, int nPos, StringBuilder pszNameBuf, int nNameBufSize, StringBuilder pszContBuf, int nContBufSize, ref int pHandle, ref int pType);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintResetObjectStates@4", ExactSpelling=true)] private static extern int _LlPrintResetObjectStates(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlXSetParameterA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlXSetParameter(int hLlJob, int nExtensionType, string pszExtensionName, string pszKey, string pszValue);
		[DllImport("cmll12.dll", EntryPoint="_LlXGetParameterA@24", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlXGetParameter(int hLlJob, int nExtensionType, string pszExtensionName, string pszKey, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintResetProjectState@4", ExactSpelling=true)] private static extern int _LlPrintResetProjectState(int hJob);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineChartFieldStart@4", ExactSpelling=true)] private static extern void _LlDefineChartFieldStart(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlDefineChartFieldExtA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlDefineChartFieldExt(int hLlJob, string VarName, string pszContents, int lPara, int lpPtr);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintDeclareChartRow@8", ExactSpelling=true)] private static extern int _LlPrintDeclareChartRow(int hLlJob, int nFlags);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetChartObjectCount@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintGetChartObjectCount(int hLlJob, int nType);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintIsChartFieldUsedA@8", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintIsChartFieldUsed(int hLlJob, string pszFieldName);
		[DllImport("cmll12.dll", EntryPoint="_LlGetChartFieldContentsA@16", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetChartFieldContents(int hLlJob, string pszName, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlEnumGetFirstChartField@8", ExactSpelling=true)] private static extern int _LlEnumGetFirstChartField(int hLlJob, int nFlags);
		/// <summary>
		/// The only Unicode (W) engine import here: strings go as UTF-16, and pDevMode is a raw
		/// pointer carried as int, zero when no device settings are sent.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlSetPrinterInPrinterFileW@24", ExactSpelling=true, CharSet=CharSet.Unicode)] private static extern int _LlSetPrinterInPrinterFile(int hLlJob, int nObjType, string pszObjName, int nPrinter, string pszPrinter, int pDevMode);

		/// <summary>
		/// The RTF object handle returned by LlRTFCreateObject is what the other RTF imports take,
		/// together with the job handle.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlRTFCreateObject@4", ExactSpelling=true)] private static extern int _LlRTFCreateObject(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlRTFDeleteObject@8", ExactSpelling=true)] private static extern int _LlRTFDeleteObject(int hLlJob, int hRTF);
		/// <summary>
		/// Without an explicit CharSet, DllImport defaults to ANSI, so these A entry points still
		/// receive ANSI strings.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlRTFSetTextA@12", ExactSpelling=true)] private static extern int _LlRTFSetText(int hLlJob, int hRTF, string sText);
		[DllImport("cmll12.dll", EntryPoint="_LlRTFGetTextLength@12", ExactSpelling=true)] private static extern int _LlRTFGetTextLength(int hLlJob, int hRTF, int nFlags);
		[DllImport("cmll12.dll", EntryPoint="_LlRTFGetTextA@20", ExactSpelling=true)] private static extern int _LlRTFGetText(int hLlJob, int hRTF, int nFlags, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlRTFEditObject@24", ExactSpelling=true)] private static extern int _LlRTFEditObject(int hLlJob, int hRTF, IntPtr hWnd, IntPtr hDC, int nProjectType, [MarshalAs(UnmanagedType.Bool)] bool bModal);
		[DllImport("cmll12.dll", EntryPoint="_LlRTFCopyToClipboard@8", ExactSpelling=true)] private static extern int _LlRTFCopyToClipboard(int hLlJob, int hRTF);
		[DllImport("cmll12.dll", EntryPoint="_LlRTFDisplay@24", ExactSpelling=true)] private static extern int _LlRTFDisplay(int hLlJob, int hRTF, IntPtr hDC, int pRC, [MarshalAs(UnmanagedType.Bool)] bool bRestart, IntPtr pnState);
		[DllImport("cmll12.dll", EntryPoint="_LlRTFEditorProhibitAction@12", ExactSpelling=true)] private static extern int _LlRTFEditorProhibitAction(int hLlJob, int hRTF, int nControlID);

		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetRemainingSpacePerTableA@12", ExactSpelling=true)] private static extern int _LlPrintGetRemainingSpacePerTable(int hLlJob, string sFieldName, int nDimension);
		[DllImport("cmll12.dll", EntryPoint="_LlSetDefaultProjectParameterA@16", ExactSpelling=true)] private static extern int _LlSetDefaultProjectParameter(int hLlJob, string sParameter, string sValue, int nFlags);
		[DllImport("cmll12.dll", EntryPoint="_LlGetDefaultProjectParameterA@20", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlGetDefaultProjectParameter(int hLlJob, string sParameter, StringBuilder pszBuffer, int nBufSize, ref int pnFlags);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintSetProjectParameterA@16", ExactSpelling=true)] private static extern int _LlPrintSetProjectParameter(int hLlJob, string sParameter, string sValue, int nFlags);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintGetProjectParameterA@24", ExactSpelling=true, CharSet=CharSet.Ansi)] private static extern int _LlPrintGetProjectParameter(int hLlJob, string sParameter, int bEvaluated, StringBuilder pszBuffer, int nBufSize, int pnFlags);

		/// <summary>
		/// Database-structure imports. The wrappers below look up display names in the parent's
		/// Dictionary before calling them.
		/// </summary>
		[DllImport("cmll12.dll", EntryPoint="_LlDbAddTableA@12", ExactSpelling=true)] private static extern int _LlDbAddTable(int hLlJob, string pszTableID, string pszDisplayName);
		[DllImport("cmll12.dll", EntryPoint="_LlDbAddTableRelationA@20", ExactSpelling=true)] private static extern int _LlDbAddTableRelation(int hLlJob, string pszTableID, string pszParentTableID, string pszRelationID, string pszRelationDisplayName);
		[DllImport("cmll12.dll", EntryPoint="_LlDbAddTableSortOrderA@16", ExactSpelling=true)] private static extern int _LlDbAddTableSortOrder(int hLlJob, string pszTableID, string pszSortOrderID, string pszSortOrderDisplayName);
		[DllImport("cmll12.dll", EntryPoint="_LlDbSetMasterTableA@8", ExactSpelling=true)] private static extern int _LlDbSetMasterTable(int hLlJob, string pszTableID);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintDbGetCurrentTableA@16", ExactSpelling=true)] private static extern int _LlPrintDbGetCurrentTable(int hLlJob, StringBuilder pszTableID, int nTableIDLength, [MarshalAs(UnmanagedType.Bool)] bool bCompletePath);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintDbGetCurrentTableRelationA@12", ExactSpelling=true)] private static extern int _LlPrintDbGetCurrentTableRelation(int hLlJob, StringBuilder pszRelationID, int nRelationIDLength);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintDbGetCurrentTableSortOrderA@12", ExactSpelling=true)] private static extern int _LlPrintDbGetCurrentTableSortOrder(int hLlJob, StringBuilder pszSortOrderID, int nSortOrderIDLength);
		[DllImport("cmll12.dll", EntryPoint="_LlPrintDbGetRootTableCount@4", ExactSpelling=true)] private static extern int _LlPrintDbGetRootTableCount(int hLlJob);
		[DllImport("cmll12.dll", EntryPoint="_LlGetUsedIdentifiersA@16", ExactSpelling=true)] private static extern int _LlGetUsedIdentifiers(int hLlJob, string pszProjectName, StringBuilder pszBuffer, int nBufSize);
		[DllImport("cmll12.dll", EntryPoint="_LlDesignerProhibitEditingObjectA@8", ExactSpelling=true)] private static extern int _LlDesignerProhibitEditingObject(int hLlJob, string pszObject);

		/// <summary>
		/// LoadLibrary returns the module handle, or zero when the module cannot be loaded;
		/// LoadAddOnModules tests that value.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=CharSet.Ansi)] private static extern int LoadLibrary(string lpFileName);
		[DllImport("kernel32.dll", CharSet=CharSet.Ansi)] private static extern void FreeLibrary(int handle);
		[DllImport("user32.dll")] private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
		/// <summary>
		/// Global memory functions used only by the PrinterSettings overloads of
		/// LlSetPrinterInPrinterFile, to turn the DEVMODE handle into a pointer and then release
		/// it.
		/// </summary>
		[DllImport("kernel32.DLL", EntryPoint="GlobalLock")] private static extern int _GlobalLock(int hGlobal);
		[DllImport("kernel32.DLL", EntryPoint="GlobalUnlock")] private static extern bool _GlobalUnlock(int hGlobal);
		[DllImport("kernel32.DLL", EntryPoint="GlobalFree")] private static extern int _GlobalFree(int hGlobal);

#endregion
		
#region INIT

		/// <summary>
		/// With no parent, m_Parent stays null, so the UpdateLLXBase and RemoveLLXBase steps are
		/// skipped and the Db methods cannot resolve display names. Both constructors load the
		/// add-on modules but open no job; LlJobOpen or LlJobOpenLCID must follow.
		/// </summary>
		public LlCore()
		{
			LoadAddOnModules();
		}

		/// <summary>
		/// Stores the owning ListLabel before loading modules. The parent later supplies
		/// EnableCallbacks to Dispose, the LLX hooks around designer and print runs, and the
		/// Dictionary used for Db display names.
		/// </summary>
		public LlCore(ListLabel parent)
		{
			this.m_Parent = parent;
			LoadAddOnModules();
		}

		/// <summary>
		/// Runs only when Dispose() was not called, because Dispose suppresses finalization. It
		/// takes the same close path with disposing set to false.
		/// </summary>
		~LlCore()
		{
			Dispose(false);
		}

		/// <summary>
		/// The finalizer and Dispose() both land here, and the disposing flag does not change what
		/// runs. m_bDisposed makes every call after the first do nothing.
		/// </summary>
		internal void Dispose(bool disposing)
		{
			if(!m_bDisposed)
			{
				if(m_hJob != - 1)
				{
					// Registering null before the close means the job is never closed with the
					// managed callback still set. This step runs only when there is a parent whose
					// EnableCallbacks is true.
					if(m_Parent != null && m_Parent.EnableCallbacks)
						this.LlSetNotificationCallback(null);
					this.LlJobClose();
				}

				// Set whether or not a job was open, so every later Dispose call returns at once.
				m_bDisposed = true;
			}
		}

		/// <summary>
		/// Releases all resources used by this instance. 
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Suppressing finalization keeps the finalizer from running the close path a second
			// time after explicit disposal.
			GC.SuppressFinalize(this);
		}

#endregion

		/// <summary>
		/// Gets the internal Job-Handle used by the component. Important: Property changes if Language property is changed.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets the internal Job-Handle used by the component. Important: Property changes if Language property is changed.")]
		[System.ComponentModel.BrowsableAttribute(false)]
		public int Handle
		{
			// Returns m_hJob as stored: -1 when no job is open, and a new value after each reopen.
			get{ return m_hJob; }
		}

		/// <summary>
		/// Returns if the component is currently printing.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DescriptionAttribute("Returns if the component is currently printing.")]
		public bool IsPrinting
		{
			// Mirrors m_bPrintingActive: true from a successful print start until LlPrintEnd.
			get{ return m_bPrintingActive; }
		}

		/// <summary>
		/// Setting a non-empty project name reloads m_UsedIdentifiers from that file through
		/// LlGetUsedIdentifiers, and an empty or null name empties the list.
		/// </summary>
		internal string FileNamePendingPrint
		{
			get { return m_FileNamePendingPrint; }
			set
			{
				m_FileNamePendingPrint = value;
				// Null and empty are handled alike. If no list was ever created, m_UsedIdentifiers
				// stays null here.
				if(value == null || value.Length == 0)
				{
					if ( m_UsedIdentifiers != null )
						m_UsedIdentifiers.Clear();
				}
				else
				{
					try
					{
						// Needs an open job, since LlGetUsedIdentifiers calls the engine with
						// m_hJob.
						m_UsedIdentifiers = this.LlGetUsedIdentifiers(value);
					}
					catch
					{
						// Any exception from the load is swallowed and leaves an empty list. The
						// Is...Used queries then skip the list shortcut, which needs Count > 0,
						// and fall back to their other checks.
						if ( m_UsedIdentifiers != null )
							m_UsedIdentifiers.Clear();
						else
							m_UsedIdentifiers = new ArrayList();
					}
				}
			}
		}

#region LIST & LABEL JOB FUNCTIONS
		/// <summary>
		/// Opens a job in the given language and stores the raw result in m_hJob before checking
		/// it. Only the unavailable-language code triggers the retry loop; any other result goes
		/// straight to CheckReturn.
		/// </summary>
		public void LlJobOpen(int language)
		{
			m_hJob = _LlJobOpen(language);
			if(m_hJob == LL_ERR_USER_LANGUAGE_RC)
			{
				// Tries each LlLanguage member in the order Enum.GetNames returns them and stops
				// at the first result that is not the language error. If every member is rejected,
				// m_hJob keeps that code and CheckReturn receives it.
				foreach(string name in Enum.GetNames(typeof(LlLanguage)))
				{
					language = (int)(LlLanguage)Enum.Parse(typeof(LlLanguage), name);
					m_hJob = _LlJobOpen(language);
					if(m_hJob != LL_ERR_USER_LANGUAGE_RC)
						break;
				}
			}
			// Whatever the open or the fallback loop produced goes to CheckReturn; a valid handle
			// stays in m_hJob for later calls.
			LLException.CheckReturn(m_hJob);
		}

		/// <summary>
		/// On a language error this falls back to LlJobOpen(-1), which runs the same language
		/// fallback loop when -1 is rejected. Other errors throw, as in LlJobOpen.
		/// </summary>
		public void LlJobOpenLCID(int LCID)
		{
			// The LCID result is stored in m_hJob first. After the fallback, m_hJob holds
			// LlJobOpen's result, which is checked once more below.
			m_hJob = _LlJobOpenLCID(LCID);
			if (m_hJob == LL_ERR_USER_LANGUAGE_RC)
			{
				this.LlJobOpen(-1);
			}
			LLException.CheckReturn(m_hJob);
		}

		/// <summary>
		/// Closes whatever m_hJob holds without a check, then sets -1 so Dispose and Handle see no
		/// job. It neither ends a print run nor clears m_bPrintingActive.
		/// </summary>
		public void LlJobClose()
		{
			_LlJobClose(m_hJob);
			m_hJob = -1;
		}

		public void LlSetDebug(LlDebug onOff)
		{
			// Takes no job handle, so it can be called before any job is open.
			_LlSetDebug((int)onOff);
		}

		public int LlGetVersion(LlVersion cmd)
		{
			// Returns the raw version value for the requested item, with no job handle and no
			// CheckReturn.
			return _LlGetVersion((int)cmd);
		}

		/// <summary>
		/// Defines a field on the current job as untyped text. LlDefineFieldExt adds an
		/// LlFieldType, and the Handle form sends a handle instead of text; these wrappers always
		/// pass zero for the trailing lpPtr argument.
		/// </summary>
		public void LlDefineField(string name, string value)
		{
			LLException.CheckReturn(_LlDefineField(m_hJob, name, value));
		}

		public void LlDefineFieldExt(string name, string value, LlFieldType lPara)
		{
			LLException.CheckReturn(_LlDefineFieldExt(m_hJob, name, value, (int)lPara, 0));
		}

		public void LlDefineFieldExtHandle(string name, IntPtr value, LlFieldType lPara)
		{
			LLException.CheckReturn(_LlDefineFieldExtHandle(m_hJob, name, value, (int)lPara, 0));
		}

		/// <summary>
		/// The native start call returns void, so nothing is checked.
		/// </summary>
		public void LlDefineFieldStart()
		{
			_LlDefineFieldStart(m_hJob);
		}

		public void LlDefineVariable(string name, string value)
		{
			// Variable counterpart of LlDefineField, with the same Ext and Handle variants below.
			LLException.CheckReturn(_LlDefineVariable(m_hJob, name, value));
		}

		public void LlDefineVariableExt(string name, string value, LlFieldType lPara)
		{
			LLException.CheckReturn(_LlDefineVariableExt(m_hJob, name, value, (int)lPara, 0));
		}

		public void LlDefineVariableExtHandle(string name, IntPtr value, LlFieldType lPara)
		{
			LLException.CheckReturn(_LlDefineVariableExtHandle(m_hJob, name, value, (int)lPara, 0));
		}

		public void LlDefineVariableStart()
		{
			_LlDefineVariableStart(m_hJob);
		}

		/// <summary>
		/// Sum variables have no Ext form here, and the value is sent as text.
		/// LlGetSumVariableContents reads them back by parsing text as a decimal.
		/// </summary>
		public void LlDefineSumVariable(string name, string value)
		{
			LLException.CheckReturn(_LlDefineSumVariable(m_hJob, name, value));
		}

		/// <summary>
		/// Opens the designer for the project file. The parent's UpdateLLXBase runs before the
		/// native call and RemoveLLXBase after it, mirroring the print path where the starts call
		/// UpdateLLXBase and LlPrintEnd calls RemoveLLXBase. RemoveLLXBase runs only once
		/// CheckReturn has returned.
		/// </summary>
		public void LlDefineLayout(IntPtr windowHandle, string title, LlProject projectType, string projectFile)
		{
			if (m_Parent != null)
			{
				m_Parent.UpdateLLXBase();
			}
			LLException.CheckReturn(_LlDefineLayout(m_hJob, windowHandle, title, (int)projectType, projectFile));
			if (m_Parent != null)
			{
				m_Parent.RemoveLLXBase();
			}
		}

		/// <summary>
		/// TempPath is assigned before the native call, so it holds the new path even when
		/// CheckReturn rejects the result.
		/// </summary>
		public void LlPreviewSetTempPath(string path)
		{
			this.TempPath = path;
			LLException.CheckReturn(_LlPreviewSetTempPath(m_hJob, path));
		}

		public void LlPreviewDeleteFiles(string projectFile, string path)
		{
			LLException.CheckReturn(_LlPreviewDeleteFiles(m_hJob, projectFile, path));
		}

		public void LlPreviewDisplay(string projectFile, string path, IntPtr windowHandle)
		{
			LLException.CheckReturn(_LlPreviewDisplay(m_hJob, projectFile, path, windowHandle));
		}

		public void LlPreviewDisplayEx(string projectFile, string path, IntPtr windowHandle, int nOptions, int pOptions)
		{
			// nOptions and pOptions pass through unchanged; pOptions is a pointer value carried as
			// int.
			LLException.CheckReturn(_LlPreviewDisplayEx(m_hJob, projectFile, path, windowHandle, nOptions, pOptions));
		}

		/// <summary>
		/// Advances the print run by one step. It returns false only when CheckReturn hands back
		/// the user-abort code. Any other nonzero result first ends an active run through
		/// LlPrintEnd(0) and then reaches CheckReturn.
		/// </summary>
		public bool LlPrint()
		{
			int retVal = _LlPrint(m_hJob);
			// Example: LL_USER_ABORTED skips the end and yields false. LL_ERR_BOX_CANCELED is not
			// exempt here, unlike in LlPrintFields, so an active run is ended before the check.
			if(retVal != 0 && retVal != LL_USER_ABORTED && m_bPrintingActive)
				LlPrintEnd(0);
			return LLException.CheckReturn(retVal) != LL_USER_ABORTED;
		}

		/// <summary>
		/// Asks the engine to abort. A nonzero result ends an active run locally with LlPrintEnd(0)
		/// before it is checked. A zero result leaves m_bPrintingActive true, so the flag is
		/// cleared only by a later LlPrintEnd.
		/// </summary>
		public void LlPrintAbort()
		{
			int retVal = _LlPrintAbort(m_hJob);
			if(retVal != 0 && m_bPrintingActive)
				LlPrintEnd(0);
			LLException.CheckReturn(retVal);
		}

		public bool LlPrintCheckLineFit()
		{
			return _LlPrintCheckLineFit(m_hJob);
		}

		/// <summary>
		/// Convenience form that ends the run with a page count of zero.
		/// </summary>
		public void LlPrintEnd()
		{
			this.LlPrintEnd(0);
			this.m_bPrintingActive = false;
			this.m_FileNamePendingPrint = string.Empty;
		}

		/// <summary>
		/// Local state is cleared and the parent's RemoveLLXBase runs before the native end, so the
		/// wrapper stops counting the run as active even when CheckReturn rejects the result. The
		/// pending name is reset through the field, so m_UsedIdentifiers and the used caches stay
		/// as they are until the next start.
		/// </summary>
		public void LlPrintEnd(int pages)
		{
			this.m_bPrintingActive = false;
			this.m_FileNamePendingPrint = string.Empty;
			if (m_Parent != null)
			{
				m_Parent.RemoveLLXBase();
			}
			LLException.CheckReturn(_LlPrintEnd(m_hJob, pages));
		}

		/// <summary>
		/// Prints the current field row. Nonzero results other than the abort and box-cancel codes
		/// end an active run before the check, and the value CheckReturn gives back is returned to
		/// the caller.
		/// </summary>
		public int LlPrintFields()
		{
			int retVal = _LlPrintFields(m_hJob);
			if(retVal != 0 && retVal != LL_USER_ABORTED && retVal != LL_ERR_BOX_CANCELED && m_bPrintingActive)
				LlPrintEnd(0);
			return LLException.CheckReturn(retVal);
		}

		public int LlPrintFieldsEnd()
		{
			// Applies the same end-on-error rule as LlPrintFields to the fields-end call.
			int retVal = _LlPrintFieldsEnd(m_hJob);
			if(retVal != 0 && retVal != LL_USER_ABORTED && retVal != LL_ERR_BOX_CANCELED && m_bPrintingActive)
				LlPrintEnd(0);
			return LLException.CheckReturn(retVal);
		}

		public int LlPrintGetCurrentPage()
		{
			// Returns the raw page number from the engine without CheckReturn.
			return _LlPrintGetCurrentPage(m_hJob);
		}

		public int LlPrintGetItemsPerPage()
		{
			return _LlPrintGetItemsPerPage(m_hJob);
		}

		public int LlPrintGetItemsPerTable()
		{
			return _LlPrintGetItemsPerTable(m_hJob);
		}

		/// <summary>
		/// Returns the engine's int unchecked, like the other count getters here.
		/// </summary>
		public int LlPrintGetRemainingItemsPerTable(string field)
		{
			return _LlPrintGetRemainingItemsPerTable(m_hJob, field);
		}

		public int LlPrintGetOption(LlPrintOption option)
		{
			// Print options are read unchecked; LlPrintSetOption below does check its result.
			return _LlPrintGetOption(m_hJob, (int)option);
		}

		/// <summary>
		/// printerName and printerPort seed the buffers and receive the engine's text, and a null
		/// argument throws NullReferenceException at ToString before the call. Both ref values are
		/// overwritten before CheckReturn runs, so the caller sees the buffer contents even when
		/// the check throws.
		/// </summary>
		public void LlPrintGetPrinterInfo(ref string printerName, ref string printerPort)
		{
			StringBuilder PRNName = new StringBuilder(printerName.ToString(), m_BufferSize);
			StringBuilder PRNPort = new StringBuilder(printerPort.ToString(), m_BufferSize);

			int retVal = _LlPrintGetPrinterInfo(m_hJob, PRNName, PRNName.Capacity, PRNPort, PRNPort.Capacity);
			printerName = PRNName.ToString();
			printerPort = PRNPort.ToString();
			LLException.CheckReturn(retVal);
		}

		/// <summary>
		/// Any nonzero result ends an active run before CheckReturn sees it, with no exemption for
		/// the abort code as in LlPrint.
		/// </summary>
		public void LlPrintOptionsDialog(IntPtr windowHandle, string text)
		{
			int retVal = _LlPrintOptionsDialog(m_hJob, windowHandle, text);
			if(retVal != 0 && m_bPrintingActive)
				LlPrintEnd(0);
			LLException.CheckReturn(retVal);
		}		

		public void LlPrintSelectOffsetEx(IntPtr windowHandle)
		{
			LLException.CheckReturn(_LlPrintSelectOffsetEx(m_hJob, windowHandle));
		}

		/// <summary>
		/// Updates the progress box text and percentage. As with the options dialog, any nonzero
		/// result ends an active run before the check.
		/// </summary>
		public void LlPrintSetBoxText(string text, int progressPercantage)
		{
			int retVal = _LlPrintSetBoxText(m_hJob, text, progressPercantage);
			if(retVal != 0 && m_bPrintingActive)
				LlPrintEnd(0);
			LLException.CheckReturn(retVal);
		}

		public void LlPrintSetOption(LlPrintOption option, int value)
		{
			LLException.CheckReturn(_LlPrintSetOption(m_hJob, (int)option, value));
		}

		public void LlPrintUpdateBox()
		{
			LLException.CheckReturn(_LlPrintUpdateBox(m_hJob));
		}

		/// <summary>
		/// Starts a print run without a box. The parent's LLX hook runs first, then the pending
		/// name is set through the property so the used-identifier list is loaded from projectFile
		/// before the native start. The printing flag is set and the three per-run caches emptied
		/// only after CheckReturn accepts the start; if it throws, the flag stays false and the
		/// pending name stays set.
		/// </summary>
		public void LlPrintStart(LlProject projectType, string projectFile, LlPrintMode printMode)
		{
			if (m_Parent != null)
			{
				m_Parent.UpdateLLXBase();
			}
			this.FileNamePendingPrint = projectFile;
			LLException.CheckReturn(_LlPrintStart(m_hJob, (int)projectType, projectFile, (int)printMode, 0));
			this.m_bPrintingActive = true;
			this.m_UsedFieldsCache.Clear();
			this.m_UsedChartFieldsCache.Clear();
			this.m_UsedVariablesCache.Clear();
		}

		/// <summary>
		/// Box variant of LlPrintStart with the same order: LLX hook, pending name and identifier
		/// load, native start, then the flag and cache reset.
		/// </summary>
		public void LlPrintWithBoxStart(LlProject projectType, string projectFile, LlPrintMode printMode, LlBoxType boxType, IntPtr windowHandle, string title)
		{
			if (m_Parent != null)
			{
				m_Parent.UpdateLLXBase();
			}
			this.FileNamePendingPrint = projectFile;
			int retVal = _LlPrintWithBoxStart(m_hJob, (int)projectType, projectFile, (int)printMode, (int)boxType, windowHandle, title);
			// A failed start clears the pending name through the field, not the property, so
			// m_UsedIdentifiers keeps what was loaded. The Is...Used list shortcut still stops
			// applying, because it also needs a non-empty pending name.
			if ( retVal != 0 )
			{
				this.m_FileNamePendingPrint = string.Empty;
			}
				
			LLException.CheckReturn(retVal);
			this.m_bPrintingActive = true;
			this.m_UsedFieldsCache.Clear();
			this.m_UsedChartFieldsCache.Clear();
			this.m_UsedVariablesCache.Clear();
		}

		/// <summary>
		/// Shows printer setup for the project, and the result is checked.
		/// </summary>
		public void LlPrinterSetup(IntPtr windowHandle, LlProject projectType, string projectFile)
		{
			LLException.CheckReturn(_LlPrinterSetup(m_hJob, windowHandle, (int)projectType, projectFile));
		}

		/// <summary>
		/// projectFile seeds the dialog buffer and is overwritten with the buffer text before the
		/// result is checked; a null projectFile throws NullReferenceException at ToString.
		/// </summary>
		public void LlSelectFileDlgTitleEx(IntPtr windowHandle, string title, LlProject projectType, ref string projectFile)
		{
			StringBuilder sbFile = new StringBuilder(projectFile.ToString(), m_BufferSize);
			int retVal = _LlSelectFileDlgTitleEx(m_hJob, windowHandle, title, (int)projectType, sbFile, sbFile.Capacity, 0);
			projectFile = sbFile.ToString();
			LLException.CheckReturn(retVal);
		}

		/// <summary>
		/// Sets the dialog box mode without a job handle, and no result is checked.
		/// </summary>
		public void LlSetDlgboxMode(int mode)
		{
			_LlSetDlgboxMode(mode);
		}

		public int LlGetDlgboxMode()
		{
			return _LlGetDlgboxMode();
		}

		/// <summary>
		/// Returns the native expression handle unchecked. That int is what LlExprType,
		/// LlExprEvaluate, LlExprEvaluateVar and LlExprFree take, and LlExprError reads the
		/// engine's error text.
		/// </summary>
		public int LlExprParse(string expression, bool includeFields)
		{
			return _LlExprParse(m_hJob, expression, includeFields);
		}

		public LlExprType LlExprType(int hExpression)
		{
			// The checked result is cast to the LlExprType enum, and the cast does not require a
			// matching member.
			return (LlExprType)LLException.CheckReturn(_LlExprType(m_hJob, hExpression));
		}

		public string LlExprError()
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			// The native call returns void, so the buffer text is returned without CheckReturn.
			_LlExprError(m_hJob, sb, sb.Capacity);
			return sb.ToString();
		}

		public void LlExprFree(int hExpression)
		{
			_LlExprFree(m_hJob, hExpression);
		}

		public string LlExprEvaluate(int hExpression)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			// The evaluated text is limited to the 4096-character buffer.
			LLException.CheckReturn(_LlExprEvaluate(m_hJob, hExpression, sb, sb.Capacity));

			return sb.ToString();
		}

		public object LlExprEvaluateVar(int hExpression)
		{
			// o starts as null, which goes out as an empty VARIANT, and comes back holding the
			// evaluated value once the call returns.
			object o = null;
			LLException.CheckReturn(_LlExprEvaluateVar(m_hJob, hExpression, ref o));

			return o;
		}

		/// <summary>
		/// The int overloads accept option numbers that have no LlOption member; both forms send
		/// the same value.
		/// </summary>
		public void LlSetOption(int option, int value)
		{
			LLException.CheckReturn(_LlSetOption(m_hJob, option, value));
		}

		public void LlSetOption(LlOption option, int value)
		{
			LLException.CheckReturn(_LlSetOption(m_hJob, (int)option, value));
		}

		public int LlGetOption(int option)
		{
			// Option values are returned unchecked as the raw int.
			return _LlGetOption(m_hJob, option);
		}

		public int LlGetOption(LlOption option)
		{
			return _LlGetOption(m_hJob, (int)option);
		}

		public void LlSetOptionString(LlOptionString option, string value)
		{
			LLException.CheckReturn(_LlSetOptionString(m_hJob, (int)option, value));
		}

		public void LlSetOptionString(int option, string value)
		{
			LLException.CheckReturn(_LlSetOptionString(m_hJob, option, value));
		}

		/// <summary>
		/// String options come back through a 4096-character buffer after CheckReturn. The int
		/// overload below does the same for option numbers without an LlOptionString member.
		/// </summary>
		public string LlGetOptionString(LlOptionString option)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlGetOptionString(m_hJob, (int)option, sb, sb.Capacity));

			return sb.ToString();
		}

		public string LlGetOptionString(int option)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlGetOptionString(m_hJob, option, sb, sb.Capacity));

			return sb.ToString();
		}

		/// <summary>
		/// The print-time string options mirror the job options above but go to the print-option
		/// imports.
		/// </summary>
		public void LlPrintSetOptionString(LlPrintOptionString option, string value)
		{
			LLException.CheckReturn(_LlPrintSetOptionString(m_hJob, (int)option, value));
		}

		public void LlPrintSetOptionString(int option, string value)
		{
			LLException.CheckReturn(_LlPrintSetOptionString(m_hJob, option, value));
		}

		public string LlPrintGetOptionString(LlPrintOptionString option)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlPrintGetOptionString(m_hJob, (int)option, sb, sb.Capacity));

			return sb.ToString();
		}

		public string LlPrintGetOptionString(int option)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlPrintGetOptionString(m_hJob, option, sb, sb.Capacity));

			return sb.ToString();
		}

		public void LlDesignerProhibitAction(int menuID)
		{
			// Menu IDs and function names pass through as given, and each result is checked.
			LLException.CheckReturn(_LlDesignerProhibitAction(m_hJob, menuID));
		}

		public void LlDesignerProhibitFunction(string functionID)
		{
			LLException.CheckReturn(_LlDesignerProhibitFunction(m_hJob, functionID));
		}

		public void LlPrintEnableObject(bool enable)
		{
			// Forwards string.Empty as the object name to the overload below.
			LlPrintEnableObject(string.Empty, enable);
		}

		public void LlPrintEnableObject(string objectName, bool enable)
		{
			LLException.CheckReturn(_LlPrintEnableObject(m_hJob, objectName, enable));
		}

		public void LlSetFileExtensions(LlProject projectType, string projectFileExtension, string printerFileExtension, string sketchFileExtension)
		{
			// Sets the project, printer and sketch file extensions for the given project type.
			LLException.CheckReturn(_LlSetFileExtensions(m_hJob, (int)projectType, projectFileExtension, printerFileExtension, sketchFileExtension));
		}

		/// <summary>
		/// Reports whether the project uses a variable. With a pending project name, a name without
		/// a trailing '*' and a non-empty identifier list, the answer is list membership and the
		/// engine is not asked. Otherwise the answer is true outside a print run, and inside one
		/// the first native answer for each name is cached until the next print start.
		/// </summary>
		public bool LlPrintIsVariableUsed(string name)
		{
			// Example: with identifiers "A" and "B" loaded, querying "B" gives true and "C" gives
			// false with no native call, while "Prefix*" skips the list. Contains uses exact,
			// case-sensitive string equality.
			if((this.FileNamePendingPrint != null) && (this.FileNamePendingPrint.Length != 0) && ( ! name.EndsWith("*") ) && (this.m_UsedIdentifiers.Count > 0) )
			{
				return this.m_UsedIdentifiers.Contains(name);
			}
			// Outside a run every name counts as used, so code that asks before defining still
			// defines everything.
			if(! this.IsPrinting)
				return true;
			if(! m_UsedVariablesCache.Contains(name))
			{
				// Only a native result of exactly 1 counts as used; any other value, an error code
				// included, is cached as false.
				bool used = (_LlPrintIsVariableUsed(m_hJob, name) == 1);
				m_UsedVariablesCache.Add(name, used);
			}
			return(bool)m_UsedVariablesCache[name];
		}

		/// <summary>
		/// Follows the same three-step rule as LlPrintIsVariableUsed, using the field cache and the
		/// native field query.
		/// </summary>
		public bool LlPrintIsFieldUsed(string name)
		{
			if((this.FileNamePendingPrint != null) && (this.FileNamePendingPrint.Length != 0) && ( ! name.EndsWith("*") ) && (this.m_UsedIdentifiers.Count > 0) )
			{
				return this.m_UsedIdentifiers.Contains(name);
			}
			if(! this.IsPrinting)
				return true;
			if(! m_UsedFieldsCache.Contains(name))
			{
				bool used = (_LlPrintIsFieldUsed(m_hJob, name) == 1);
				m_UsedFieldsCache.Add(name, used);
			}
			return(bool)m_UsedFieldsCache[name];
		}

		public void LlPrintOptionsDialogTitle(IntPtr windowHandle, string title, string text)
		{
			// Only the bad-definition-use code ends an active run here; other nonzero codes go to
			// CheckReturn with the run left open.
			int retVal = _LlPrintOptionsDialogTitle(m_hJob, windowHandle, title, text);
			if(retVal == LL_ERR_BAD_DEFINITION_USE && m_bPrintingActive)
				LlPrintEnd(0);
			LLException.CheckReturn(retVal);

		}

		public void LlSetPrinterToDefault(LlProject projectType, string projectFile)
		{
			LLException.CheckReturn(_LlSetPrinterToDefault(m_hJob, (int)projectType, projectFile));
		}

		public void LlDefineSortOrderStart()
		{
			LLException.CheckReturn(_LlDefineSortOrderStart(m_hJob));
		}

		public void LlDefineSortOrder(string identifier, string text)
		{
			// Each sort order identifier and text pair is sent as given, and the result is
			// checked.
			LLException.CheckReturn(_LlDefineSortOrder(m_hJob, identifier, text));
		}

		public string LlPrintGetSortOrder()
		{
			// The current sort order comes back as text in a 4096-character buffer.
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlPrintGetSortOrder(m_hJob, sb, sb.Capacity));

			return sb.ToString();
		}

		public void LlAddCtlSupport(IntPtr windowHandle, LlCtlOption flags, string iniFile)
		{
			// Takes no job handle. The LlCtlOption bits are cast to int, and the ini file name
			// goes as ANSI text.
			LLException.CheckReturn(_LlAddCtlSupport(windowHandle, (int)flags, iniFile));
		}

		public string LlPrintGetFilterExpression()
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlPrintGetFilterExpression(m_hJob, sb, sb.Capacity));

			return sb.ToString();
		}

		public bool LlPrintWillMatchFilter()
		{
			// Only a checked result of exactly 1 maps to true; 0 or any other accepted value maps
			// to false. LlPrintDidMatchFilter follows the same rule.
			return LLException.CheckReturn(_LlPrintWillMatchFilter(m_hJob)) == 1;
		}

		public bool LlPrintDidMatchFilter()
		{
			return LLException.CheckReturn(_LlPrintDidMatchFilter(m_hJob)) == 1;
		}

		public string LlGetFieldContents(string name)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			// Field, variable, user-variable and chart-field contents are all read the same way: a
			// 4096-character buffer, a checked result, and the buffer text returned.
			LLException.CheckReturn(_LlGetFieldContents(m_hJob, name, sb, sb.Capacity));

			return sb.ToString();
		}

		public string LlGetVariableContents(string name)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlGetVariableContents(m_hJob, name, sb, sb.Capacity));

			return sb.ToString();
		}

		/// <summary>
		/// Reads a sum variable as text and parses it with decimal.Parse.
		/// </summary>
		public decimal LlGetSumVariableContents(string name)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlGetSumVariableContents(m_hJob, name, sb, sb.Capacity));

			// decimal.Parse without a culture uses the current culture, so text such as "1234.50"
			// can parse to a different value or fail where the decimal separator is a comma. Empty
			// text throws FormatException.
			return decimal.Parse(sb.ToString());
		}

		public string LlGetUserVariableContents(string name)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlGetUserVariableContents(m_hJob, name, sb, sb.Capacity));

			return sb.ToString();
		}

		public LlFieldType LlGetVariableType(string name)
		{
			// The type code is checked before the cast to LlFieldType, and the cast does not
			// verify that a matching member exists.
			int type  = _LlGetVariableType(m_hJob, name);
			LLException.CheckReturn(type);

			return (LlFieldType)type;
		}

		public LlFieldType LlGetFieldType(string name)
		{
			int type  = _LlGetFieldType(m_hJob, name);
			LLException.CheckReturn(type);

			return (LlFieldType)type;
		}

		public int LlPrintGetColumnInfo(string objectName, int nCol, LlColumn pCol)
		{
			// pCol is passed as declared in the import, and the checked return value goes back to
			// the caller.
			return LLException.CheckReturn(_LlPrintGetColumnInfo(m_hJob, objectName, nCol, pCol));
		}

		public void LlSetPrinterDefaultsDir(string directory)
		{
			LLException.CheckReturn(_LlSetPrinterDefaultsDir(m_hJob, directory));
		}

		public void LlCreateSketch(LlProject projectType, string projectFile)
		{
			LLException.CheckReturn(_LlCreateSketch(m_hJob, (int)projectType, projectFile));
		}

		public void LlViewerProhibitAction(int menuID)
		{
			LLException.CheckReturn(_LlViewerProhibitAction(m_hJob, menuID));
		}

		public void LlPrintCopyPrinterConfiguration(string filename, LlPrinterConfiguration function)
		{
			LLException.CheckReturn(_LlPrintCopyPrinterConfiguration(m_hJob, filename, (int)function));
		}

#endregion

#region STORAGE SYSTEM FUNCTIONS

		//All of the functions below require cmls12.dll
		public int LlStgsysStorageOpen(string filename, string tempPath, bool readOnly, bool oneJobTranslation)
		{
			// Returns the storage handle after CheckReturn. That handle is what the other LlStgsys
			// calls take and what LlStgsysStorageClose releases.
			return LLException.CheckReturn(_LlStgsysStorageOpen(filename, tempPath, readOnly, oneJobTranslation));
		}

		public void LlStgsysStorageClose(int hStg)
		{
			// The native close returns void, so nothing is checked.
			_LlStgsysStorageClose(hStg);
		}

		public int LlStgsysStorageCreate(string filename, string tempPath)
		{
			// Creates a storage file with no reference DC, a zero area pointer and bPhysicalPage
			// true; only the file name and temp path come from the caller.
			return LLException.CheckReturn(_LlStgsysStorageCreate(filename, tempPath, IntPtr.Zero, 0, true));
		}

        public int LlStgsysGetAPIVersion(int hStg)
		{
			// The version and count getters return the raw int unchecked.
			return _LlStgsysGetAPIVersion(hStg);
		}

		public int LlStgsysGetFileVersion(int hStg)
		{
			return _LlStgsysGetFileVersion(hStg);
		}

		public string LlStgsysGetFilename(int hStg, int job, int file)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			// job and file select which stored file name is returned in the 4096-character buffer.
			LLException.CheckReturn(_LlStgsysGetFilename(hStg, job, file, sb, sb.Capacity));

			return sb.ToString();
		}

		public int LlStgsysGetJobCount(int hStg)
		{
			return _LlStgsysGetJobCount(hStg);
		}

		public void LlStgsysSetJob(int hStg, int job)
		{
			// Switches the storage's current job, and the result is checked.
			LLException.CheckReturn(_LlStgsysSetJob(hStg, job));
		}

		public int LlStgsysGetPageCount(int hStg)
		{
			return _LlStgsysGetPageCount(hStg);
		}

		public int LlStgsysGetJobOptionValue(int hStg, LlStgsysOption option)
		{
			// Option values are returned raw and unchecked; the string getter below does check its
			// result.
			return _LlStgsysGetJobOptionValue(hStg, (int)option);
		}

		public int LlStgsysGetPageOptionValue(int hStg, int pageIndex, LlStgsysOption option)
		{
			return _LlStgsysGetPageOptionValue(hStg, pageIndex, (int)option);
		}

		public string LlStgsysGetPageOptionString(int hStg, int pageIndex, LlStgsysOption option)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlStgsysGetPageOptionString(hStg, pageIndex, (int)option, sb, sb.Capacity));

			return sb.ToString();
		}

		public void LlStgsysSetPageOptionString(int hStg, int pageIndex, LlStgsysOption option, string value)
		{
			LLException.CheckReturn(_LlStgsysSetPageOptionString(hStg, pageIndex, (int)option, value));		
		}

		public void LlStgsysAppend(int hStg, int hStgToAppend)
		{
			// The append, delete-job and delete-page results are all checked.
			LLException.CheckReturn(_LlStgsysAppend(hStg, hStgToAppend));
		}

		public void LlStgsysDeleteJob(int hStg, int jobIndex)
		{
			LLException.CheckReturn(_LlStgsysDeleteJob(hStg, jobIndex));
		}

		public void LlStgsysDeletePage(int hStg, int pageIndex)
		{
			LLException.CheckReturn(_LlStgsysDeletePage(hStg, pageIndex));		
		}

		public int LlStgsysGetPageMetafile(int hStg, int pageIndex)
		{
			// Returns the page's metafile handle unchecked; LlStgsysDestroyMetafile takes such a
			// handle.
			return _LlStgsysGetPageMetafile(hStg, pageIndex);
		}

		//Win16
		public int LlStgsysGetPageMetafile16(int hStg, int pageIndex)
		{
			// Returns the raw handle from the 16-bit metafile entry point, unchecked.
			return _LlStgsysGetPageMetafile16(hStg, pageIndex);
		}

		public void LlStgsysDestroyMetafile(int hMF)
		{
			LLException.CheckReturn(_LlStgsysDestroyMetafile(hMF));
		}

		/// <summary>
		/// Draws one stored page to hDC. An all-zero rect is sent as a null pointer, and any other
		/// rect is copied into unmanaged memory for the call and freed before the result is
		/// checked.
		/// </summary>
		public void LlStgsysDrawPage(int hStg, IntPtr hDC, IntPtr hPrnDC, bool askPrinter, RECT rect, int pageIndex, bool fit)
		{
			int retVal;
			IntPtr rectPtr = IntPtr.Zero;

			// Example: a rect of 0,0,0,0 keeps rectPtr at zero, while left 0, top 0, right 100,
			// bottom 50 allocates the buffer because right is nonzero. The four int fields fill 16
			// bytes.
			if(rect.left != 0 || rect.right != 0 || rect.bottom != 0 || rect.top != 0)
			{
				rectPtr = Marshal.AllocHGlobal(16);
				Marshal.StructureToPtr(rect, rectPtr, false);
			}

			// The pointer is narrowed with ToInt32 to fit the int parameter, and pReserved is
			// zero.
			retVal = _LlStgsysDrawPage(hStg, hDC, hPrnDC, askPrinter, rectPtr != IntPtr.Zero ? rectPtr.ToInt32() : 0, pageIndex, fit, 0);

			// The buffer is freed right after the native call, before CheckReturn can throw.
			if(rectPtr != IntPtr.Zero)
				Marshal.FreeHGlobal(rectPtr);

			LLException.CheckReturn(retVal);
		}

		public int LlStgsysGetLastError(int hStg)
		{
			return _LlStgsysGetLastError(hStg);
		}

		public void LlStgsysDeleteFiles(int hStg)
		{
			LLException.CheckReturn(_LlStgsysDeleteFiles(hStg));
		}

		public void LlStgsysPrint(int hStg, string printerName1, string printerName2, int startPageIndex, int endPageIndex, int copies, LlStgsysPrintFlag flags, string message, IntPtr windowHandle)
		{
			// Prints an open storage. The flags enum is cast to int, and the page range and copy
			// count pass through unchanged.
			LLException.CheckReturn(_LlStgsysPrint(hStg, printerName1, printerName2, startPageIndex, endPageIndex, copies, (int)flags, message, windowHandle));
		}

		public void LlStgsysStoragePrint(string filename, string tempPath, string printerName1, string printerName2, int startPageIndex, int endPageIndex, int copies, LlStgsysPrintFlag flags, string message, IntPtr windowHandle)
		{
			// Prints straight from a file name and temp path, without a handle from
			// LlStgsysStorageOpen.
			LLException.CheckReturn(_LlStgsysStoragePrint(filename, tempPath, printerName1, printerName2, startPageIndex, endPageIndex, copies, (int)flags, message, windowHandle));
		}

		public void LlStgsysConvert(int hStg, string destinationFilename, string destinationFormat)
		{
			// Converts the open storage to destinationFilename in destinationFormat, passing the
			// format string as given.
			LLException.CheckReturn(_LlStgsysConvert(hStg, destinationFilename, destinationFormat));
		}

		// List & Send Mail functions

		public void LsMailConfigurationDialog(IntPtr windowHandle, string subkey, LsMailConfigurationFlags flags, LlLanguage language)
		{
			// The language goes as the LlLanguage value; unlike LsMailJobOpen, no language
			// fallback is tried here.
			LLException.CheckReturn(_LsMailConfigurationDialog(windowHandle, subkey, (int)flags, (int)language));
		}

		/// <summary>
		/// Opens a mail job and retries with each LlLanguage value when the requested language is
		/// rejected, as LlJobOpen does. The handle or error is returned raw: nothing is stored in
		/// the instance and CheckReturn is not called, so the caller must test the result.
		/// </summary>
		public int LsMailJobOpen(int language)
		{
			int retVal = _LsMailJobOpen(language);
			if(retVal == LL_ERR_USER_LANGUAGE_RC)
			{
				foreach(string name in Enum.GetNames(typeof(LlLanguage)))
				{
					language = (int)(LlLanguage)Enum.Parse(typeof(LlLanguage), name);
					retVal = _LsMailJobOpen(language);
					if(retVal != LL_ERR_USER_LANGUAGE_RC)
						break;
				}
			}

			// If every language is rejected, the language error code is what gets returned.
			return retVal;
		}

		public void LsMailJobClose(int hMailJob)
		{
			// Closing ignores the native result.
			_LsMailJobClose(hMailJob);
		}

		public void LsMailSetOptionString(int hMailJob, string option, string value)
		{
			LLException.CheckReturn(_LsMailSetOptionString(hMailJob, option, value));
		}

		public void LsMailSendFile(int hMailJob)
		{
			// The active window of the calling thread becomes the parent of the send;
			// GetActiveWindow gives zero when that thread has none.
			LLException.CheckReturn(_LsMailSendFile(hMailJob, (IntPtr)GetActiveWindow()));
		}

		public void LsSetDebug(bool Enable)
		{
			// The bool is sent as 1 or 0, and the result is checked.
			LLException.CheckReturn(_LsSetDebug(Enable ? 1 : 0));
		}

#endregion

		/// <summary>
		/// The object overloads call ToString, so a null value throws NullReferenceException, and
		/// the overloads without an indent use zero.
		/// </summary>
		public void LlDebugOutput(int indent, string value)
		{
			_LlDebugOutput(indent, value);
		}

		public void LlDebugOutput(int indent, object value)
		{
			_LlDebugOutput(indent, value.ToString());
		}

		public void LlDebugOutput(string value)
		{
			_LlDebugOutput(0, value);
		}

		public void LlDebugOutput(object value)
		{
			_LlDebugOutput(0, value.ToString());
		}

		/// <summary>
		/// Enumeration starts at the first variable or field that passes the type filter;
		/// LlEnumGetNextEntry continues from a position and LlEnumGetEntry reads one. None of these
		/// three position calls is checked.
		/// </summary>
		public int LlEnumGetFirstVar(LlFieldType fieldType)
		{
			return _LlEnumGetFirstVar(m_hJob, (int)fieldType);
		}

		public int LlEnumGetFirstField(LlFieldType fieldType)
		{
			return _LlEnumGetFirstField(m_hJob, (int)fieldType);
		}

		public int LlEnumGetNextEntry(int position, LlFieldType fieldType)
		{
			return _LlEnumGetNextEntry(m_hJob, position, (int)fieldType);
		}

		/// <summary>
		/// name and value seed the two 4096-character buffers and are replaced with the entry's
		/// text, while fieldType travels in and out through a temporary int. Unlike
		/// LlPrintGetPrinterInfo, the ref values change only after CheckReturn accepts the result,
		/// so a rejected call leaves them as they were.
		/// </summary>
		public void LlEnumGetEntry(int position, ref string name, ref string value, ref int handle, ref LlFieldType fieldType)
		{
			StringBuilder sbName = new StringBuilder(name.ToString(), m_BufferSize);
			StringBuilder sbContents = new StringBuilder(value.ToString(), m_BufferSize);
			int type = (int)fieldType;
			LLException.CheckReturn(_LlEnumGetEntry(m_hJob, position, sbName, sbName.Capacity, sbContents, sbContents.Capacity, ref handle, ref type));
			fieldType = (LlFieldType)type;
			name = sbName.ToString();
			value = sbContents.ToString();
		}

		public void LlPrintResetObjectStates()
		{
			LLException.CheckReturn(_LlPrintResetObjectStates(m_hJob));
		}

		//DLL-Extension-Support
		public void LlXSetParameter(LlExtensionType extensionType, string extensionName, string name, string value)
		{
			// Sets a named key on an extension chosen by type and name; LlXGetParameter reads a
			// key back through a 4096-character buffer.
			LLException.CheckReturn(_LlXSetParameter(m_hJob, (int)extensionType, extensionName, name, value));
		}

		public string LlXGetParameter(LlExtensionType extensionType, string extensionName, string name)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlXGetParameter(m_hJob, (int)extensionType, extensionName, name, sb, sb.Capacity));
			return sb.ToString();
		}

		//Reset internal project state
		public void LlPrintResetProjectState()
		{
			LLException.CheckReturn(_LlPrintResetProjectState(m_hJob));
		}

        // Chart functions
		public void LlDefineChartFieldStart()
		{
			// Chart fields have their own start call and Ext definition, parallel to fields, and
			// the start returns void.
			_LlDefineChartFieldStart(m_hJob);
		}

		public void LlDefineChartFieldExt(string name, string value, LlFieldType fieldType)
		{
			LLException.CheckReturn(_LlDefineChartFieldExt(m_hJob, name, value, (int)fieldType, 0));
		}

		public void LlPrintDeclareChartRow(LlDeclareChartRow flags)
		{
			// Declares a chart row with the given flags, and the result is checked.
			LLException.CheckReturn(_LlPrintDeclareChartRow(m_hJob, (int)flags));		
		}

		public int LlPrintGetChartObjectCount(LlGetChartObjectCount type)
		{
			// Returns the chart object count unchecked.
			return _LlPrintGetChartObjectCount(m_hJob, (int)type);
		}

		public bool LlPrintIsChartFieldUsed(string name)
		{
			// Follows the same rule as LlPrintIsVariableUsed: the identifier list first, then true
			// outside a run, then the chart-field cache filled from the native query, where only 1
			// means used.
			if((this.FileNamePendingPrint != null) && (this.FileNamePendingPrint.Length != 0) && ( ! name.EndsWith("*") ) && (this.m_UsedIdentifiers.Count > 0) )
			{
				return this.m_UsedIdentifiers.Contains(name);
			}
			if(! this.IsPrinting)
				return true;
			if(! m_UsedChartFieldsCache.Contains(name))
			{
				bool used = (_LlPrintIsChartFieldUsed(m_hJob, name) == 1);
				m_UsedChartFieldsCache.Add(name, used);
			}
			return(bool)m_UsedChartFieldsCache[name];
		}

		public string LlGetChartFieldContents(string name)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlGetChartFieldContents(m_hJob, name, sb, sb.Capacity));

			return sb.ToString();
		}

		public int LlEnumGetFirstChartField(int flags)
		{
			// flags is a plain int here rather than the LlFieldType used by the variable and field
			// forms.
			return _LlEnumGetFirstChartField(m_hJob, flags);
		}

		/// <summary>
		/// With a DEVMODE object, memory of its marshalled size is allocated, the structure copied
		/// in and the pointer passed as int, then freed before the result is examined; a null
		/// DEVMODE sends zero. The bad-parameter code becomes an LL_Parameter_Exception, and other
		/// codes go through CheckReturn.
		/// </summary>
		public void LlSetPrinterInPrinterFile(LlProject projectType, string projectFile, LlPrinterIndex printerIndex, string printerName, DEVMODE printerSettings)
		{
			int retVal;
			if(printerSettings != null)
			{
				// Marshal.SizeOf uses the structure's marshalled layout, so the native side
				// receives exactly that many bytes.
				IntPtr mem = Marshal.AllocHGlobal(Marshal.SizeOf(printerSettings));
				Marshal.StructureToPtr(printerSettings, mem, false);
				retVal = _LlSetPrinterInPrinterFile(m_hJob, (int)projectType, projectFile, (int)printerIndex, printerName, (int)mem);
				Marshal.FreeHGlobal(mem);
			}
			else
			{
				retVal = _LlSetPrinterInPrinterFile(m_hJob, (int)projectType, projectFile, (int)printerIndex, printerName, 0);
			}
			// This test belongs to this overload only; the other overloads pass a bad-parameter
			// code to CheckReturn like any other code.
			if(retVal == LL_ERR_BAD_PARAM)
				throw new LL_Parameter_Exception("Parameter error - check that printer exists and printer name is spelled correctly. Use the debug mode to determine the exact error.");
			LLException.CheckReturn(retVal);
		}

		public void LlSetPrinterInPrinterFile(LlProject projectType, string projectFile, LlPrinterIndex printerIndex, string printerName, int printerSettings)
		{
			// printerSettings already holds a pointer value as int and is passed unchanged, with
			// no memory allocated or freed here.
			LLException.CheckReturn(_LlSetPrinterInPrinterFile(m_hJob, (int)projectType, projectFile, (int)printerIndex, printerName, printerSettings));
		}

		public void LlSetPrinterInPrinterFile(LlProject projectType, string projectFile, string printerName)
		{
			// Uses LlPrinterIndex.AllPages with no device settings.
			LlSetPrinterInPrinterFile(projectType, projectFile, LlPrinterIndex.AllPages, printerName);
		}

		public void LlSetPrinterInPrinterFile(LlProject projectType, string projectFile, LlPrinterIndex printerIndex, string printerName)
		{
			// Sends zero for the device settings.
			LLException.CheckReturn(_LlSetPrinterInPrinterFile(m_hJob, (int)projectType, projectFile, (int)printerIndex, printerName, 0));
		}

		public void LlSetPrinterInPrinterFile(LlProject projectType, string projectFile, System.Drawing.Printing.PrinterSettings printerSettings)
		{
			// Forwards with LlPrinterIndex.AllPages to the PrinterSettings overload below; the
			// next method does the same with page settings.
			LlSetPrinterInPrinterFile(projectType, projectFile, LlPrinterIndex.AllPages, printerSettings);
		}

		public void LlSetPrinterInPrinterFile(LlProject projectType, string projectFile, System.Drawing.Printing.PrinterSettings printerSettings, System.Drawing.Printing.PageSettings pageSettings)
		{
			LlSetPrinterInPrinterFile(projectType, projectFile, LlPrinterIndex.AllPages, printerSettings, pageSettings);
		}

		/// <summary>
		/// GetHdevmode returns a global memory handle that the caller owns. It is locked to get the
		/// pointer the engine reads, then unlocked and freed once the call returns, before its
		/// result is checked.
		/// </summary>
		public void LlSetPrinterInPrinterFile(LlProject projectType, string projectFile, LlPrinterIndex printerIndex, System.Drawing.Printing.PrinterSettings printerSettings)
		{
			// The handle from GetHdevmode is narrowed to int, and the printer name sent is
			// printerSettings.PrinterName.
			int mem = (int)printerSettings.GetHdevmode();
			int ptr = _GlobalLock(mem);
			int retVal = _LlSetPrinterInPrinterFile(m_hJob, (int)projectType, projectFile, (int)printerIndex, printerSettings.PrinterName, ptr);
			_GlobalUnlock(mem);
			_GlobalFree(mem);
			LLException.CheckReturn(retVal);
		}

		public void LlSetPrinterInPrinterFile(LlProject projectType, string projectFile, LlPrinterIndex printerIndex, System.Drawing.Printing.PrinterSettings printerSettings, System.Drawing.Printing.PageSettings pageSettings)
		{
			// Same lock, call, unlock and free sequence as the overload above, with the DEVMODE
			// built from both printerSettings and pageSettings.
			int mem = (int)printerSettings.GetHdevmode(pageSettings);
			int ptr = _GlobalLock(mem);
			int retVal = _LlSetPrinterInPrinterFile(m_hJob, (int)projectType, projectFile, (int)printerIndex, printerSettings.PrinterName, ptr);
			_GlobalUnlock(mem);
			_GlobalFree(mem);
			LLException.CheckReturn(retVal);
		}

//Callbacks
		public void LlSetNotificationCallback(LlCallbackHandler callback)
		{
			// Hands the delegate to the engine for this job, and passing null clears it, as
			// Dispose does before closing.
			_LlSetNotificationCallback(m_hJob, callback);
		}

#region RTF functions
		public int LlRTFCreateObject()
		{
			// Returns the RTF object handle unchecked. LlRTFGetText is the only RTF wrapper that
			// checks its native result.
			return _LlRTFCreateObject(m_hJob);
		}

		public void LlRTFDeleteObject(int objectInstance)
		{
			_LlRTFDeleteObject(m_hJob, objectInstance);
		}

		public void LlRTFSetText(int objectInstance, string text)
		{
			// The text is sent as ANSI, and the native result is discarded.
			_LlRTFSetText(m_hJob, objectInstance, text);
		}

		/// <summary>
		/// Builds the flag word: 1 for plain text, plus 2 when contentMode is the enum's zero
		/// value. Example: Plain with contentMode 0 gives 1 | 2 = 3, and a non-plain mode with a
		/// nonzero contentMode gives 0.
		/// </summary>
		public string LlRTFGetText(int objectInstance, LlRTFTextMode textMode, LlRTFContentMode contentMode)
		{
			int flags = 0;
			if(textMode == LlRTFTextMode.Plain)
				flags = 1;
			// The enum is compared with the literal 0, so whichever LlRTFContentMode member has
			// value zero adds the 2 flag.
			if(contentMode == 0)
				flags |= 2;

			return LlRTFGetText(objectInstance, flags);
		}
		/// <summary>
		/// Asks the engine for the text length under the same flags, sizes the StringBuilder to
		/// that length, sends its capacity as the buffer size, and then checks the result.
		/// </summary>
		public string LlRTFGetText(int objectInstance, int flags)
		{
			int length = _LlRTFGetTextLength(m_hJob, objectInstance, flags);
			StringBuilder sb = new StringBuilder(length);
			LLException.CheckReturn(_LlRTFGetText(m_hJob, objectInstance, flags, sb, sb.Capacity));

			return sb.ToString();
		}

		public int LlRTFEditObject(int objectInstance, IntPtr windowHandle, IntPtr hDC, LlProject projectType, bool modal)
		{
			// Returns the editor's raw result unchecked. projectType is cast to int, and modal
			// goes as a 4-byte BOOL.
			return _LlRTFEditObject(m_hJob, objectInstance, windowHandle, hDC, (int)projectType, modal);
		}

		public void LlRTFCopyToClipboard(int objectInstance)
		{
			_LlRTFCopyToClipboard(m_hJob, objectInstance);
		}

		public void LlRTFDisplay(int objectInstance, IntPtr hDC, RECT rect, bool restart, IntPtr state)
		{
			// Unlike LlStgsysDrawPage, the rectangle is always copied into 16 bytes of unmanaged
			// memory, even when all zero, and freed right after the call. state passes through as
			// given, and the result is discarded.
			IntPtr rectPtr = Marshal.AllocHGlobal(16);
			Marshal.StructureToPtr(rect, rectPtr, false);
			_LlRTFDisplay(m_hJob, objectInstance, hDC, rectPtr.ToInt32(), restart, state);
			Marshal.FreeHGlobal(rectPtr);		
		}

		public void LlRTFEditorProhibitAction(int objectInstance, int controlID)
		{
			_LlRTFEditorProhibitAction(m_hJob, objectInstance, controlID);		
		}
#endregion

		public int LlPrintGetRemainingSpacePerTable(string fieldName, int dimension)
		{
			// dimension is passed through to the engine, and the remaining space comes back
			// unchecked.
			return _LlPrintGetRemainingSpacePerTable(m_hJob, fieldName, dimension);		
		}

		public void LlSetDefaultProjectParameter(string parameter, string value, LlProjectParameterFlag flags)
		{
			// Sets a default project parameter with the flags cast to int;
			// LlGetDefaultProjectParameter reads one back.
			LLException.CheckReturn(_LlSetDefaultProjectParameter(m_hJob, parameter, value, (int)flags));
		}

		public string LlGetDefaultProjectParameter(string parameter, ref LlProjectParameterFlag flags)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			// flags goes in as an int and is updated from what the engine writes back, only once
			// CheckReturn has accepted the result.
			int tmpFlags = (int)flags;
			LLException.CheckReturn(_LlGetDefaultProjectParameter(m_hJob, parameter, sb, sb.Capacity, ref tmpFlags));
			flags = (LlProjectParameterFlag)tmpFlags;
			return sb.ToString();
		}

		public void LlPrintSetProjectParameter(string parameter, string value, LlProjectParameterFlag flags)
		{
			LLException.CheckReturn(_LlPrintSetProjectParameter(m_hJob, parameter, value, (int)flags));
		}

		public string LlPrintGetProjectParameter(string parameter, bool evaluated, LlProjectParameterFlag flags)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			// evaluated is sent as 1 or 0 and flags by value, so unlike
			// LlGetDefaultProjectParameter the flags are not read back.
			LLException.CheckReturn(_LlPrintGetProjectParameter(m_hJob, parameter, evaluated ? 1 : 0, sb, sb.Capacity, (int)flags));

			return sb.ToString();
		}

#region Database functions
		/// <summary>
		/// Adds a table whose display name comes from the parent's Dictionary.Tables. A null
		/// tableName keeps the display name empty and is still sent. A non-null name needs a
		/// parent, because m_Parent is dereferenced without a check.
		/// </summary>
		public void LlDbAddTable(string tableName)
		{
			string displayName = string.Empty;
			if(tableName != null)
				displayName = this.m_Parent.Dictionary.Tables.GetItemDisplayName(tableName);
			LLException.CheckReturn(_LlDbAddTable(m_hJob, tableName, displayName));
		}

		public void LlDbSetMasterTable(string tableName)
		{
			LLException.CheckReturn(_LlDbSetMasterTable(m_hJob, tableName));
		}

		/// <summary>
		/// The relation display name comes from Dictionary.Relations when relationName is not null
		/// and otherwise stays empty; the table names pass through unchanged.
		/// </summary>
		public void LlDbAddTableRelation(string tableName, string parentTableName, string relationName)
		{
			string displayName = string.Empty;
			if(relationName != null)
				displayName = this.m_Parent.Dictionary.Relations.GetItemDisplayName(relationName);
			LLException.CheckReturn(_LlDbAddTableRelation(m_hJob, tableName, parentTableName, relationName, displayName));
		}

		/// <summary>
		/// Prefers the Dictionary display name for the sort order and falls back to the caller's
		/// sortOrderDisplayName when the name is null or the lookup gives an empty string.
		/// </summary>
		internal void LlDbAddTableSortOrder(string tableName, string sortOrderName, string sortOrderDisplayName)
		{
			string displayName = string.Empty;
			if(sortOrderName != null)
				displayName = this.m_Parent.Dictionary.SortOrders.GetItemDisplayName(sortOrderName);
			// Example: if the lookup gives an empty string and the caller passed "By date", "By
			// date" is sent; if the lookup gives "Date", "Date" wins over the argument.
			sortOrderDisplayName = displayName.Length == 0 ? sortOrderDisplayName : displayName;
			LLException.CheckReturn(_LlDbAddTableSortOrder(m_hJob, tableName, sortOrderName, sortOrderDisplayName));
		}

		public void LlDbAddTableSortOrder(string tableName, string sortOrderName)
		{
			// The public form passes string.Empty as the fallback display name.
			this.LlDbAddTableSortOrder(tableName, sortOrderName, string.Empty);
		}

		public string LlPrintDbGetCurrentTable(bool CompletePath)
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			// CompletePath is sent as a 4-byte BOOL, and the parameterless overload passes false.
			LLException.CheckReturn(_LlPrintDbGetCurrentTable(m_hJob, sb, sb.Capacity, CompletePath));

			return sb.ToString();
		}

		public string LlPrintDbGetCurrentTable()
		{
			return LlPrintDbGetCurrentTable(false);
		}

		public string LlPrintDbGetCurrentTableRelation()
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			// The relation and sort order of the current table come back in 4096-character
			// buffers.
			LLException.CheckReturn(_LlPrintDbGetCurrentTableRelation(m_hJob, sb, sb.Capacity));

			return sb.ToString();
		}

		public string LlPrintDbGetCurrentTableSortOrder()
		{
			StringBuilder sb = new StringBuilder(m_BufferSize);
			LLException.CheckReturn(_LlPrintDbGetCurrentTableSortOrder(m_hJob, sb, sb.Capacity));

			return sb.ToString();
		}

		public int LlPrintDbGetRootTableCount()
		{
			// Returns the root table count unchecked.
			return _LlPrintDbGetRootTableCount(m_hJob);		
		}

		/// <summary>
		/// Reads the identifiers a project file uses as one ';'-separated string and splits it into
		/// an ArrayList. Empty output gives an empty list, and one trailing separator is dropped
		/// first so it does not add an empty entry.
		/// </summary>
		public ArrayList LlGetUsedIdentifiers(string projectFile)
		{
			ArrayList retVal = new ArrayList();
			// This buffer holds 32768 characters, eight times m_BufferSize.
			int size = 32768;
			StringBuilder sb = new StringBuilder(size);
			// If CheckReturn throws here, FileNamePendingPrint's setter catches the exception and
			// uses an empty list.
			LLException.CheckReturn(_LlGetUsedIdentifiers(m_hJob, projectFile, sb, sb.Capacity));
			string s = sb.ToString();
			if((s == null) || (s.Length == 0))
				return retVal;

			if(s.EndsWith(";"))
				s = s.Substring(0, s.Length - 1);  //Remove last ;

			// Example: "Name;City;" becomes "Name;City" and then the entries "Name" and "City".
			// Only one trailing ';' is removed, so "A;;" yields "A" plus an empty entry, and
			// doubled separators inside also give empty entries.
			retVal.AddRange(s.Split(';'));

			return retVal;
		}
		
		public void LlDesignerProhibitEditingObject(string objectName)
		{
			LLException.CheckReturn(_LlDesignerProhibitEditingObject(m_hJob, objectName));
		}
#endregion

        #region Formula Builder
		/// <summary>
		/// Casts the LlFieldType to its int value and forwards to the overload below.
		/// </summary>
		public void LlDlgEditLine(IntPtr handle, ref string formulaText, LlFieldType returnType, string title, bool useFields)
		{
			LlDlgEditLine(handle, ref formulaText, (int)returnType, title, useFields);
		}

		/// <summary>
		/// Opens the formula editor on formulaText. When useFields is set, AddVarsToFields is
		/// switched to 1 for the dialog and put back afterwards.
		/// </summary>
		public void LlDlgEditLine(IntPtr handle, ref string formulaText, int returnType, string title, bool useFields)
		{
			// The current option value is saved first so the caller's setting survives the
			// temporary change below.
			int option = LlGetOption(LlOption.AddVarsToFields);
			if(useFields)
				LlSetOption(LlOption.AddVarsToFields, 1);
			StringBuilder sb = new StringBuilder(formulaText, m_BufferSize);
			// The text buffer holds at most 4096 characters. returnType goes to nParaTypes, and
			// useFields is also sent as the bTable argument.
			int retVal = _LlDlgEditLineEx(m_hJob, handle, sb, sb.Capacity, returnType, title, useFields, 0);
			// The option is restored right after the dialog returns, before CheckReturn, so a
			// rejected result still leaves the caller's setting in place.
			if(useFields)
				LlSetOption(LlOption.AddVarsToFields, option);
			// formulaText receives the buffer text before the check, so a rejected call still
			// updates the caller's string.
			formulaText = sb.ToString();
			LLException.CheckReturn(retVal);
		}
		#endregion
	}
}
