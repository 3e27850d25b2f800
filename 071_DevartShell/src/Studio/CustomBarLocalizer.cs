/*
 * Installs itself as the active BarLocalizer for the length of a customization session, so the
 * bars framework takes the shared BarCustomizationControl from CreateCustomizationControl. All
 * other strings come from the localizer that was active before, which is restored when
 * BarCustomization is set to null.
 */
using DevExpress.XtraBars.BarTabControl;
using DevExpress.XtraBars.Customization;
using Devart.Shell.Common;
using DevExpress.XtraBars.Localization;
using DevExpress.Utils.Localization;
using Devart.Shell.UI;

namespace Devart.Shell.Studio
{
	public class CustomBarLocalizer : BarLocalizer
	{
		public CustomBarLocalizer() { }

		/// <summary>
		/// The single live instance, or null when no session is active.
		/// </summary>
		static CustomBarLocalizer localizer;
		BarCustomizationControl barCustomization;
		BarLocalizer internalLocalizer;

		public static BarCustomizationControl BarCustomization
		{
			get
			{
				if (localizer == null)
					CreateLocalizer();

				return localizer.barCustomization;
			}
			set
			{
				// Expects the getter to have created the localizer first.
				localizer.barCustomization = value;

				if (value == null)
					DestroyLocalizer();
			}
		}

		static void CreateLocalizer()
		{
			localizer = new CustomBarLocalizer();
			localizer.barCustomization = new BarCustomizationControl();
			// Saves the previously active localizer before replacing it; DestroyLocalizer restores
			// it and GetLocalizedString forwards to it.
			localizer.internalLocalizer = Active;
			Active = localizer;
		}

		static void DestroyLocalizer()
		{
			Active = localizer.internalLocalizer;
			localizer = null;
		}

		public override string GetLocalizedString(BarString id)
		{
			return internalLocalizer.GetLocalizedString(id);
		}

		protected override CustomizationControl CreateCustomizationControl()
		{
			return BarCustomization;
		}
	}
}
