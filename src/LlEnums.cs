namespace evrilix.ListLabel12
{
	/// <summary>
	/// Languages a job or a mail job is opened in. When the engine rejects one, the open calls try
	/// the members in the order Enum.GetNames returns them, so the negative Default comes last.
	/// </summary>
	public enum LlLanguage
	{
		Default = -1,
		English = 1,
		German = 2,
		French = 3
	}

	/// <summary>
	/// Switches the engine's debug output.
	/// </summary>
	public enum LlDebug
	{
		Off = 0,
		On = 1
	}

	/// <summary>
	/// The part of the engine version LlGetVersion asks for.
	/// </summary>
	public enum LlVersion
	{
		Major = 1
	}

	/// <summary>
	/// Type of a variable, field or chart field. Drawing marks contents given as a handle.
	/// </summary>
	public enum LlFieldType
	{
		Text = 1,
		Numeric = 2,
		Drawing = 3
	}

	/// <summary>
	/// Kind of project a layout, print or printer file belongs to.
	/// </summary>
	public enum LlProject
	{
		List = 1,
		Label = 2
	}

	/// <summary>
	/// Where a print goes: to the printer, or to a preview storage file.
	/// </summary>
	public enum LlPrintMode
	{
		Normal = 0,
		Preview = 1
	}

	/// <summary>
	/// Progress box shown by LlPrintWithBoxStart.
	/// </summary>
	public enum LlBoxType
	{
		Normal = 1
	}

	/// <summary>
	/// Numeric options of a print job.
	/// </summary>
	public enum LlPrintOption
	{
		Copies = 1
	}

	/// <summary>
	/// Result type of a parsed expression.
	/// </summary>
	public enum LlExprType
	{
		Number = 1,
		String = 2,
		Boolean = 3
	}

	/// <summary>
	/// Numeric options of a job.
	/// </summary>
	public enum LlOption
	{
		AddVarsToFields = 1,
		Language = 2
	}

	/// <summary>
	/// String options of a job.
	/// </summary>
	public enum LlOptionString
	{
		ProjectDescription = 1
	}

	/// <summary>
	/// String options of a print job.
	/// </summary>
	public enum LlPrintOptionString
	{
		JobName = 1
	}

	/// <summary>
	/// Flags for LlAddCtlSupport.
	/// </summary>
	public enum LlCtlOption
	{
		Sizeable = 1
	}

	/// <summary>
	/// Direction of LlPrintCopyPrinterConfiguration.
	/// </summary>
	public enum LlPrinterConfiguration
	{
		Save = 1,
		Restore = 2
	}

	/// <summary>
	/// Values and strings kept for a storage file's job or page.
	/// </summary>
	public enum LlStgsysOption
	{
		PageNumber = 1,
		PageCount = 2,
		User = 3
	}

	/// <summary>
	/// Flags for printing a storage file.
	/// </summary>
	public enum LlStgsysPrintFlag
	{
		None = 0
	}

	/// <summary>
	/// Flags for LsMailConfigurationDialog.
	/// </summary>
	public enum LsMailConfigurationFlags
	{
		None = 0
	}

	/// <summary>
	/// Kind of extension module LlXSetParameter and LlXGetParameter address.
	/// </summary>
	public enum LlExtensionType
	{
		Export = 1
	}

	/// <summary>
	/// What LlPrintDeclareChartRow hands to the chart objects.
	/// </summary>
	public enum LlDeclareChartRow
	{
		Data = 1
	}

	/// <summary>
	/// What LlPrintGetChartObjectCount counts: the enabled chart objects, or the rows declared.
	/// </summary>
	public enum LlGetChartObjectCount
	{
		Charts = 1,
		Rows = 2
	}

	/// <summary>
	/// The pages a printer in the printer file is used for.
	/// </summary>
	public enum LlPrinterIndex
	{
		AllPages = 0,
		FirstPage = 1
	}

	/// <summary>
	/// Form of the text LlRTFGetText returns.
	/// </summary>
	public enum LlRTFTextMode
	{
		Rtf = 0,
		Plain = 1
	}

	/// <summary>
	/// Content LlRTFGetText returns.
	/// </summary>
	public enum LlRTFContentMode
	{
		Raw = 0
	}

	/// <summary>
	/// Whether a project parameter holds a plain value or a formula.
	/// </summary>
	public enum LlProjectParameterFlag
	{
		Value = 0,
		Formula = 1
	}
}
