/*
 * Persists per-dialog window position and size, plus arbitrary named values, under a current-user
 * registry subkey built from a fixed base path plus the given name. SaveFormLayout writes four
 * integer values that RestoreFormLayout reads back, so both must be called with the same name;
 * forms here pass their Name, saving on close and restoring on load. LoadValue and
 * RestoreFormLayout fall back to defaults when the subkey does not exist.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
   internal static class FormLayoutStore
   {
	  private static string RegistryPath = "Software\\Devart\\SSIS Data Flow Components\\Dialogs\\";
	  private static string LocationXKey = "Location.X";
	  private static string LocationYKey = "Location.Y";
	  private static string WidthKey = "Size.Width";
	  private static string HeightKey = "Size.Height";
	  private static string SplitterDistanceKey = "Filter.SplitterDistance";

	  public static void SaveFormLayout(string name, Form form)
	  {
		 Check.ThrowIfNullOrEmpty(name, "name");
		 Check.ThrowIfNull((object)form, "form");
		 // CreateSubKey opens the key or creates it, so the first save for a name makes the
		 // subkey.
		 using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(FormLayoutStore.RegistryPath + name))
		 {
			registryKey.SetValue(FormLayoutStore.LocationXKey, (object)form.Location.X);
			registryKey.SetValue(FormLayoutStore.LocationYKey, (object)form.Location.Y);
			registryKey.SetValue(FormLayoutStore.WidthKey, (object)form.Size.Width);
			registryKey.SetValue(FormLayoutStore.HeightKey, (object)form.Size.Height);
		 }
	  }

	  public static void SaveValue(string name, string valueName, object value)
	  {
		 using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(FormLayoutStore.RegistryPath + name))
			registryKey.SetValue(valueName, value);
	  }

	  public static object LoadValue(string name, string valueName, object defaultValue)
	  {
		 // OpenSubKey returns null for a name never saved, so the default is returned then as well
		 // as for a missing value.
		 using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(FormLayoutStore.RegistryPath + name))
		 {
			if (registryKey != null)
			   return registryKey.GetValue(valueName, defaultValue);
		 }
		 return defaultValue;
	  }

	  public static bool RestoreFormLayout(string name, Form form)
	  {
		 Check.ThrowIfNullOrEmpty(name, "name");
		 Check.ThrowIfNull((object)form, "form");
		 using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(FormLayoutStore.RegistryPath + name))
		 {
			if (registryKey != null)
			{
			   // A missing X or Y keeps the form's current coordinate. The int casts rely on the
			   // values having been written as integers, as SaveFormLayout does.
			   form.Location = new Point((int)registryKey.GetValue(FormLayoutStore.LocationXKey, (object)form.Location.X), (int)registryKey.GetValue(FormLayoutStore.LocationYKey, (object)form.Location.Y));
			   int num1 = (int)registryKey.GetValue(FormLayoutStore.WidthKey, (object)-1);
			   int num2 = (int)registryKey.GetValue(FormLayoutStore.HeightKey, (object)-1);
			   // A missing width or height leaves the size unchanged, but the method still returns
			   // true because the subkey exists.
			   if (num1 != -1 && num2 != -1)
				  form.Size = new Size(num1, num2);
			   return true;
			}
		 }
		 return false;
	  }

	  /// <summary>
	  /// Sets a form's size, deriving a missing (-1) dimension from the screen's working area times
	  /// its ratio. For example, width -1, widthRatio 0.5, a working area 1600 wide and a form 600
	  /// wide give width 800 and delta 200, so the form moves 100 left; a height delta of 50 moves
	  /// it up by (int)(50/1.8)=27. A -1 dimension with a non-positive ratio throws
	  /// ArgumentException.
	  /// </summary>
	  private static void ResizeForm(
	Form form,
	int width,
	int height,
	double widthRatio,
	double heightRatio)
	  {
		 int num1 = 0;
		 int num2 = 0;
		 if (width == -1 || height == -1)
		 {
			Rectangle workingArea = Screen.FromControl((System.Windows.Forms.Control)form).WorkingArea;
			if (widthRatio > 0.0)
			   width = (int)((double)workingArea.Width * widthRatio);
			else if (width == -1)
			   throw new ArgumentException();
			if (heightRatio > 0.0)
			   height = (int)((double)workingArea.Height * heightRatio);
			else if (height == -1)
			   throw new ArgumentException();
			num1 = width - form.Size.Width;
			num2 = height - form.Size.Height;
		 }
		 form.Size = new Size(width, height);
		 // Explicit sizes leave both deltas at 0, so the form is only resized; any zero delta
		 // skips the move.
		 if (num1 == 0 || num2 == 0)
			return;
		 Point location = form.Location;
		 int num3 = location.X - num1 / 2;
		 location = form.Location;
		 int num4 = location.Y - (int)((double)num2 / 1.8);
		 form.Location = new Point(num3, num4);
	  }
   }
}
