/*
 * Checks regdev.exe end to end by running it under mono in a fresh temporary folder, with a shell
 * script standing in for gacutil.exe. NewFolder builds the folder and Run starts the program
 * there, returning its stdout lines and exit code. The tests then check the script's recorded
 * calls, the numbered progress lines, the last line and the exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// There are 29 entries, counting the repeated Pdf name, so each one gets a progress line out
    /// of 29.
    /// </summary>
    static readonly string[] List = ("DevExpress.BonusSkins.v16.2.dll DevExpress.Charts.v16.2.Core.dll DevExpress.Data.v16.2.dll "
        + "DevExpress.Office.v16.2.Core.dll DevExpress.Pdf.v16.2.Core.dll DevExpress.Pdf.v16.2.Core.dll "
        + "DevExpress.RichEdit.v16.2.Core.dll DevExpress.Sparkline.v16.2.Core.dll DevExpress.Utils.v16.2.dll "
        + "DevExpress.Utils.v16.2.UI.dll Devexpress.Web.dll DevExpress.XtraBars.v16.2.dll DevExpress.XtraCharts.v16.2.dll "
        + "DevExpress.XtraCharts.v16.2.UI.dll DevExpress.XtraCharts.v16.2.Wizard.dll DevExpress.XtraEditors.v16.2.dll "
        + "DevExpress.XtraGrid.v16.2.dll DevExpress.XtraLayout.v16.2.dll DevExpress.XtraNavBar.v16.2.dll "
        + "DevExpress.XtraPrinting.v16.2.dll DevExpress.XtraRichEdit.v16.2.dll DevExpress.XtraTreeList.v16.2.dll "
        + "DevExpress.XtraVerticalGrid.v16.2.dll DevExpress.Printing.v16.2.Core.dll DevExpress.Spreadsheet.v16.2.Core.dll "
        + "DevExpress.Xpo.v16.2.dll DevExpress.XtraGauges.v16.2.Core.dll DevExpress.XtraGauges.v16.2.Win.dll "
        + "DevExpress.XtraSpreadsheet.v16.2.dll").Split(' ');

    // Runs regdev.exe under mono in a new folder, as a user does; returns its output lines and exit code.
    static (string[] Lines, int Code) Run(string dir)
    {
        var start = new ProcessStartInfo("mono", Path.Combine(AppContext.BaseDirectory, "regdev.exe"))
        {
            WorkingDirectory = dir,
            RedirectStandardOutput = true,
        };
        // Gives the child a UTF-8 locale so its Chinese progress text comes out as UTF-8.
        start.Environment["LC_ALL"] = "C.UTF-8";
        using var p = Process.Start(start)!;
        // Output is read to the end before waiting, so a full pipe cannot block the child while
        // the test waits on it.
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        // RemoveEmptyEntries drops the empty piece after the final newline, so Last() is the final
        // printed line.
        return (output.Split('\n', StringSplitOptions.RemoveEmptyEntries), p.ExitCode);
    }

    // A new folder with empty files of the given names and, if asked, a gacutil.exe that records
    // its arguments and fails, as the real one does, when the named file is missing.
    static string NewFolder(bool withGacutil, IEnumerable<string> dlls)
    {
        string dir = Directory.CreateTempSubdirectory("regdev").FullName;
        foreach (string dll in dlls) File.WriteAllText(Path.Combine(dir, dll), "");
        if (!withGacutil) return dir;
        string gacutil = Path.Combine(dir, "gacutil.exe");
        // The script appends its arguments to args.txt in its working directory, and exits with
        // the result of testing that its second argument (the file after -i) exists.
        File.WriteAllText(gacutil, "#!/bin/sh\necho \"$@\" >> args.txt\n[ -f \"$2\" ]\n");
        // Without the execute bit the shebang script could not be started.
        File.SetUnixFileMode(gacutil, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return dir;
    }

    [Fact]
    public void InstallsEachEntryInOrderWithItsOwnProgress()
    {
        string dir = NewFolder(true, List);

        var (lines, code) = Run(dir);

        // Each entry must be passed as "-i name", once per list position and in list order,
        // including the repeat.
        Assert.Equal(List.Select(n => "-i " + n), File.ReadAllLines(Path.Combine(dir, "args.txt")));
        Assert.Equal(Enumerable.Range(1, 29).Select(n => $"安装进度......{n}/29"), lines.Where(l => l.StartsWith("安装进度")));
        Assert.Equal("安装成功", lines.Last());
        Assert.Equal(0, code);
    }

    [Fact]
    public void FailedEntriesPrintNoProgressAndTheRunEndsInFailure()
    {
        var (lines, code) = Run(NewFolder(true, List.Where(n => n != "DevExpress.Xpo.v16.2.dll")));

        // Xpo is entry 26, so only 26/29 is missing while later entries keep their positions out
        // of 29.
        Assert.Equal(Enumerable.Range(1, 29).Where(n => n != 26).Select(n => $"安装进度......{n}/29"),
            lines.Where(l => l.StartsWith("安装进度")));
        Assert.Contains(lines, l => l.StartsWith("DevExpress.Xpo.v16.2.dll: "));
        Assert.Equal(("安装失败", 1), (lines.Last(), code));

        (lines, code) = Run(NewFolder(false, List));

        // With no gacutil.exe in the folder, no entry gets a progress line at all.
        Assert.DoesNotContain(lines, l => l.StartsWith("安装进度"));
        Assert.Equal(("安装失败", 1), (lines.Last(), code));
    }
}
