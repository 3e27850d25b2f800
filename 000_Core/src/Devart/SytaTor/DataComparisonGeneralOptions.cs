using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
  /// <summary>
  /// The data comparison's General page (054's DataComparerGeneralOptionPage shows it; no file held it): the cache
  /// folder of the "DataComparisonCommon" group, the temporary folder or a folder of the user's own, with the
  /// captions its string table names (CommonServicesRes.DataComparisonGeneralOptions_*).
  /// </summary>
  public class DataComparisonGeneralOptions : BaseOptionsControl
  {
    private readonly Label lbSettings = new Label { Dock = DockStyle.Top };
    private readonly RadioButton rbTemp = new RadioButton { Dock = DockStyle.Top };
    private readonly RadioButton rbCustom = new RadioButton { Dock = DockStyle.Top };
    private readonly Label lbCacheFolder = new Label { Dock = DockStyle.Top };
    private readonly TextBox tbCacheFolder = new TextBox { Dock = DockStyle.Top };
    private readonly Button btnBrowse = new Button { Dock = DockStyle.Top };
    private DataComparisonCommonOptionGroup options;

    public DataComparisonGeneralOptions()
    {
      lbSettings.Text = CommonServicesRes.DataComparisonGeneralOptions_lbSettings_Text;
      rbTemp.Text = CommonServicesRes.DataComparisonGeneralOptions_rbTemp_Text;
      rbCustom.Text = CommonServicesRes.DataComparisonGeneralOptions_rbCustom_Text;
      lbCacheFolder.Text = CommonServicesRes.DataComparisonGeneralOptions_lbCacheFolder_Text;
      btnBrowse.Text = CommonServicesRes.DataComparisonGeneralOptions_btnBrowse_Text;
      rbCustom.CheckedChanged += (s, e) => tbCacheFolder.Enabled = btnBrowse.Enabled = rbCustom.Checked;
      btnBrowse.Click += (s, e) =>
      {
        using (var dialog = new FolderBrowserDialog { SelectedPath = tbCacheFolder.Text })
          if (dialog.ShowDialog(this) == DialogResult.OK)
            tbCacheFolder.Text = dialog.SelectedPath;
      };
      Controls.AddRange(new Control[] { btnBrowse, tbCacheFolder, lbCacheFolder, rbCustom, rbTemp, lbSettings });
    }

    public override void LoadToControls()
    {
      options = (DataComparisonCommonOptionGroup)ServiceManager.Options.StartEditGroup("DataComparisonCommon");
      rbCustom.Checked = options.UseCustomCacheFolder;
      rbTemp.Checked = !options.UseCustomCacheFolder;
      tbCacheFolder.Text = options.CacheFolder;
      tbCacheFolder.Enabled = btnBrowse.Enabled = rbCustom.Checked;
    }

    public override void ApplyChanges()
    {
      options.UseCustomCacheFolder = rbCustom.Checked;
      options.CacheFolder = tbCacheFolder.Text;
      ServiceManager.Options.FinishEditGroup("DataComparisonCommon", true);
    }

    public override void DiscardChanges()
    {
      base.DiscardChanges();
      ServiceManager.Options.FinishEditGroup("DataComparisonCommon", false);
    }
  }
}
