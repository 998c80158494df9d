using System;
using System.Runtime.InteropServices;

/// <summary>
/// Plays the point-of-sale caller of Module1: calls the flat entries in the order a till would and
/// prints each call's name, its result code and the value it gave back.
/// Usage: example bitmap textFile labelLayout labelImage
/// </summary>
internal class Program
{
	private unsafe static int Main(string[] args)
	{
		if (args.Length < 4)
		{
			Console.WriteLine("usage: example bitmap textFile labelLayout labelImage");
			return 2;
		}
		sbyte* bitmap = Text(args[0]);
		sbyte* textFile = Text(args[1]);
		sbyte* labelLayout = Text(args[2]);
		sbyte* labelImage = Text(args[3]);
		double net;
		double weight;
		int state;
		int tare;

		// The platter keeps one load for the whole run, so the scale weighs and tares it before
		// zeroing takes it as zero.
		Show("InitScale", Module1.InitScale(), "");
		Show("GetCurrentWeightAndState", Module1.GetCurrentWeightAndState(&net, &state), "weight " + net + " state " + state);
		Show("SetPriceCalculationMode", Module1.SetPriceCalculationMode(1), "");
		Show("SetTare", Module1.SetTare(), "");
		Show("GetTare", Module1.GetTare(&tare), "tare " + tare);
		Show("SetTare", Module1.SetTare(), "");
		Show("GetScaleState", Module1.GetScaleState(&state), "state " + state);
		Show("ZeroScale", Module1.ZeroScale(), "");
		Show("GetCurrentWeight", Module1.GetCurrentWeight(&weight), "weight " + weight);
		Show("CloseScale", Module1.CloseScale(), "");

		Show("InitCashDrawer", Module1.InitCashDrawer(), "");
		Show("OpenDrawer", Module1.OpenDrawer(), "");
		Show("CloseCashDrawer", Module1.CloseCashDrawer(), "");

		Show("InitPrinter", Module1.InitPrinter(), "");
		Show("SetPrinterMode", Module1.SetPrinterMode(1), "");
		Show("SetPaperWidth", Module1.SetPaperWidth(58), "");
		Show("SetPaperType", Module1.SetPaperType(0), "");
		Show("BeginPrint", Module1.BeginPrint(0), "");
		Show("PrintText", Module1.PrintText(Text("Net " + net + " kg"), 2), "");
		Show("PrintBitmap", Module1.PrintBitmap(bitmap), "");
		Show("PrintTextFile", Module1.PrintTextFile(textFile, 0), "");
		Show("SetLabelLayout", Module1.SetLabelLayout(labelLayout), "");
		Show("PrintImageOnLabel", Module1.PrintImageOnLabel(labelImage), "");
		Show("SetLearningMode", Module1.SetLearningMode(), "");
		Show("ClosePrinter", Module1.ClosePrinter(), "");

		Show("InitDualPrinter", Module1.InitDualPrinter(), "");
		Show("DualPrinterBeginPrint", Module1.DualPrinterBeginPrint(0), "");
		Show("DualPrinterPrintBitmap", Module1.DualPrinterPrintBitmap(bitmap), "");
		Show("DualPrinterPrintText", Module1.DualPrinterPrintText(Text("Net " + net + " kg"), 1), "");
		Show("DualPrinterPrintTextFile", Module1.DualPrinterPrintTextFile(textFile, 0), "");
		Show("DualPrinterSetLabelLayout", Module1.DualPrinterSetLabelLayout(labelLayout), "");
		Show("DualPrinterPrintImageOnLabel", Module1.DualPrinterPrintImageOnLabel(labelImage), "");
		Show("CloseDualPrinter", Module1.CloseDualPrinter(), "");
		return 0;
	}

	private static void Show(string call, int resultCode, string value)
	{
		Console.WriteLine("  " + call + " -> " + resultCode + " " + value);
	}

	// A zero-terminated copy of the text, as a native caller passes it.
	private unsafe static sbyte* Text(string text)
	{
		return (sbyte*)Marshal.StringToCoTaskMemUTF8(text);
	}
}
