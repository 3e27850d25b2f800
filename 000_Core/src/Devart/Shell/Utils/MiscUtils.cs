using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Devart.Common;
using Microsoft.Win32;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// MiscUtils under the namespace that the files of the shell's other version name it by;
  /// each member is that of Devart.Shell.Common.Utils.MiscUtils.
  /// </summary>
  public static partial class MiscUtils
  {
    public static long StartTiming()
    {
      return Devart.Shell.Common.Utils.MiscUtils.StartTiming();
    }

    public static double FinishTiming(long start)
    {
      return Devart.Shell.Common.Utils.MiscUtils.FinishTiming(start);
    }

    public static string FromBase64(string value)
    {
      return Devart.Shell.Common.Utils.MiscUtils.FromBase64(value);
    }

    public static bool IsFileDocument(string moniker)
    {
      return Devart.Shell.Common.Utils.MiscUtils.IsFileDocument(moniker);
    }

    public static bool CompareMonikers(string moniker1, string moniker2)
    {
      return Devart.Shell.Common.Utils.MiscUtils.CompareMonikers(moniker1, moniker2);
    }

    public static string GetShortCaption(string caption, object owner)
    {
      return Devart.Shell.Common.Utils.MiscUtils.GetShortCaption(caption, owner);
    }

    public static string RebuildMessage(string message, int maxWidth)
    {
      return Devart.Shell.Common.Utils.MiscUtils.RebuildMessage(message, maxWidth);
    }

    public static string TrimStart(StringBuilder text, params char[] trimChars)
    {
      return Devart.Shell.Common.Utils.MiscUtils.TrimStart(text, trimChars);
    }

    public static int IndexOf(StringBuilder text, int startIndex, string value)
    {
      return Devart.Shell.Common.Utils.MiscUtils.IndexOf(text, startIndex, value);
    }

    public static string GetRegexpPattern(string text, bool useWildCards, bool wholeWords, bool wholeText)
    {
      return Devart.Shell.Common.Utils.MiscUtils.GetRegexpPattern(text, useWildCards, wholeWords, wholeText);
    }

    public static void SetDataToClipboard(string text, bool copy)
    {
      Devart.Shell.Common.Utils.MiscUtils.SetDataToClipboard(text, copy);
    }

    public static void SetDataToClipboard(string text)
    {
      Devart.Shell.Common.Utils.MiscUtils.SetDataToClipboard(text);
    }

    public static void SetDataToClipboard(string text, string format)
    {
      Devart.Shell.Common.Utils.MiscUtils.SetDataToClipboard(text, format);
    }

    public static void SetSelectedObjects(ref ArrayList selection, object value, bool multiple)
    {
      Devart.Shell.Common.Utils.MiscUtils.SetSelectedObjects(ref selection, value, multiple);
    }

    public static IList<Process> GetCurrentProcessInstances()
    {
      return Devart.Shell.Common.Utils.MiscUtils.GetCurrentProcessInstances();
    }

    public static bool IsDefaultEmailClientSet()
    {
      return Devart.Shell.Common.Utils.MiscUtils.IsDefaultEmailClientSet();
    }

    public static string GetStringResource(RegistryKey key, string valueName, string defaultValue)
    {
      return Devart.Shell.Common.Utils.MiscUtils.GetStringResource(key, valueName, defaultValue);
    }

    public static Stream FindResourceStream(Assembly assembly, string resourceName)
    {
      return Devart.Shell.Common.Utils.MiscUtils.FindResourceStream(assembly, resourceName);
    }

    public static Icon ExtractAssociatedIcon(string extension, bool small)
    {
      return Devart.Shell.Common.Utils.MiscUtils.ExtractAssociatedIcon(extension, small);
    }

    public static void OpenLinkNewWindow(string url)
    {
      Devart.Shell.Common.Utils.MiscUtils.OpenLinkNewWindow(url);
    }

    public static void OpenLinkNewWindow(string url, object source)
    {
      Devart.Shell.Common.Utils.MiscUtils.OpenLinkNewWindow(url, source);
    }

    public static void OpenLinkNewWindow(IProductInfo productInfo, string url, object source)
    {
      Devart.Shell.Common.Utils.MiscUtils.OpenLinkNewWindow(productInfo, url, source);
    }

    public static bool ShowHelpFromF1Keyword(string keyword)
    {
      return Devart.Shell.Common.Utils.MiscUtils.ShowHelpFromF1Keyword(keyword);
    }

    public static object CreateInstanceWithContainer(string typeName, Guid containerId)
    {
      return Devart.Shell.Common.Utils.MiscUtils.CreateInstanceWithContainer(typeName, containerId);
    }

    public static T CreateInstanceWithContainer<T>(string typeName, Guid containerId)
    {
      return Devart.Shell.Common.Utils.MiscUtils.CreateInstanceWithContainer<T>(typeName, containerId);
    }

    public static IWindow GetWindowFromControl(Control control)
    {
      return Devart.Shell.Common.Utils.MiscUtils.GetWindowFromControl(control);
    }

    public static bool IsX86Edition
    {
      get { return Devart.Shell.Common.Utils.MiscUtils.IsX86Edition; }
    }

    public static Bitmap GetBitmap(Assembly assembly, string resourceName)
    {
      return Devart.Shell.Common.Utils.MiscUtils.GetBitmap(assembly, resourceName);
    }
  }
}
