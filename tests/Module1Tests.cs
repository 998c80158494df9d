/*
 * Drives Module1's flat entries in-process against the stub devices and checks both their result
 * codes and the lines the stubs print. The constructor swaps Console.Out for a StringWriter, and
 * Dispose restores it and clears BIZSCALE_WEIGHT. xUnit builds a new instance for each test, so
 * every test starts with empty output. The devices are singletons, so each test ends by closing
 * its device. A test that fails midway leaves it open, and the next Init then gets 255.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// Each test drives one device through Module1 and reads what the stand-in device did from the
// captured output.
public unsafe class Module1Tests : IDisposable
{
    /// <summary>
    /// The original writer is kept so Dispose can put it back; Console.SetOut is process-wide.
    /// </summary>
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    public Module1Tests()
    {
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Without this, the next test would weigh the last load set here instead of 0 kg.
        Environment.SetEnvironmentVariable("BIZSCALE_WEIGHT", null);
    }

    static sbyte* Text(string text)
    {
        // Gives the zero-terminated UTF-8 text a native caller would pass.
        return (sbyte*)Marshal.StringToCoTaskMemUTF8(text);
    }

    static string TempFile(string name)
    {
        // The file holds its own name, so its size is the name's length: logo.bmp is 8 bytes and
        // image.bmp is 9, as the asserts below expect.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + name);
        File.WriteAllText(path, name);
        return path;
    }

    [Fact]
    public void ScaleWeighsZeroesAndTares()
    {
        double weight;
        int state;
        int tare;
        Environment.SetEnvironmentVariable("BIZSCALE_WEIGHT", "0.02");
        Assert.Equal(0, Module1.InitScale());
        Assert.Equal(0, Module1.GetCurrentWeight(&weight));
        // With no zero and no tare, the net weight is the gross weight of 0.02.
        Assert.Equal(0.02, weight);
        Assert.Equal(0, Module1.ZeroScale());

        Environment.SetEnvironmentVariable("BIZSCALE_WEIGHT", "0.27");
        Assert.Equal(0, Module1.GetCurrentWeightAndState(&weight, &state));
        // The net weight is 0.27 − 0.02 (zero) = 0.25. The stub computes it in decimal, so the
        // double is exactly 0.25 and plain equality holds.
        Assert.Equal((0.25, 0), (weight, state));
        Assert.Equal(0, Module1.SetTare());
        Assert.Equal(0, Module1.GetTare(&tare));
        // The 0.25 kg net is stored as a tare of 250 thousandths.
        Assert.Equal(250, tare);

        // The load is taken off with the tare still set: the net weight is below zero.
        Environment.SetEnvironmentVariable("BIZSCALE_WEIGHT", "0.02");
        Assert.Equal(0, Module1.GetScaleState(&state));
        // The net weight is 0.02 − 0.02 − 0.25 = −0.25, so the stub reports state 6.
        Assert.Equal(6, state);
        Assert.Equal(0, Module1.SetTare());
        Assert.Equal(0, Module1.GetTare(&tare));
        // The test expects a SetTare with the net weight below zero to leave the tare at 0.
        Assert.Equal(0, tare);
        // A null pointer for the result gives 255.
        Assert.Equal(255, Module1.GetScaleState(null));

        Environment.SetEnvironmentVariable("BIZSCALE_WEIGHT", "16");
        // The 16 kg gross is above the stub's 15 kg capacity, and the test expects ZeroScale to
        // return 7.
        Assert.Equal(7, Module1.ZeroScale());
        Assert.Equal(0, Module1.SetPriceCalculationMode(1));
        Assert.Contains("Scale price calculation mode 1", output.ToString());
        Assert.Equal(0, Module1.CloseScale());
    }

    [Fact]
    public void DrawerOpensOnlyWhenInitialized()
    {
        // Opening the drawer before InitCashDrawer gives 255.
        Assert.Equal(255, Module1.OpenDrawer());
        Assert.Equal(0, Module1.InitCashDrawer());
        // A second Init while the drawer is enabled also gives 255.
        Assert.Equal(255, Module1.InitCashDrawer());
        Assert.Equal(0, Module1.OpenDrawer());
        Assert.Contains("CashDrawer opened", output.ToString());
        Assert.Equal(0, Module1.CloseCashDrawer());
    }

    [Fact]
    public void PrinterPrintsTextFilesAndLabels()
    {
        string file = TempFile("logo.bmp");
        // Printing before InitPrinter gives 255.
        Assert.Equal(255, Module1.PrintText(Text("before"), 1));
        Assert.Equal(0, Module1.InitPrinter());
        Assert.Equal(0, Module1.SetPaperWidth(58));
        Assert.Equal(0, Module1.PrintText(Text("Net 0.25 kg"), 2));
        Assert.Equal(0, Module1.PrintBitmap(Text(file)));
        Assert.Equal(0, Module1.PrintTextFile(Text(file), 0));
        Assert.Equal(0, Module1.SetLabelLayout(Text(file)));
        Assert.Equal(0, Module1.PrintImageOnLabel(Text(file)));
        Assert.Equal(0, Module1.SetLearningMode());
        // The stub sets 109 when a named file does not exist.
        Assert.Equal(109, Module1.PrintBitmap(Text("missing.bmp")));
        Assert.Equal(0, Module1.ClosePrinter());
        string shown = output.ToString();
        Assert.Contains("Printer paper width 58", shown);
        Assert.Contains("Printer printed text \"Net 0.25 kg\"", shown);
        // The expected line shows width -11 (as is) and alignment -2 (centre).
        Assert.Contains("Printer printed bitmap " + file + " of 8 bytes, width as is, centre", shown);
        // The caller passed position 0, and the test expects the printer to be asked for position
        // 1.
        Assert.Contains("Printer printed text file " + file + " at 1: logo.bmp", shown);
        Assert.Contains("Printer printed image " + file + " on label layout " + file, shown);
        Assert.Contains("Printer learning mode True", shown);
    }

    [Fact]
    public void DualPrinterSendsReceiptsToPrinter1AndLabelsToPrinter2()
    {
        string layout = TempFile("layout.bmp");
        string image = TempFile("image.bmp");
        Assert.Equal(0, Module1.InitDualPrinter());
        // Receipt calls go to Printer1 and label calls to Printer2. Initialising twice gives 255,
        // as with the single printer.
        Assert.Equal(255, Module1.InitDualPrinter());
        Assert.Equal(0, Module1.DualPrinterPrintText(Text("Thank you"), 1));
        Assert.Equal(0, Module1.DualPrinterPrintBitmap(Text(image)));
        Assert.Equal(0, Module1.DualPrinterSetLabelLayout(Text(layout)));
        Assert.Equal(0, Module1.DualPrinterPrintImageOnLabel(Text(image)));
        Assert.Equal(0, Module1.CloseDualPrinter());
        Assert.Contains("Printer1 printed text \"Thank you\"", output.ToString());
        // Unlike the single printer's bitmap, which is centred, this one is printed left-aligned
        // (-1).
        Assert.Contains("Printer1 printed bitmap " + image + " of 9 bytes, width as is, left", output.ToString());
        Assert.Contains("Printer2 printed image " + image + " on label layout " + layout, output.ToString());
    }
}
