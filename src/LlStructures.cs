using System.Runtime.InteropServices;

namespace evrilix.ListLabel12
{
	/// <summary>
	/// The engine's notification callback: a message code and its parameter in, a result out.
	/// </summary>
	public delegate int LlCallbackHandler(int message, int param);

	/// <summary>
	/// A rectangle in the layout of the Windows RECT structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>
	/// Printer settings in the layout of the Windows DEVMODEW structure, which the engine reads
	/// from a copy in unmanaged memory.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public class DEVMODE
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)] public string dmDeviceName;
		public short dmSpecVersion;
		public short dmDriverVersion;
		public short dmSize;
		public short dmDriverExtra;
		public int dmFields;
		public short dmOrientation;
		public short dmPaperSize;
		public short dmPaperLength;
		public short dmPaperWidth;
		public short dmScale;
		public short dmCopies;
		public short dmDefaultSource;
		public short dmPrintQuality;
		public short dmColor;
		public short dmDuplex;
		public short dmYResolution;
		public short dmTTOption;
		public short dmCollate;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)] public string dmFormName;
		public short dmLogPixels;
		public int dmBitsPerPel;
		public int dmPelsWidth;
		public int dmPelsHeight;
		public int dmNup;
		public int dmDisplayFrequency;
		public int dmICMMethod;
		public int dmICMIntent;
		public int dmMediaType;
		public int dmDitherType;
		public int dmReserved1;
		public int dmReserved2;
		public int dmPanningWidth;
		public int dmPanningHeight;
	}

	/// <summary>
	/// A table column as the engine describes it: the type of the field it shows and its width in
	/// characters. Blittable, so the engine writes straight into the caller's instance.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class LlColumn
	{
		public int Type;
		public int Width;
	}
}
