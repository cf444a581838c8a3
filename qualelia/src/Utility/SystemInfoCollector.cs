/*
 * Gathers Windows machine details: the first baseboard record from WMI, the Program Files folders
 * for the OS bitness, and the crash-dump settings stored in the registry. The methods share no
 * state and can be called in any order. The WMI and registry readers catch exceptions and report
 * failure through a null or false return instead of throwing.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace qualelia.Utility
{
  public static class SystemInfoCollector
  {
    public static MotherboardInfo GetMotherboardInfo()
    {
      try
      {
        string className = "Win32_BaseBoard";
        ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", $"SELECT * FROM {className}");

        // Only the first baseboard instance is used; the return inside the loop ends the
        // enumeration after one row.
        foreach (ManagementObject mo in searcher.Get())
        {
          return new MotherboardInfo
          {
            Manufacturer = Convert.ToString(mo.GetPropertyValue("Manufacturer")),
            Model = Convert.ToString(mo.GetPropertyValue("Model")),
            Name = Convert.ToString(mo.GetPropertyValue("Name")),
            PartNumber = Convert.ToString(mo.GetPropertyValue("PartNumber")),
            Product = Convert.ToString(mo.GetPropertyValue("Product")),
            SerialNumber = Convert.ToString(mo.GetPropertyValue("SerialNumber")),
            SKU = Convert.ToString(mo.GetPropertyValue("SKU")),
            Version = Convert.ToString(mo.GetPropertyValue("Version"))
          };
        }
      }
      catch (Exception) { }

      // Reached when the query yields no rows or throws.
      return null;
    }

    public static void GetProgramFiles(out string programFilesX86, out string programFilesX64)
    {
      programFilesX86 = null;
      programFilesX64 = null;

      if (Environment.Is64BitOperatingSystem)
      {
        programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        // ProgramW6432 names the 64-bit folder even when this process runs as 32-bit.
        programFilesX64 = Environment.GetEnvironmentVariable("ProgramW6432");
      }
      else
      {
        // A 32-bit OS has a single Program Files folder, reported as the x86 one.
        programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        programFilesX64 = null;
      }
    }

    public static bool GetCrashDumpSettings(bool bExpand, out CrashDumpMode mode, out string miniDumpDir, out string fullDumpFile)
    {
      miniDumpDir = "";
      fullDumpFile = "";
      mode = CrashDumpMode.None;

      try
      {
        using (RegistryKey lmKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\CrashControl"))
        {
          // A missing key still returns true with the empty defaults.
          if (null != lmKey)
          {
            // Values are read unexpanded so that variables such as %SystemRoot% are expanded only
            // when bExpand asks for it.
            miniDumpDir = (string)lmKey.GetValue("MinidumpDir", "", RegistryValueOptions.DoNotExpandEnvironmentNames);
            fullDumpFile = (string)lmKey.GetValue("DumpFile", "", RegistryValueOptions.DoNotExpandEnvironmentNames);
            mode = (CrashDumpMode)lmKey.GetValue("CrashDumpEnabled", 0);
          }
        }
      }
      catch
      {
        // Outputs read before the exception keep their values.
        return false;
      }

      if (bExpand)
      {
        if (!string.IsNullOrEmpty(miniDumpDir))
        {
          miniDumpDir = Environment.ExpandEnvironmentVariables(miniDumpDir);
        }

        if (!string.IsNullOrEmpty(fullDumpFile))
        {
          fullDumpFile = Environment.ExpandEnvironmentVariables(fullDumpFile);
        }
      }

      return true;
    }
  }

  /// <summary>
  /// Convert.ToString turns missing WMI properties into empty strings, so fields stay non-null when
  /// filled by GetMotherboardInfo.
  /// </summary>
  [Serializable]
  public class MotherboardInfo
  {
    public string Manufacturer = "";
    public string Model = "";
    public string Name = "";
    public string PartNumber = "";
    public string Product = "";
    public string SerialNumber = "";
    public string SKU = "";
    public string Version = "";
  }
}
