/*
 * Turns XAML markup into a System.Drawing image or a WPF element. The Load overloads fill in a
 * zero size and DefaultBackColor and then end in one method. That method rewrites fixed color
 * codes in the markup through AdjustColors and renders the result, on the SyncInvoke thread when
 * one is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;

namespace Devart.Shell.Common
{
	public class XamlImage
	{
		public static System.Drawing.Color DefaultBackColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// With no visual style service registered, the system control color is used in
				// place of the skin's window color.
				IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
				if (visualStyleService == null)
				{
					return System.Drawing.SystemColors.Control;
				}
				return visualStyleService.GetColor(SkinColors.WindowColorKey);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Drawing.Image Load(string xamlString, bool useSystemDpi = true)
		{
			// A width and height of 0 are passed on to the renderer unchanged.
			return XamlImage.Load(xamlString, 0, 0, XamlImage.DefaultBackColor, useSystemDpi);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Drawing.Image Load(string xamlString, int width, int height, bool useSystemDpi = true)
		{
			return XamlImage.Load(xamlString, width, height, XamlImage.DefaultBackColor, useSystemDpi);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Drawing.Image Load(string xamlString, System.Drawing.Color backColor, bool useSystemDpi = true)
		{
			return XamlImage.Load(xamlString, 0, 0, backColor, useSystemDpi);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Drawing.Image Load(string xamlString, int width, int height, System.Drawing.Color backColor, bool useSystemDpi = true)
		{
			// Colors are adjusted on each call, before parsing, so the back color and dark-theme
			// check are read at render time.
			Func<System.Drawing.Image> render = () => XamlImageRenderer.Render(XmlReader.Create(new StringReader(XamlImage.AdjustColors(xamlString, backColor))), width, height, useSystemDpi);
			// When a SyncInvoke object exists and reports that the caller is on another thread,
			// rendering is marshalled through Invoke and the returned object is cast to Image.
			// Otherwise it runs on the calling thread.
			if (ServiceManager.SyncInvoke != null && ((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
			{
				return (System.Drawing.Image)((ISynchronizeInvoke)ServiceManager.SyncInvoke).Invoke(render, null);
			}
			return render();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static FrameworkElement LoadFrameworkElement(string xamlString)
		{
			return XamlImage.LoadFrameworkElement(xamlString, 0, 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static FrameworkElement LoadFrameworkElement(string xamlString, int width, int height)
		{
			// This path skips AdjustColors, so the markup's colors are kept as written.
			FrameworkElement frameworkElement = null;
			try
			{
				// If the root is not a FrameworkElement, the cast gives null. That null is
				// returned when both sizes are 0, and otherwise setting a size throws and the
				// catch returns null.
				frameworkElement = (XamlReader.Load(XmlReader.Create(new StringReader(xamlString))) as FrameworkElement);
				if (width > 0)
				{
					frameworkElement.Width = (double)width;
				}
				if (height > 0)
				{
					frameworkElement.Height = (double)height;
				}
			}
			catch
			{
				return null;
			}
			return frameworkElement;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string AdjustColors(string xamlString, System.Drawing.Color backColor)
		{
			StringBuilder stringBuilder = new StringBuilder(xamlString);
			// Formats the back color as eight ARGB hex digits. For example A=255, R=30, G=30, B=30
			// gives "FF1E1E1E".
			string newValue = string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}{3:X2}", backColor.A, backColor.R, backColor.G, backColor.B);
			// The full eight-digit code is replaced before the dark-theme six-digit "F6F6F6" rule
			// runs, so that later rule does not alter these occurrences.
			stringBuilder.Replace("FFF6F6F6", newValue);
			// This keeps the last six digits and sets the leading two hex digits to 00.
			stringBuilder.Replace("FFF0EFF1", "00F0EFF1");
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			// In a dark style, each listed six-digit sequence is swapped for its paired value.
			// These are plain substring replacements applied in order, so each sees the output of
			// the ones before it.
			if (visualStyleService != null && visualStyleService.IsDark)
			{
				stringBuilder.Replace("424242", "C4C4C4");
				stringBuilder.Replace("F6F6F6", "252526");
				stringBuilder.Replace("388A34", "8DD28A");
				stringBuilder.Replace("A1260D", "F2806A");
				stringBuilder.Replace("00539C", "7AC1FF");
				stringBuilder.Replace("C27D1A", "F0CA94");
				stringBuilder.Replace("DCB67A", "D7AC6A");
				stringBuilder.Replace("0095D7", "40C4FF");
				stringBuilder.Replace("9B4F96", "B975B5");
				stringBuilder.Replace("672878", "B688DA");
				stringBuilder.Replace("E04C06", "F97B41");
				stringBuilder.Replace("879636", "C1CF7A");
				stringBuilder.Replace("BD1E2D", "E45765");
			}
			return stringBuilder.ToString();
		}
	}
}
