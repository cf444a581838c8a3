/*
 * Writes key=value lines under an [HDQ file] header from time-range contents, and starts the
 * external analyzer process on data files. GenerateHdqFile reports failure by returning false
 * instead of throwing. OpenDatFiles splits paths into existing and missing ones, reports the
 * missing ones in a message box, and passes the existing ones, quoted, to the analyzer through
 * CreateOpenDatFilesArguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using velbeVio.Properties;

namespace velbeVio
{
  public static class AnalyzerHelper
  {
    /// <summary>
    /// Returns false for invalid content, an empty path, a path without a directory part (a bare
    /// name such as x.hdq gives an empty directory) or any exception while writing; a missing
    /// directory is created.
    /// </summary>
    public static bool GenerateHdqFile(HdqFileContentTime fileContent, string path)
    {
      if (!fileContent.IsValid())
      {
        return false;
      }

      if (string.IsNullOrEmpty(path))
      {
        return false;
      }

      try
      {
        string dir = Path.GetDirectoryName(path);
        if (string.IsNullOrEmpty(dir))
        {
          return false;
        }

        if (!Directory.Exists(dir))
        {
          Directory.CreateDirectory(dir);
        }

        using (StreamWriter fs = qualelia.Utilities.SafeFileStream.CreateWriter(path, Encoding.UTF8))
        {
          fs.WriteLine(@"[HDQ file]");
          fs.WriteLine(@"type=time");
          fs.WriteLine(@"server=" + fileContent.ServerAddress);
          fs.WriteLine(@"portnumber=" + fileContent.ServerPort.ToString());
          fs.WriteLine(@"store=" + fileContent.StoreName);
          // Period keys are written only for HdqFileContentTimePeriod content; timePeriodId is
          // left out when it has no value.
          HdqFileContentTimePeriod fileContentTimePeriod = fileContent as HdqFileContentTimePeriod;
          if (fileContentTimePeriod != null)
          {
            fs.WriteLine(@"timePeriodStoreName=" + fileContentTimePeriod.TimePeriodConfigName);
            if (fileContentTimePeriod.TimePeriodId.HasValue)
              fs.WriteLine(@"timePeriodId=" + fileContentTimePeriod.TimePeriodId.ToString());
            fs.WriteLine(@"timePeriodName=" + fileContentTimePeriod.TimePeriodName);
          }

          // Times are converted to local time and written day-first with six fractional digits,
          // using invariant formatting.
          string timeString = fileContent.StartTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
          fs.WriteLine(@"starttime=" + timeString);

          timeString = fileContent.StopTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
          fs.WriteLine(@"stoptime=" + timeString);

          if (!string.IsNullOrWhiteSpace(fileContent.Comment))
            fs.WriteLine(@"comment=" + fileContent.Comment);

          const long ticksTo1ms = 10000L; // Ticks to 1 ms: 10,000;
          const long ticksTo1s = 1000L * ticksTo1ms; // 10,000,000;
                                                              
          // The first candidate, from 1 ms up to one day, for which the span in that unit times
          // sqrt(40) stays below 1e9 is chosen; otherwise one day is kept. Example: a one-hour
          // span is 3,600,000 ms, and times about 6.32 that is about 22.8 million, so
          // timebase=0.001 is written. A two-day span gives about 1.09e9 at 1 ms, so 10 ms (0.01)
          // is chosen.
          long[] timebases = new long[] { ticksTo1ms, 10 * ticksTo1ms, 100 * ticksTo1ms,
            ticksTo1s, 60 * ticksTo1s,
            3600L * ticksTo1s, 86400L * ticksTo1s };
          long deltaTicks = fileContent.StopTime.Ticks - fileContent.StartTime.Ticks;
          TimeSpan timeBase = TimeSpan.FromDays(1);
          foreach (long timebase in timebases)
          {
            double distance = (double)deltaTicks / timebase;
            if (distance * Math.Sqrt(40) < 1000000000)
            {
              timeBase = TimeSpan.FromTicks(timebase);
              break;
            }
          }

          // Invariant culture keeps a '.' decimal separator.
          fs.WriteLine(@"timebase=" + timeBase.TotalSeconds.ToString(
            System.Globalization.CultureInfo.InvariantCulture));
        }
      }
      catch (Exception)
      {
        return false;
      }

      return true;  
    }

    public static void OpenDatFile(string path)
    {
      if (string.IsNullOrEmpty(path))
      {
        return;
      }

      OpenDatFiles(new List<string>() { path });
    }

    /// <summary>
    /// Missing paths are reported in one message, with singular or plural text, but do not stop the
    /// existing ones from opening.
    /// </summary>
    public static void OpenDatFiles(List<string> paths, bool append = false)
    {
      if (paths == null || !paths.Any())
      {
        return;
      }

      try
      {
        List<string> validPaths = new List<string>();
        List<string> invalidPaths = new List<string>();
        foreach (string path in paths)
        {
          if (File.Exists(path))
          {
            validPaths.Add(path);
          }
          else
          {
            invalidPaths.Add(path);
          }
        }

        if (invalidPaths.Count == 1)
        {
          MessageBox.Show(null, string.Format(Resources.CannotOpenDatFile, invalidPaths[0]), Resources.OpenAnalyzer, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        else if (invalidPaths.Count > 1)
        {
          MessageBox.Show(null, string.Format(Resources.CannotOpenDatFiles, string.Join(", ", invalidPaths)), Resources.OpenAnalyzer, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // Start may return null, hence the null check; Close releases the process handle without
        // ending the analyzer.
        if (validPaths.Any())
        {
          Process p = Process.Start("qualeliaAnalyzer", CreateOpenDatFilesArguments(validPaths, append));
          p?.Close();
        }
      }
      catch (System.ComponentModel.Win32Exception ex)
      {
        if (ex.NativeErrorCode == 2) //ERROR_FILE_NOT_FOUND
          MessageBox.Show(null, Resources.AnalyzerNotFound, Resources.OpenAnalyzer, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Example: paths a.dat and b c.dat with append true give "a.dat" "b c.dat" /reuse /append;
    /// /reuse is always added.
    /// </summary>
    private static string CreateOpenDatFilesArguments(IEnumerable<string> paths, bool append)
    {
      StringBuilder arguments = new StringBuilder();

      foreach (string path in paths)
      {
        arguments.Append(@"""");
        arguments.Append(path);
        arguments.Append(@""" ");
      }

      arguments.Append(@"/reuse ");

      if (append)
      {
        arguments.Append(@"/append");
      }

      return arguments.ToString();
    }

  }
}
