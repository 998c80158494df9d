/*
 * Runs digconsole and a separate scale process end to end, and also calls SM110 in-process.
 * StartScale launches the scale and blocks until it reports that it is listening. RunDigconsole
 * runs digconsole in a fresh temp directory and returns its standard output. StopScale kills the
 * scale and returns everything it printed, and the tests search that text for the fields it
 * decoded. Each test starts its scale before sending and stops it afterwards, so the captured
 * output covers every record that arrived.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using digconsole;
using Xunit;

// The devices are single instances and the output is captured, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DigconsoleTests
{
    /// <summary>
    /// Good has 19 comma-separated fields. Short stops after the name at field 17, and the tests
    /// expect that line to be refused.
    /// </summary>
    const string Good = "1,1,0,1280,1,900,1,1,22,12345,1,0,0,0,0,2,红富士苹果,7,0";
    const string Short = "2,1,0,560,1,400,1,1,22,12346,1,0,0,0,0,2,香蕉";

    // The stand-in scale on 127.0.0.x, port 2000 + x, once it listens.
    static Process StartScale(int x)
    {
        var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "scale"), $"127.0.0.{x} {2000 + x}")
        {
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        Process scale = Process.Start(start);
        // ReadLine waits for the scale's first line, so digconsole never connects before the scale
        // listens. If the scale exits first, ReadLine gives null and the assertion fails.
        Assert.StartsWith("scale listening", scale.StandardOutput.ReadLine());
        return scale;
    }

    static string StopScale(Process scale)
    {
        scale.Kill();
        return scale.StandardOutput.ReadToEnd();
    }

    static string RunDigconsole(string dir, params string[] args)
    {
        var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "digconsole"), args)
        {
            WorkingDirectory = dir,
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        using Process run = Process.Start(start);
        // Standard output is read to the end before waiting, so the child cannot stall on a full
        // pipe while the test waits for it to exit.
        string output = run.StandardOutput.ReadToEnd();
        run.WaitForExit();
        return output;
    }

    static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void SendsAProductFileToTheScale()
    {
        // Without this provider .NET does not know the gb2312 code page, and the GetEncoding call
        // below throws.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        string dir = TempDir();
        string third = "3,0,0,350,2,200,1,1,22,20001,1,0,0,0,0,2,散装大米,180,0";
        // The file is encoded in gb2312, not UTF-8, and its names are Chinese text.
        File.WriteAllText(Path.Combine(dir, "plu.txt"), $"{Good}\n{Short}\n{third}\n", Encoding.GetEncoding("gb2312"));
        Process scale = StartScale(7);

        string output = RunDigconsole(dir, "127.0.0.7", "plu.txt");
        string shown = StopScale(scale);

        // There is one progress line per input line, including the refused one: 1×100/3 = 33,
        // 2×100/3 = 66, 3×100/3 = 100.
        Assert.Equal("percent:33\npercent:66\npercent:100\n", output);
        Assert.Contains("PLUNo=1 ", shown);
        Assert.Contains("ItemCode=1234500000 ", shown);
        Assert.Contains("Name=红富士苹果 ", shown);
        Assert.Contains("Name=散装大米 ", shown);
        Assert.DoesNotContain("香蕉", shown);
        string log = File.ReadAllText(Path.Combine(dir, "sm110.log"));
        // Split returns one more piece than there are matches, so 2 means the failure marker
        // appears exactly once, for the short line.
        Assert.Equal(2, log.Split("下发失败").Length);
    }

    [Theory]
    [InlineData("msg:请输入ip地址和文件名称", "127.0.0.7")]
    [InlineData("msg:ip地址不符合规则", "127.0.7", "plu.txt")]
    [InlineData("msg:连接失败", "127.0.0.9", "plu.txt")]
    public void WrongInvocationsSayWhy(string message, params string[] args)
    {
        Assert.Equal(message, RunDigconsole(TempDir(), args));
    }

    [Fact]
    public void SM110SendsAndRefusesRecords()
    {
        Assert.False(SM110.connectScale("127.0.0.9", 2009));
        Assert.Equal("连接失败", SM110.getErrMsg());

        Process scale = StartScale(8);
        Assert.True(SM110.connectScale("127.0.0.8", 2008));
        Assert.True(SM110.sendPlu(Good));
        // Refusing the short record does not end the session: the disconnect after it still
        // succeeds.
        Assert.False(SM110.sendPlu(Short));
        Assert.True(SM110.disconnectScale());
        Assert.Contains("Name=红富士苹果 ", StopScale(scale));
    }
}
