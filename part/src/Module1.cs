/*
 * Exposes scale, cash drawer, single printer and dual printer operations as static methods that
 * return an int status, with results also written through pointer parameters. Each method fetches
 * its library singleton through GetInstance, so every call acts on the same shared device state.
 * Most scale methods start the scale lazily when IsInit is false. Drawer and printer methods
 * instead check DeviceEnabled and return 255 when the device is in the wrong state for the call.
 * Otherwise they return the device's ResultCode or a fixed 0. Native string arguments arrive as
 * sbyte* and are passed on unchanged as byte*.
 */
using Ixnenor.RIK.BizOposLib;

internal class Module1
{
	internal static int InitScale()
	{
		BizScale instance = BizScale.GetInstance();
		if (!instance.IsInit)
		{
			// Initialization happens only on the first call that finds IsInit false, and later
			// calls reuse the started singleton.
			instance.Initilize();
		}
		return instance.ResultCode;
	}

	internal static int ZeroScale()
	{
		BizScale instance = BizScale.GetInstance();
		if (!instance.IsInit)
		{
			instance.Initilize();
		}
		instance.GetCurrentScaleState();
		instance.ZeroScale();
		int currentScaleState = instance.GetCurrentScaleState();
		// Only states 7 and 6 are returned as they are; any other state read after zeroing, for
		// example 3, is reported as 0.
		if (7 != currentScaleState)
		{
			if (6 != currentScaleState)
			{
				return 0;
			}
		}
		return currentScaleState;
	}

	internal static int SetTare()
	{
		BizScale instance = BizScale.GetInstance();
		// Acts as a toggle: a tare under one thousandth (0.0004 gives 0) counts as no tare, so the
		// current weight is taken as the new tare; any other tare is cleared to 0. There is no
		// IsInit check here.
		if ((int)(instance.GetCurrentTare() * 1000) == 0)
		{
			// The weight is stored in thousandths and truncated, so a weight of 1.2345 becomes a
			// tare of 1234.
			instance.Tare = (int)((double)instance.GetCurrentWeight() * 1000);
		}
		else
		{
			instance.Tare = 0;
		}
		return instance.ResultCode;
	}

	internal unsafe static int GetTare(int* tare)
	{
		BizScale instance = BizScale.GetInstance();
		if (!instance.IsInit)
		{
			instance.Initilize();
		}
		// A tare whose thousandths exceed int range throws instead of wrapping.
		*tare = (int)(instance.GetCurrentTare() * 1000);
		return instance.ResultCode;
	}

	/// <summary>
	/// Neither initializes the scale nor reads ResultCode, so the return value is 0 whatever the
	/// library reports.
	/// </summary>
	internal unsafe static int GetCurrentWeight(double* weight)
	{
		*weight = (double)BizScale.GetInstance().GetCurrentWeight();
		return 0;
	}

	internal unsafe static int GetCurrentWeightAndState(double* curWeight, int* state)
	{
		// Both caller pointers go straight to the library, which fills them. The method always
		// returns 0.
		BizScale.GetInstance().GetCurrentWeightAndState(curWeight, state);
		return 0;
	}

	internal unsafe static int GetScaleState(int* state)
	{
		// A null pointer is rejected with 255 before the scale is touched or initialized.
		if (state == null)
		{
			return 255;
		}
		BizScale instance = BizScale.GetInstance();
		if (!instance.IsInit)
		{
			instance.Initilize();
		}
		*state = instance.GetCurrentScaleState();
		return instance.ResultCode;
	}

	internal static int SetPriceCalculationMode(int priceCalMode)
	{
		BizScale instance = BizScale.GetInstance();
		if (!instance.IsInit)
		{
			instance.Initilize();
		}
		instance.SetPriceCalculationMode(priceCalMode);
		return instance.ResultCode;
	}

	internal static int CloseScale()
	{
		BizScale instance = BizScale.GetInstance();
		// Close runs only on an initialized scale, and the result is 0 either way.
		if (instance.IsInit)
		{
			instance.Close();
		}
		return 0;
	}

	internal static int InitCashDrawer()
	{
		BizCashDrawer instance = BizCashDrawer.GetInstance();
		// A return of 255 means the drawer was already enabled; otherwise the caller gets
		// Initialize's ResultCode.
		if (!instance.DeviceEnabled)
		{
			instance.Initialize();
			return instance.ResultCode;
		}
		return 255;
	}

	internal static int CloseCashDrawer()
	{
		BizCashDrawer instance = BizCashDrawer.GetInstance();
		// Close and OpenDrawer both require an enabled drawer and return 255 otherwise.
		if (instance.DeviceEnabled)
		{
			instance.Close();
			return 0;
		}
		return 255;
	}

	internal static int OpenDrawer()
	{
		BizCashDrawer instance = BizCashDrawer.GetInstance();
		if (instance.DeviceEnabled)
		{
			instance.OpenDrawer();
			return 0;
		}
		return 255;
	}

	internal static int InitPrinter()
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (!instance.DeviceEnabled)
		{
			instance.Initialize();
			return instance.ResultCode;
		}
		return 255;
	}

	internal static int ClosePrinter()
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			instance.Close();
			return 0;
		}
		return 255;
	}

	internal static int SetPrinterMode(int printerMode)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		// Every printer setting and print call below uses the same guard: 255 when the printer is
		// not enabled, else the printer's ResultCode.
		if (instance.DeviceEnabled)
		{
			instance.SetPrinterMode(printerMode);
			return instance.ResultCode;
		}
		return 255;
	}

	internal static int SetPaperWidth(int width)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			instance.SetPaperWidth(width);
			return instance.ResultCode;
		}
		return 255;
	}

	internal unsafe static int PrintBitmap(sbyte* filePath)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			// The sbyte pointer is reinterpreted as byte*, so the same native bytes go through
			// without conversion; -11 and -2 are fixed arguments.
			instance.printBitmap((byte*)filePath, -11, -2);
			return instance.ResultCode;
		}
		return 255;
	}

	internal unsafe static int PrintText(sbyte* str, int FontSize)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			instance.PrintText((byte*)str, FontSize);
			return instance.ResultCode;
		}
		return 255;
	}

	internal static int BeginPrint(int PrintType)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			instance.BeginPrint(PrintType);
			return instance.ResultCode;
		}
		return 255;
	}

	internal unsafe static int PrintTextFile(sbyte* txtFile, int pos)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			// Passes 1 as the second argument, whereas DualPrinterPrintTextFile passes 0.
			instance.PintTextFileBitmap((byte*)txtFile, 1);
			return instance.ResultCode;
		}
		return 255;
	}

	internal static int SetPaperType(int paperType)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			instance.SetPaperType(paperType);
			return instance.ResultCode;
		}
		return 255;
	}

	internal unsafe static int SetLabelLayout(sbyte* strImgFile)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			instance.SetLabelLayout((byte*)strImgFile);
			return instance.ResultCode;
		}
		return 255;
	}

	internal unsafe static int PrintImageOnLabel(sbyte* strImgFile)
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			// The three trailing arguments are always 0.
			instance.PrintImageOnLabel((byte*)strImgFile, 0, 0, 0);
			return instance.ResultCode;
		}
		return 255;
	}

	internal static int SetLearningMode()
	{
		BizPrinter instance = BizPrinter.GetInstance();
		if (instance.DeviceEnabled)
		{
			instance.SetLearningMode();
			return instance.ResultCode;
		}
		return 255;
	}

	internal static int InitDualPrinter()
	{
		BizDualPrinter instance = BizDualPrinter.GetInstance();
		// Printer2 is initialized only when Printer1 was not already enabled. Only Printer2's
		// ResultCode is returned, and 255 covers either printer being enabled already.
		if (!instance.Printer1.DeviceEnabled)
		{
			instance.Printer1.Initialize();
			if (!instance.Printer2.DeviceEnabled)
			{
				instance.Printer2.Initialize();
				return instance.Printer2.ResultCode;
			}
			return 255;
		}
		return 255;
	}

	internal static int CloseDualPrinter()
	{
		BizDualPrinter instance = BizDualPrinter.GetInstance();
		// Printer2 is closed only if Printer1 was enabled. If Printer1 closes but Printer2 was not
		// enabled, the result is 255 even though Printer1 was closed.
		if (instance.Printer1.DeviceEnabled)
		{
			instance.Printer1.Close();
			if (instance.Printer2.DeviceEnabled)
			{
				instance.Printer2.Close();
				return 0;
			}
			return 255;
		}
		return 255;
	}

	internal unsafe static int DualPrinterPrintBitmap(sbyte* filePath)
	{
		BizDualPrinter instance = BizDualPrinter.GetInstance();
		if (instance.Printer1.DeviceEnabled)
		{
			// Bitmaps, text, BeginPrint and text files go to Printer1, with -1 here in place of
			// the single printer's -2.
			instance.Printer1.printBitmap((byte*)filePath, -11, -1);
			return instance.Printer1.ResultCode;
		}
		return 255;
	}

	internal unsafe static int DualPrinterPrintText(sbyte* str, int FontSize)
	{
		BizDualPrinter instance = BizDualPrinter.GetInstance();
		if (instance.Printer1.DeviceEnabled)
		{
			instance.Printer1.PrintText((byte*)str, FontSize);
			return instance.Printer1.ResultCode;
		}
		return 255;
	}

	internal static int DualPrinterBeginPrint(int PrintType)
	{
		BizDualPrinter instance = BizDualPrinter.GetInstance();
		if (instance.Printer1.DeviceEnabled)
		{
			instance.Printer1.BeginPrint(PrintType);
			return instance.Printer1.ResultCode;
		}
		return 255;
	}

	internal unsafe static int DualPrinterPrintTextFile(sbyte* txtFile, int pos)
	{
		BizDualPrinter instance = BizDualPrinter.GetInstance();
		if (instance.Printer1.DeviceEnabled)
		{
			instance.Printer1.PintTextFileBitmap((byte*)txtFile, 0);
			return instance.Printer1.ResultCode;
		}
		return 255;
	}

	internal unsafe static int DualPrinterSetLabelLayout(sbyte* strImgFile)
	{
		BizDualPrinter instance = BizDualPrinter.GetInstance();
		// Label layout and label images go to Printer2, so its DeviceEnabled is checked instead of
		// Printer1's.
		if (instance.Printer2.DeviceEnabled)
		{
			instance.Printer2.SetLabelLayout((byte*)strImgFile);
			return instance.Printer2.ResultCode;
		}
		return 255;
	}

	internal unsafe static int DualPrinterPrintImageOnLabel(sbyte* strImgFile)
	{
		BizDualPrinter instance = BizDualPrinter.GetInstance();
		if (instance.Printer2.DeviceEnabled)
		{
			instance.Printer2.PrintImageOnLabel((byte*)strImgFile, 0, 0, 0);
			return instance.Printer2.ResultCode;
		}
		return 255;
	}
}
