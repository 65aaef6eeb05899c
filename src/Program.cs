/*
 * Installs a fixed list of assembly files into the global assembly cache by running gacutil once
 * for each. Main walks the list and calls regdev on each name, which runs gacutil synchronously
 * and throws when it fails. A failure is reported and then the loop moves on to the next name, so
 * one bad entry does not stop the others. Progress is printed to the console, and the process exit
 * code is set to 1 if any entry failed.
 */
namespace regdev
{
    using System;
    using System.IO;
    using System.Collections;
    using System.Diagnostics;
    class Program
    {
        static void Main(string[] args)
        {
            // The names are relative paths, so gacutil resolves them against this working
            // directory, which the child process inherits.
            string local = System.Environment.CurrentDirectory;   
            //自动向工具箱注册DevExpress控件
            Directory.SetCurrentDirectory(local);
            // The list holds objects, so each entry is cast back to string at 54.
            ArrayList sa = new ArrayList();
            sa.Add("DevExpress.BonusSkins.v16.2.dll");
            sa.Add("DevExpress.Charts.v16.2.Core.dll");
            sa.Add("DevExpress.Data.v16.2.dll");
            sa.Add("DevExpress.Office.v16.2.Core.dll");
            sa.Add("DevExpress.Pdf.v16.2.Core.dll");
            sa.Add("DevExpress.Pdf.v16.2.Core.dll");
            sa.Add("DevExpress.RichEdit.v16.2.Core.dll");
            sa.Add("DevExpress.Sparkline.v16.2.Core.dll");
            sa.Add("DevExpress.Utils.v16.2.dll");
            sa.Add("DevExpress.Utils.v16.2.UI.dll");
            sa.Add("Devexpress.Web.dll");
            sa.Add("DevExpress.XtraBars.v16.2.dll");
            sa.Add("DevExpress.XtraCharts.v16.2.dll");
            sa.Add("DevExpress.XtraCharts.v16.2.UI.dll");
            sa.Add("DevExpress.XtraCharts.v16.2.Wizard.dll");
            sa.Add("DevExpress.XtraEditors.v16.2.dll");
            sa.Add("DevExpress.XtraGrid.v16.2.dll");
            sa.Add("DevExpress.XtraLayout.v16.2.dll");
            sa.Add("DevExpress.XtraNavBar.v16.2.dll");
            sa.Add("DevExpress.XtraPrinting.v16.2.dll");
            sa.Add("DevExpress.XtraRichEdit.v16.2.dll");
            sa.Add("DevExpress.XtraTreeList.v16.2.dll");
            sa.Add("DevExpress.XtraVerticalGrid.v16.2.dll");
            sa.Add("DevExpress.Printing.v16.2.Core.dll");
            sa.Add("DevExpress.Spreadsheet.v16.2.Core.dll");
            sa.Add("DevExpress.Xpo.v16.2.dll");
            sa.Add("DevExpress.XtraGauges.v16.2.Core.dll");
            sa.Add("DevExpress.XtraGauges.v16.2.Win.dll");
            sa.Add("DevExpress.XtraSpreadsheet.v16.2.dll");
            
            Console.WriteLine("正在安装工具箱控件......安装完毕会自动退出\n");
            int n = 0;
            bool failed = false;
            foreach (var v in sa)
            {
                // n is incremented before the try, so failures still advance it; if the third
                // entry fails, progress jumps from 2/29 to 4/29.
                n++;
                try
                {
                    string sdll = (String)v;
                    regdev(sdll);
                    Console.WriteLine("安装进度......{0}/{1}\n", n, sa.Count);
                }
                catch (Exception e)
                {
                    // Prints "name: message". When gacutil is not found, the message comes from
                    // Process.Start rather than from the exit-code check.
                    Console.WriteLine("{0}: {1}\n", v, e.Message);
                    failed = true;
                }
            }
            // Success prints only when every entry installed; otherwise the exit code is 1.
            Console.WriteLine(failed ? "安装失败" : "安装成功");
            // Main returns void, so the exit status is set through Environment.ExitCode.
            if (failed) Environment.ExitCode = 1;
        }
        /// <summary>
        /// Runs gacutil -i on one assembly name, synchronously and with no console window.
        /// Throws when gacutil exits with an error.
        /// </summary>
        static void regdev(string sdll)
        {
            string spath1 = "gacutil.exe";
            Process pc = new Process();
            pc.StartInfo.FileName = spath1;
            // The name is passed unquoted, so it must contain no spaces to reach gacutil as a
            // single argument.
            pc.StartInfo.Arguments = " -i " + sdll;
            pc.StartInfo.CreateNoWindow = true;
            pc.StartInfo.UseShellExecute = false;
            pc.Start();
            pc.WaitForExit();
            // ExitCode is read before Close, because once Close releases the process it can no
            // longer be read.
            int code = pc.ExitCode;
            pc.Close();
            if (code != 0) throw new Exception("gacutil.exe -i " + sdll + " exited with code " + code);
        }
    }
}
