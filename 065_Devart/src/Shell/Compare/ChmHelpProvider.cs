/*
 * Opens and closes the application's compiled HTML Help file through the native HtmlHelp API,
 * mapping string keywords to numeric topic IDs. The help file path and the keyword map are built
 * once in the static constructor. The ShowHelp overloads open either the contents or a context
 * topic, and CloseHelp sends a close only when it finds a help window that belongs to this
 * process.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Shell.Compare
{
	public static class ChmHelpProvider
	{
		#region Constants
		public static readonly string PreventAppClosingDialog = "Devart.CodeCompare.PreventAppClosingDialog";
		public static readonly string EnvironmentChoiceDialog = "Devart.CodeCompare.EnvironmentChoiceDialog";
		public static readonly string ResultChoiceDialog = "Devart.CodeCompare.ResultChoiceDialog";
		public static readonly string IdenticalFilesDialog = "Devart.CodeCompare.IdenticalFilesDialog";
		public static readonly string FolderCompare = "Devart.CodeCompare.Studio.FolderCompare";
		public static readonly string DifferenceExplorer = "Devart.CodeCompare.DifferenceExplorer";
		public static readonly string CloseWindowByESC = "Devart.CodeCompare.CloseWindowByESC";

		/// <summary>
		/// Standard HtmlHelp command codes that show the table of contents, open a topic by context
		/// ID and close all help windows.
		/// </summary>
		private const int HH_DISPLAY_TOC = 1;
		private const int HH_HELP_CONTEXT = 15;
		private const int HH_CLOSE_ALL = 18;
		#endregion

		#region Fields
		private static readonly string fileName;
		private static Dictionary<string, int> map;
		#endregion

		#region Constructor
		static ChmHelpProvider()
		{
			// The .chm file is expected in the same folder as the executing assembly.
			fileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\CodeCompare.chm";

			map = new Dictionary<string, int>();
			map.Add(PreventAppClosingDialog, 1601);
			map.Add(EnvironmentChoiceDialog, 1602);
			map.Add(ResultChoiceDialog, 1603);
			map.Add(IdenticalFilesDialog, 1604);
			map.Add(DifferenceExplorer, 1503);
			map.Add(CloseWindowByESC, 1605);
		}
		#endregion Constructor

		#region Methods
		public static void ShowHelp()
		{
			HandleRef hwnd = new HandleRef(null, UnsafeNativeMethods.GetDesktopWindow());
			UnsafeNativeMethods.HtmlHelp(hwnd, fileName, HH_DISPLAY_TOC, 0);
		}
		public static void ShowHelp(Control parent, string keyWord)
		{
			ShowHelp(parent, GetTopicId(keyWord));
		}
		public static void ShowHelp(Control parent, int topicId)
		{
			// The desktop window is passed as the owner handle, so parent takes no part in the
			// call.
			HandleRef hwnd = new HandleRef(null, UnsafeNativeMethods.GetDesktopWindow());
			UnsafeNativeMethods.HtmlHelp(hwnd, fileName, HH_HELP_CONTEXT, topicId);
		}

		public static void CloseHelp()
		{
			object param = null;
			if (!UnsafeNativeMethods.EnumWindows(
				delegate(IntPtr hWnd, ref object obj)
				{
					// Sixteen characters are enough to compare against the nine-character class
					// name of help windows.
					StringBuilder className = new StringBuilder(16);
					UnsafeNativeMethods.GetClassName(hWnd.ToInt32(), className, className.Capacity - 1);
					if (className.ToString() == "HH Parent")
					{
						uint procId = 0;
						UnsafeNativeMethods.GetWindowThreadProcessId(hWnd, out procId);
						// Returning false stops the enumeration, which makes EnumWindows return
						// false and so triggers the close below.
						if (procId == UnsafeNativeMethods.GetCurrentProcessId())
							return false;
					}

					return true;
				}
			, ref param))
			{
				HandleRef hwnd = new HandleRef(null, UnsafeNativeMethods.GetDesktopWindow());
				UnsafeNativeMethods.HtmlHelp(hwnd, fileName, HH_CLOSE_ALL, 0);
			}
		}
		private static int GetTopicId(string keyWord)
		{
			if (map.ContainsKey(keyWord))
				return map[keyWord];
			// Any keyword not in the map, including FolderCompare, falls back to topic 117.
			return 117;
		}
		#endregion Methods
	}
}
