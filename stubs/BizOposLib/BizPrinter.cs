// Stand-in for the receipt/label printer of the device maker's library Ixnenor.RIK.BizOposLib.
// Strings arrive as pointers to zero-terminated text; each action writes one line to standard
// output, and a file that a call names but that does not exist gives ResultCode 109.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ixnenor.RIK.BizOposLib
{
	public class BizPrinter
	{
		private static readonly BizPrinter instance = new BizPrinter("Printer");
		private readonly string name;
		private string labelLayout;
		private int printerMode;
		private int paperWidth;
		private int paperType;
		private int printType;
		private bool learningMode;

		internal BizPrinter(string name)
		{
			this.name = name;
		}

		public static BizPrinter GetInstance()
		{
			return instance;
		}

		public bool DeviceEnabled { get; private set; }

		public int ResultCode { get; private set; }

		public void Initialize()
		{
			DeviceEnabled = true;
			Report("initialized");
		}

		public void Close()
		{
			DeviceEnabled = false;
			Report("closed");
		}

		public unsafe void PrintText(byte* text, int fontSize)
		{
			Report("printed text \"" + Text(text) + "\" in font size " + fontSize);
		}

		/// <summary>Width -11 prints the bitmap as is; alignment -1 is left, -2 centre.</summary>
		public unsafe void printBitmap(byte* file, int width, int alignment)
		{
			string path = Text(file);
			if (Missing(path))
			{
				return;
			}
			string widthText = width == -11 ? "as is" : width.ToString();
			string alignmentText = alignment == -1 ? "left" : alignment == -2 ? "centre" : alignment.ToString();
			Report("printed bitmap " + path + " of " + new FileInfo(path).Length + " bytes, width " + widthText + ", " + alignmentText);
		}

		public unsafe void PintTextFileBitmap(byte* file, int pos)
		{
			string path = Text(file);
			if (Missing(path))
			{
				return;
			}
			Report("printed text file " + path + " at " + pos + ": " + string.Join(" | ", File.ReadAllLines(path)));
		}

		public unsafe void SetLabelLayout(byte* file)
		{
			string path = Text(file);
			if (Missing(path))
			{
				return;
			}
			labelLayout = path;
			Report("label layout " + labelLayout);
		}

		public unsafe void PrintImageOnLabel(byte* file, int x, int y, int rotation)
		{
			string path = Text(file);
			if (Missing(path))
			{
				return;
			}
			Report("printed image " + path + " on label layout " + labelLayout + " at " + x + "," + y + " rotated " + rotation);
		}

		public void SetLearningMode()
		{
			learningMode = true;
			Report("learning mode " + learningMode);
		}

		public void SetPrinterMode(int mode)
		{
			printerMode = mode;
			Report("printer mode " + printerMode);
		}

		public void SetPaperWidth(int width)
		{
			paperWidth = width;
			Report("paper width " + paperWidth);
		}

		public void SetPaperType(int type)
		{
			paperType = type;
			Report("paper type " + paperType);
		}

		public void BeginPrint(int type)
		{
			printType = type;
			Report("began print of type " + printType);
		}

		private static unsafe string Text(byte* text)
		{
			return Marshal.PtrToStringUTF8((IntPtr)text);
		}

		private bool Missing(string path)
		{
			if (File.Exists(path))
			{
				return false;
			}
			ResultCode = 109;
			Console.WriteLine(name + " found no file " + path);
			return true;
		}

		private void Report(string what)
		{
			ResultCode = 0;
			Console.WriteLine(name + " " + what);
		}
	}
}
