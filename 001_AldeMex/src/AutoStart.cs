/*
 * Turns the application's start at Windows logon on, off or queries it, by two separate
 * mechanisms: a value in the current user's Run registry key, and a ".url" shortcut file placed in
 * the folder returned by AutoStartByShortcut.GetStartupPath. Each mechanism has its own set, unset
 * and check members, and they do not consult each other. Failures while setting or unsetting are
 * caught and logged as warnings, not thrown.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using System.IO;
using log4net;
using AldeMex.Utils;

namespace AldeMex
{
  public static class AutoStart
  {
    /// <summary>
    /// The path is opened under Registry.CurrentUser, so registration affects only the current
    /// user.
    /// </summary>
    private const string RUN_LOCATION = @"Software\Microsoft\Windows\CurrentVersion\Run";

    /// <summary>
    /// Включаем автостарт по реестру
    /// Возвращает: удалось ли включить
    /// </summary>
    public static bool SetAutoStartByRegistry()
    {
      try
      {
        // CreateSubKey opens the Run key for writing and creates it if missing; the value name is
        // the product name, so setting again overwrites the single entry.
        RegistryKey autostart = Registry.CurrentUser.CreateSubKey(RUN_LOCATION);
        autostart.SetValue(Application.ProductName, Assembly.GetExecutingAssembly().Location);
        return true;
      }
      catch (Exception ex)
      {
        _log.Warn("Can't set autostart by registry.", ex);
        return false;
      }
    }

    /// <summary>
    /// Включен ли автостарт по реестру
    /// </summary>
    public static bool IsAutoStartEnabledByRegisry
    {
      get
      {
        RegistryKey autostart = Registry.CurrentUser.OpenSubKey(RUN_LOCATION);
        if (autostart != null)
        {
          // Returns true only when the stored path equals the current assembly location exactly,
          // so an entry pointing at a moved copy counts as disabled.
          string value = (string)autostart.GetValue(Application.ProductName);

          if (value != null)
            if (value == Assembly.GetExecutingAssembly().Location)
              return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Включен ли автостарт по ярлыку
    /// </summary>
    public static bool IsAutoStartEnabledByFileLink
    {
      get
      {
        // Only existence is checked; the file's contents are not compared with the current
        // assembly path.
        string asFile = GetAutostartFilePath();
        if (!String.IsNullOrWhiteSpace(asFile) && File.Exists(asFile))
          return true;
        else
          return false;
      }
    }

    /// <summary>
    /// Returns null when no startup folder is found, which every caller treats as "no link"; for
    /// product name X and folder F the result is F\X.url.
    /// </summary>
    private static string GetAutostartFilePath()
    {
      string folderPath = AutoStartByShortcut.GetStartupPath();
      if (string.IsNullOrWhiteSpace(folderPath))
        return null;

      string asFileName = Application.ProductName + ".url";
      return Path.Combine(folderPath, asFileName);
    }

    public static void UnSetAutoStartByRegistry()
    {
      try
      {
        RegistryKey autostart = Registry.CurrentUser.CreateSubKey(RUN_LOCATION);
        // DeleteValue throws when the value is absent, which lands in the catch and is only
        // logged.
        autostart.DeleteValue(Application.ProductName);
      }
      catch (Exception ex)
      {
        _log.Warn("Can't unset autostart by regisry.", ex);
      }
    }

    public static void UnSetAutoStartByFileLink()
    {
      try
      {
        string asFile = GetAutostartFilePath();
        if (!String.IsNullOrWhiteSpace(asFile) && File.Exists(asFile))
          File.Delete(asFile);
      }
      catch (Exception ex)
      {
        _log.Warn("Can't unset autostart by file link.", ex);
      }
    }

    internal static void SetAutoStartByLink()
    {
      try
      {
        string asFile = GetAutostartFilePath();
        if (string.IsNullOrWhiteSpace(asFile))
          return;
        // Any existing link is deleted so the file is written from scratch.
        if (File.Exists(asFile))
          File.Delete(asFile);
        using (StreamWriter sw = new StreamWriter(asFile))
        {
          string applicationPath = Assembly.GetExecutingAssembly().Location;
          sw.WriteLine("[InternetShortcut]");
          sw.WriteLine("URL=file:///" + applicationPath);
          sw.WriteLine("IconIndex=0");
          // IconFile uses forward slashes, so C:\App\x.exe becomes C:/App/x.exe, while the URL
          // line above keeps the path unchanged.
          string icon = applicationPath.Replace('\\', '/');
          sw.WriteLine("IconFile=" + icon);
          sw.Flush();
        }
      }
      catch (Exception ex)
      {
        _log.Warn("Can't set autostart by file link.", ex);
      }
    }

    static private readonly ILog _log = LogManager.GetLogger(typeof(AutoStart));
  }
}
