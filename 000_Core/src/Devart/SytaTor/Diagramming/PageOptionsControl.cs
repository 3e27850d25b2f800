using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// Edits a diagram's page options, written from 037's page settings page: the paper (from the printer's sizes),
  /// the orientation, the margins in inches, and the header and footer texts. Each change is written to the options
  /// at once; the page that shows the control holds its option group out for editing.
  /// </summary>
  public class PageOptionsControl : ScalableControl
  {
    private readonly ComboBox paperComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
    private readonly RadioButton portraitRadio = new RadioButton { Text = "Portrait", AutoSize = true };
    private readonly RadioButton landscapeRadio = new RadioButton { Text = "Landscape", AutoSize = true };
    private readonly NumericUpDown leftMargin = MarginEdit(), topMargin = MarginEdit(), rightMargin = MarginEdit(), bottomMargin = MarginEdit();
    private readonly TextBox headerTextBox = new TextBox { Dock = DockStyle.Fill };
    private readonly TextBox footerTextBox = new TextBox { Dock = DockStyle.Fill };
    private PageOptions options;
    private bool loading;

    public PageOptionsControl()
    {
      TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, AutoSize = true };
      FlowLayoutPanel orientation = new FlowLayoutPanel { AutoSize = true };
      orientation.Controls.Add(portraitRadio);
      orientation.Controls.Add(landscapeRadio);
      AddRow(table, "Paper size:", paperComboBox);
      AddRow(table, "Orientation:", orientation);
      AddRow(table, "Left margin:", leftMargin, "Top margin:", topMargin);
      AddRow(table, "Right margin:", rightMargin, "Bottom margin:", bottomMargin);
      AddRow(table, "Header:", headerTextBox);
      AddRow(table, "Footer:", footerTextBox);
      Controls.Add(table);
      paperComboBox.SelectedIndexChanged += (sender, e) => Store();
      landscapeRadio.CheckedChanged += (sender, e) => Store();
      foreach (NumericUpDown edit in new[] { leftMargin, topMargin, rightMargin, bottomMargin })
        edit.ValueChanged += (sender, e) => Store();
      headerTextBox.TextChanged += (sender, e) => Store();
      footerTextBox.TextChanged += (sender, e) => Store();
    }

    /// <summary>Shows the options, offering the printer's paper sizes (and the options' own where the printer lacks it).</summary>
    public void SetOptions(PageOptions pageOptions, PrinterSettings printerSettings)
    {
      options = null;
      loading = true;
      try
      {
        paperComboBox.Items.Clear();
        int current = -1;
        int width = ToHundredths(pageOptions.PaperSize.Width), height = ToHundredths(pageOptions.PaperSize.Height);
        if (printerSettings != null)
        {
          foreach (PaperSize size in printerSettings.PaperSizes)
          {
            if (current < 0 && size.Width == width && size.Height == height)
              current = paperComboBox.Items.Count;
            paperComboBox.Items.Add(new PaperItem(size));
          }
        }
        if (current < 0)
        {
          current = paperComboBox.Items.Count;
          paperComboBox.Items.Add(new PaperItem(new PaperSize("Custom", width, height)));
        }
        paperComboBox.SelectedIndex = current;
        landscapeRadio.Checked = pageOptions.IsLandscape;
        portraitRadio.Checked = !pageOptions.IsLandscape;
        leftMargin.Value = ToInches(pageOptions.TopLeftMargins.Width);
        topMargin.Value = ToInches(pageOptions.TopLeftMargins.Height);
        rightMargin.Value = ToInches(pageOptions.BottomRightMargins.Width);
        bottomMargin.Value = ToInches(pageOptions.BottomRightMargins.Height);
        headerTextBox.Text = pageOptions.HeaderText ?? string.Empty;
        footerTextBox.Text = pageOptions.FooterText ?? string.Empty;
      }
      finally
      {
        loading = false;
      }
      options = pageOptions;
    }

    private void Store()
    {
      if (loading || options == null)
        return;
      PaperItem paper = paperComboBox.SelectedItem as PaperItem;
      if (paper != null)
        options.PaperSize = new SizeD(paper.Size.Width, paper.Size.Height, MeasurementUnits.HundredthOfInchUnit);
      options.IsLandscape = landscapeRadio.Checked;
      options.TopLeftMargins = new SizeD((double)leftMargin.Value * 100, (double)topMargin.Value * 100, MeasurementUnits.HundredthOfInchUnit);
      options.BottomRightMargins = new SizeD((double)rightMargin.Value * 100, (double)bottomMargin.Value * 100, MeasurementUnits.HundredthOfInchUnit);
      options.HeaderText = headerTextBox.Text;
      options.FooterText = footerTextBox.Text;
    }

    private static int ToHundredths(Dimension dimension)
    {
      return (int)Math.Round(dimension.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value);
    }

    private static decimal ToInches(Dimension dimension)
    {
      return Math.Min(10m, Math.Max(0m, Math.Round((decimal)dimension.ConvertToUnit(MeasurementUnits.HundredthOfInchUnit).Value / 100m, 2)));
    }

    private static NumericUpDown MarginEdit()
    {
      return new NumericUpDown { DecimalPlaces = 2, Increment = 0.1m, Minimum = 0, Maximum = 10, Width = 70 };
    }

    private static void AddRow(TableLayoutPanel table, string caption, Control control, string caption2 = null, Control control2 = null)
    {
      int row = table.RowCount++;
      table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
      table.Controls.Add(control, 1, row);
      if (control2 == null)
      {
        table.SetColumnSpan(control, 3);
        return;
      }
      table.Controls.Add(new Label { Text = caption2, AutoSize = true, Anchor = AnchorStyles.Left }, 2, row);
      table.Controls.Add(control2, 3, row);
    }

    private sealed class PaperItem
    {
      public PaperItem(PaperSize size)
      {
        Size = size;
      }

      public PaperSize Size { get; private set; }

      public override string ToString()
      {
        return Size.PaperName;
      }
    }
  }
}
