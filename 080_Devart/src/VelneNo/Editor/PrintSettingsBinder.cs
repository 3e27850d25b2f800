/*
 * Keeps page-layout settings for a PageView, storing them in fields while detached and forwarding
 * them once attached. Two nested FontSettingsBinder objects are held through the page view's
 * bands, read with i() and written with a(object). Refresh reads every value from the page view
 * and then refreshes the nested binders it got, so a later Attach to another PageView carries the
 * same values and band binders over.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Security;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal class PrintSettingsBinder
	{
		private PageView pageView;

		/// <summary>
		/// Read from and written to FooterBand, whereas footerSettings below goes through
		/// HeaderBand.
		/// </summary>
		private FontSettingsBinder footerBandSettings;

		private FontSettingsBinder footerSettings;

		/// <summary>
		/// copies backs HeaderHeight and scale backs FooterHeight; their defaults come from
		/// Defaults.MinPageWidth and Defaults.RowHeight.
		/// </summary>
		private int copies = Defaults.MinPageWidth;

		private int scale = Defaults.RowHeight;

		/// <summary>
		/// Starts null and, unlike the two band binders, is pushed to the page view by Attach with
		/// no null check.
		/// </summary>
		private Margins margins;

		private Size paperSize;

		private PaperKind paperKind;

		private bool landscape;

		/// <summary>
		/// Backs ShowHeader, so the header shows by default.
		/// </summary>
		private bool collate = true;

		public PrintSettingsBinder()
		{
		}

		public PrintSettingsBinder(PageView pageView)
			: this()
		{
			this.pageView = pageView;
		}

		public virtual void Refresh()
		{
			if (pageView != null)
			{
				footerBandSettings = this.FooterBandSettings();
				footerSettings = this.FooterSettings();
				copies = this.Copies();
				landscape = this.Landscape();
				margins = this.Margins();
				paperKind = this.PaperKind();
				paperSize = this.PaperSize();
				collate = this.Collate();
				scale = this.Scale();
				// A band may hold no binder, and then its refresh is skipped.
				if (footerBandSettings != null)
				{
					footerBandSettings.Refresh();
				}
				if (footerSettings != null)
				{
					footerSettings.Refresh();
				}
			}
		}

		public virtual void Attach(PageView pageView)
		{
			// pageView is set first so each setter forwards; passing null detaches and keeps the
			// stored values.
			this.pageView = pageView;
			// A null band binder is stored but not pushed, so the band keeps what it held.
			this.SetFooterBandSettings(footerBandSettings);
			this.SetFooterSettings(footerSettings);
			this.SetCopies(copies);
			this.SetLandscape(landscape);
			this.SetMargins(margins);
			this.SetPaperKind(paperKind);
			this.SetPaperSize(paperSize);
			this.SetCollate(collate);
			this.SetScale(scale);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public FontSettingsBinder FooterBandSettings()
		{
			if (pageView == null)
			{
				return footerBandSettings;
			}
			// The band's stored object must be null or a FontSettingsBinder, since the cast is
			// direct and throws on any other type.
			return (FontSettingsBinder)(object)((PageBand)(object)pageView.FooterBand).i();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFooterBandSettings(FontSettingsBinder value)
		{
			footerBandSettings = value;
			if (pageView != null && value != null)
			{
				((PageBand)(object)pageView.FooterBand).a((object)value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public FontSettingsBinder FooterSettings()
		{
			if (pageView == null)
			{
				return footerSettings;
			}
			return (FontSettingsBinder)(object)((PageBand)(object)pageView.HeaderBand).i();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFooterSettings(FontSettingsBinder value)
		{
			footerSettings = value;
			if (pageView != null && value != null)
			{
				((PageBand)(object)pageView.HeaderBand).a((object)value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Copies()
		{
			if (pageView == null)
			{
				return copies;
			}
			return pageView.HeaderHeight;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCopies(int value)
		{
			copies = value;
			if (pageView != null)
			{
				pageView.HeaderHeight = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Scale()
		{
			if (pageView == null)
			{
				return scale;
			}
			return pageView.FooterHeight;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetScale(int value)
		{
			scale = value;
			if (pageView != null)
			{
				pageView.FooterHeight = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Margins Margins()
		{
			if (pageView == null)
			{
				return margins;
			}
			return pageView.Margins;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetMargins(Margins value)
		{
			margins = value;
			if (pageView != null)
			{
				pageView.Margins = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Size PaperSize()
		{
			if (pageView == null)
			{
				return paperSize;
			}
			return pageView.PaperSize;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPaperSize(Size value)
		{
			paperSize = value;
			if (pageView != null)
			{
				pageView.PaperSize = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public PaperKind PaperKind()
		{
			if (pageView == null)
			{
				return paperKind;
			}
			return pageView.PaperKind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPaperKind(PaperKind value)
		{
			paperKind = value;
			if (pageView != null)
			{
				pageView.PaperKind = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Landscape()
		{
			if (pageView == null)
			{
				return landscape;
			}
			return pageView.Landscape;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetLandscape(bool value)
		{
			landscape = value;
			if (pageView != null)
			{
				pageView.Landscape = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Collate()
		{
			if (pageView == null)
			{
				return collate;
			}
			return pageView.ShowHeader;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCollate(bool value)
		{
			collate = value;
			if (pageView != null)
			{
				pageView.ShowHeader = value;
			}
		}
	}
}
