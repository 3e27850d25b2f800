namespace Devart.Shell.Studio.Forms
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.IO;
	using DevExpress.Utils.Svg;
	using DevExpress.XtraSplashScreen;
	using Devart.Shell;
	using Devart.Shell.Common.Utils;

	/// <summary>
	/// Splash screen window.
	/// </summary>
	internal class SplashScreen : DevExpress.XtraSplashScreen.SplashScreen
	{
		/// <summary>
		/// Initialize a new instance of the <see cref="SplashScreen"/> class.
		/// </summary>
		public SplashScreen()
		{
			// The cast throws if the shell's init parameters are not StudioInitParameters.
			StudioInitParameters initParameters = (StudioInitParameters)ServiceManager.Shell.InitParameters;
			SplashImageOptions.SvgImage = CreateSplashImage(ServiceManager.Shell.ProductInfo, initParameters.SplashLogo);
			ShowMode = ShowMode.Image;
		}

		private static SvgImage CreateSplashImage(IProductInfo productInfo, SvgImage svgLogo)
		{
			Guard.ArgumentNotNull(svgLogo, "svgLogo");
			string title = productInfo.GetString(ProductInfoString.ProductName);
			string titleLine1 = productInfo.GetString(ProductInfoString.ProductLine1);
			string titleLine2 = title.StartsWith(titleLine1) ? title.Substring(titleLine1.Length).TrimStart() : string.Empty;
			string copyRight = $"© 1997 - {DateTime.Now.Year} {productInfo.GetString(ProductInfoString.Copyright)}";
			var version = productInfo.Version;
			bool isBeta = productInfo.BuildType == BuildType.Beta;
			// Hue comes from the first non-empty polygon fill found depth-first under the logo's
			// first element; when none is found, #000000 gives hue 0.
			float positionInHue = System.Drawing.ColorTranslator.FromHtml(GetFirstFill(svgLogo.Elements[0]) ?? "#000000").GetHue();
			using (Stream stream = new MemoryStream(Devart.Shell.Images.ShellImages.SplashTemplate))
			{
				// The first matching id wins, and ids compare case-insensitively.
				return new SvgImage(stream).Clone((element, table) =>
				{
					if (IsHasIdName(element, "ProductTitleLine1"))
					{
						ReplaceString(element, titleLine1);
					}
					else if (IsHasIdName(element, "ProductTitleLine2"))
					{
						ReplaceString(element, titleLine2);
					}
					else if (IsHasIdName(element, "Version"))
					{
						string versionText = $"{GlossaryRes.Version}: {version.Major}.{version.Minor}.{version.Build}";
						ReplaceString(element, versionText);
					}
					else if (IsHasIdName(element, "Beta"))
					{
						ReplaceString(element, isBeta ? "BETA" : productInfo.GetString(ProductInfoString.Edition).ToString().ToUpperInvariant());
					}
					else if (IsHasIdName(element, "Copyright"))
					{
						ReplaceString(element, copyRight);
					}
					else if (IsHasIdName(element, "LogoHolder"))
					{
						// Only the children of the logo's first SvgRoot are added; without one the
						// holder stays empty.
						int index = svgLogo.Elements.FindIndex(e => e is SvgRoot);
						if (index >= 0)
						{
							foreach (SvgElement item in svgLogo.Elements[index].Elements)
							{
								element.Elements.Add(item);
							}
						}
					}
					else if (IsHasIdName(element, "substrate"))
					{
						UpdateHsvColor("Fill", positionInHue, table);
					}
					else
					{
						// Matches ids rg-1-1 through rg-6-2; setting i to 7 and breaking ends both
						// loops after the first match.
						for (int i = 1; i < 7; i++)
						{
							for (int j = 1; j < 3; j++)
							{
								if (IsHasIdName(element, $"rg-{i}-{j}"))
								{
									UpdateHsvColor("StopColor", positionInHue, table);
									i = 7;
									break;
								}
							}
						}
					}
				});
			}
		}

		private static void UpdateHsvColor(string key, float position, Hashtable table)
		{
			// GetBrightness is (max+min)/2, the HSL lightness, so only the hue changes.
			var oldColor = System.Drawing.ColorTranslator.FromHtml(table[key].ToString());
			table[key] = System.Drawing.ColorTranslator.ToHtml(ColorFromHsl(0, position, oldColor.GetSaturation(), oldColor.GetBrightness()));
		}

		/// <summary>
		/// Overwrites the element's first child, so each template text element must already have
		/// one.
		/// </summary>
		private static void ReplaceString(SvgElement element, string value)
		{
			SvgContent content = new SvgContent();
			Accessor.Set(content, "Content", value);
			element.Elements[0] = content;
		}

		private static string GetFirstFill(SvgElement element)
		{
			if (element is SvgPolygon && !string.IsNullOrEmpty(element.Fill))
			{
				return element.Fill;
			}

			foreach (SvgElement item in element.Elements)
			{
				string fill = GetFirstFill(item);
				if (!string.IsNullOrEmpty(fill))
				{
					return fill;
				}
			}

			return null;
		}

		private static bool IsHasIdName(SvgElement element, string name) => string.Equals(element.Id, name, StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// Converts HSL to RGB by picking the 60-degree hue sector and ordering the max, middle and
		/// min channels for it; out-of-range arguments throw.
		/// </summary>
		private static Color ColorFromHsl(int alpha, float hue, float saturation, float lighting)
		{
			if (alpha < 0 || alpha > 255)
			{
				throw new ArgumentOutOfRangeException("alpha");
			}

			if (hue < 0f || hue > 360f)
			{
				throw new ArgumentOutOfRangeException("hue");
			}

			if (saturation < 0f || saturation > 1f)
			{
				throw new ArgumentOutOfRangeException("saturation");
			}

			if (lighting < 0f || lighting > 1f)
			{
				throw new ArgumentOutOfRangeException("lighting");
			}

			if (saturation == 0f)
			{
				int gray = Convert.ToInt32(lighting * 255f);
				return Color.FromArgb(alpha, gray, gray, gray);
			}

			float max;
			float min;
			if (lighting > 0.5)
			{
				max = lighting - lighting * saturation + saturation;
				min = lighting + lighting * saturation - saturation;
			}
			else
			{
				max = lighting + lighting * saturation;
				min = lighting - lighting * saturation;
			}

			int sector = (int)Math.Floor((double)(hue / 60f));
			if (hue >= 300f)
			{
				hue -= 360f;
			}

			hue /= 60f;
			// Turns hue into the sector's local offset. For hue 120, saturation 1 and lightness
			// 0.5, max is 1 and min is 0; sector 2 subtracts 2 from hue 2, so middle equals min
			// and case 2 gives (0, 255, 0).
			hue -= 2f * (float)Math.Floor((double)((sector + 1f) % 6f / 2f));
			float middle = sector % 2 == 0 ? hue * (max - min) + min : min - hue * (max - min);

			int high = Convert.ToInt32(max * 255f);
			int mid = Convert.ToInt32(middle * 255f);
			int low = Convert.ToInt32(min * 255f);
			switch (sector)
			{
				case 1:
					return Color.FromArgb(alpha, mid, high, low);
				case 2:
					return Color.FromArgb(alpha, low, high, mid);
				case 3:
					return Color.FromArgb(alpha, low, mid, high);
				case 4:
					return Color.FromArgb(alpha, mid, low, high);
				case 5:
					return Color.FromArgb(alpha, high, low, mid);
				default:
					return Color.FromArgb(alpha, high, mid, low);
			}
		}
	}
}
