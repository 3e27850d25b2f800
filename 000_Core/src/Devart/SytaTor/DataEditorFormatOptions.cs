using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
  /// <summary>
  /// The data editor's Formatting page (054's DataEditorFormatOptionPage shows it; no file held it): the format of
  /// the dates the grid edits, the one format value of the "DataEditor" group (DateEditFormat).
  /// </summary>
  public class DataEditorFormatOptions : BaseOptionsControl
  {
    private readonly Label lbDateEditFormat = new Label { Dock = DockStyle.Top, Text = "DateEditFormat" };
    private readonly TextBox tbDateEditFormat = new TextBox { Dock = DockStyle.Top };
    private DataEditorOptionGroup options;

    public DataEditorFormatOptions()
    {
      Controls.AddRange(new Control[] { tbDateEditFormat, lbDateEditFormat });
    }

    public override void LoadToControls()
    {
      options = (DataEditorOptionGroup)ServiceManager.Options.StartEditGroup("DataEditor");
      tbDateEditFormat.Text = options.DateEditFormat;
    }

    public override void ApplyChanges()
    {
      options.DateEditFormat = tbDateEditFormat.Text;
      ServiceManager.Options.FinishEditGroup("DataEditor", true);
    }

    public override void DiscardChanges()
    {
      base.DiscardChanges();
      ServiceManager.Options.FinishEditGroup("DataEditor", false);
    }
  }
}
