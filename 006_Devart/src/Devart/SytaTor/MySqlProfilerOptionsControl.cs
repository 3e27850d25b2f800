using System;
using Devart.SytaTor.MySql;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor
{
  /// <summary>
  /// Provides a user interface for the
  /// <see cref="MySqlProfilerOptionGroup"/> options.
  /// </summary>
  [OptionPage(Id = "ProfilerGeneral", Resource = typeof(GlossaryRes), Name = "General", Category = "MySqlProfiler", Feature = "QueryProfilerModule")]
  [MySqlProfilerOptionPageCategory]
  public class MySqlProfilerOptionsControl : SqlProfilerOptionsControl
  {
    private DCheckEdit chkNoQueryCache;

    /// <summary>
    /// Initializes new instance of the
    /// <see cref="MySqlProfilerOptionsControl"/> class.
    /// </summary>
    public MySqlProfilerOptionsControl() : base("MySqlProfiler")
    {

    }

    /// <exclude/>
    protected override void FillProfilerPane(DTableLayoutPanel tlpMain)
    {
      // The row is added before the base fills its rows, so the grid already has room when the
      // checkbox goes into row 3.
      tlpMain.RowCount++;
      base.FillProfilerPane(tlpMain);
      chkNoQueryCache = new DCheckEdit { Name = "chkNoQueryCache", Text = MySqlRes.MySqlProfilerOptionsControl_chkNoQueryCache_Text};
      // Placed in column 0, row 3, below the rows the base pane fills, and indented one level
      // under them.
      tlpMain.Controls.Add(Paddings.Indent(chkNoQueryCache, System.Windows.Forms.AnchorStyles.Left, 1), 0, 3);
    }

    /// <summary>
    /// Loads previously saved settings into the dialog's controls.
    /// </summary>
    /// <remarks>
    /// All inheriting controls should handle this method appropriately.
    /// </remarks>
    public override void LoadToControls()
    {
      base.LoadToControls();

      // Convert.ToBoolean turns a null stored value into false, so a missing setting shows as
      // unchecked.
      chkNoQueryCache.Checked = Convert.ToBoolean(OptionGroup.GetValue("NoQueryCache"));
    }

    /// <summary>
    /// Applies changes to the base options group, that
    /// the <see cref="IOptionsControl"/> edits.
    /// </summary>
    /// <remarks>
    /// All inheriting controls should handle this method appropriately.
    /// </remarks>
    public override void ApplyChanges()
    {
      // The option value is written before the base applies its changes, so the group holds the
      // new value when the base commits.
      OptionGroup.SetValue("NoQueryCache", chkNoQueryCache.Checked);

      base.ApplyChanges();
    }
  }

}
