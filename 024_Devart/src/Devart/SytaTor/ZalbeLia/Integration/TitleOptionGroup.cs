/*
 * Declares the TitleOptions option group with five settings: a window-title switch and its
 * template, a document-title switch and its template, and a tab-width switch. The constructor
 * registers each key with its initial value, and SetDefaults writes the same values back, so the
 * two lists must stay in step.
 */
namespace Devart.SytaTor.ZalbeLia.Integration
{
    using System.ComponentModel;
    using Devart.Shell;
    using Devart.Shell.Common.OptionGroup;

    [LicenseProvider(typeof(AddinLicenseProvider))]
    [OptionGroup(Name = "TitleOptions")]
    public class TitleOptionGroup : SimpleOptionGroup
    {
        /// <summary>
        /// Runs once before the type is first used; if LicenseManager.Validate finds no valid
        /// license it throws, and the group cannot be created.
        /// </summary>
        static TitleOptionGroup()
        {
            LicenseManager.Validate(typeof(TitleOptionGroup));
        }

        public TitleOptionGroup()
        {
            AddOption("ChangeWindowTitle", true);
            AddOption("WindowTitleTemplate", "[$Project$ - ]$File$[ - $Server$.$Database$ ($User$)]");
            AddOption("ChangeDocumentTitle", true);
            AddOption("DocumentTitleTemplate", "$File$[ - $Server$.$Database$ ($User$)]");
            AddOption("AutoAdjustTabsWidth", false);
        }

        public override void SetDefaults()
        {
            // The base reset runs first so that these explicit values are the ones left in place.
            base.SetDefaults();
            SetValue("ChangeWindowTitle", true);
            SetValue("WindowTitleTemplate", "[$Project$ - ]$File$[ - $Server$.$Database$ ($User$)]");
            SetValue("ChangeDocumentTitle", true);
            SetValue("DocumentTitleTemplate", "$File$[ - $Server$.$Database$ ($User$)]");
            SetValue("AutoAdjustTabsWidth", false);
        }
    }
}
