/*
 * Exports a diagnostic report or a monitor asset report to a file the user picks. Each
 * parameterless method shows a SaveFileDialog on the calling thread, then starts a new thread that
 * calls the overload taking a path. That overload returns at once when the path is empty, which is
 * what a cancelled dialog leaves. After writing the diagnostic report, CheckLogFileSize trims the
 * file it produced. Dialog errors are logged at ERROR, while errors raised while writing the
 * diagnostic report are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace BRANOVIO._0_UX.DorreTia.Utility
{
    public class DiagnosticReportUI
    {
        public void ExportDiagnosticReport()
        {
            try
            {
                string diagnosticPath = "";
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "txt files (*.txt)|*.txt";
                saveFileDialog.RestoreDirectory = true;
                // diagnosticPath stays empty unless the user confirms with OK.
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    diagnosticPath = System.IO.Path.GetFullPath(saveFileDialog.FileName);
                }
                // Writing the report on a separate thread keeps the caller of the dialog from
                // blocking; the thread is started even after a cancel, and the overload then
                // returns.
                Thread newThread = new Thread(new ThreadStart(delegate ()
                {
                    ExportDiagnosticReport(diagnosticPath);
                }));
                newThread.Start();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, "[ExportDiagnosticReport]" + ex.ToString());
            }
        }
        public void ExportDiagnosticReport(string diagnosticPath="")
        {
            if (string.IsNullOrEmpty(diagnosticPath))
                return;

            try
            {
                // MonitorInfos is null when no controller instance exists, and that null is passed
                // on unchanged.
                var monitorInfos = global::DorreTia.Monitor.ClassMonitorControllerBase.GetInstance()?.MonitorInfos;

                global::DorreTia.Utility.DiagnosticReport diagnosticReport = new global::DorreTia.Utility.DiagnosticReport();
                diagnosticReport.saveDiagnosticreport(monitorInfos, diagnosticPath, "SaveDiagnosticReport");
            }
            catch (Exception)
            {
            }
            // This runs even when writing the report threw, because that exception is swallowed
            // above.
            CheckLogFileSize(diagnosticPath);
        }
        public void ExportMonitorAssetReport()
        {
            try
            {
                string monitorAssetPath = "";
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "mif files (*.mif)|*.mif";
                saveFileDialog.RestoreDirectory = true;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    monitorAssetPath = System.IO.Path.GetFullPath(saveFileDialog.FileName);
                }
                Thread newThread = new Thread(new ThreadStart(delegate ()
                {
                    ExportMonitorAssetReport(monitorAssetPath);
                }));
                newThread.Start();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, "[ExportMonitorAssetReport]" + ex.ToString());
            }   
        }
        public void ExportMonitorAssetReport(string monitorAssetPath="")
        {
            if (string.IsNullOrEmpty(monitorAssetPath))
                return;

            global::DorreTia.CLI newCLI = new global::DorreTia.CLI();
            newCLI.AssetReport(monitorAssetPath);
        }
        public void CheckLogFileSize(string path)
        {
            string content;
            List<string> SdkLogContents = new List<string>();

            int i = 0;
            int reserveLineStartIndex = 0;
            try
            {
                StreamReader sr = new StreamReader(path);
                content = sr.ReadLine();
                while (content != null)
                {
                    if (content.Contains("Total number of monitors enumerated"))
                    {
                        // Each later match overwrites the index, so the last matching line wins.
                        reserveLineStartIndex = i;
                    }
                    SdkLogContents.Add(content);
                    content = sr.ReadLine();
                    i += 1;
                }
                sr.Close();
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.DEBUG, "ReadSDKlog Exception: "
                    + e.Message);
            }
            finally
            {
                Logger.LogLine(LogLevel.DEBUG, "ReadSDKlog : Executing finally block.");
            }
            // If reading failed partway, this check uses only the lines read so far. Because the
            // count exceeds 50000 plus the index, the tail always starts after the index, so no
            // line is written twice.
            if (SdkLogContents.Count > 50000 + reserveLineStartIndex)
            {
                // The original file is deleted and then recreated from the lines held in memory.
                File.Delete(path);
                Thread.Sleep(100);
                using (var fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                using (var sw = new StreamWriter(fs))
                {
                    string[] listArray = SdkLogContents.ToArray();
                    // The bound is inclusive, so the kept head block ends with the matching line
                    // itself.
                    for (int z = 0; z <= reserveLineStartIndex; z++)
                    {
                        sw.WriteLine(listArray[z]);
                    };
                    for (int j = 0; j < 50000; j++)
                    {
                        // With j from 0 to 49999, this indexes exactly the last 50000 entries of
                        // the array.
                        sw.WriteLine(listArray[listArray.Length - 50000 + j]);
                    }
                    sw.Close();
                }
            }
        }
    }
}
