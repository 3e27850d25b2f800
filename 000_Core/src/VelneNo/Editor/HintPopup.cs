using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The hint window beside a completion list (CompletionDropDown.HintPopupView): shows the
  /// lines of its Source (a StringValueList holding the hint of the selected item), sized to fit.
  /// </summary>
  internal class HintPopup : SuggestionForm
  {
    private Label hintLabel;

    public HintPopup(SyntaxEditor editor) : base(editor)
    {
      FormBorderStyle = FormBorderStyle.None;
    }

    /// <summary>The control that shows the hint (the window itself until its label is made).</summary>
    public Control PopupControl
    {
      get { return hintLabel != null ? (Control)hintLabel : this; }
    }

    protected override Control CreateListControl()
    {
      hintLabel = new Label();
      hintLabel.AutoSize = false;
      hintLabel.Padding = new Padding(2);
      hintLabel.BackColor = SystemColors.Info;
      hintLabel.ForeColor = SystemColors.InfoText;
      hintLabel.BorderStyle = BorderStyle.FixedSingle;
      return hintLabel;
    }

    /// <summary>The text shown: the source's item texts, one a line.</summary>
    public string GetHintText()
    {
      IItemCollection items = Source;
      if (items == null)
        return string.Empty;
      StringBuilder builder = new StringBuilder();
      for (int i = 0; i < items.Count; i++)
      {
        if (i > 0)
          builder.Append(Environment.NewLine);
        builder.Append(items.GetItemText(i));
      }
      return builder.ToString();
    }

    /// <summary>Takes the source's text again and fits the window to it.</summary>
    public override void Reset()
    {
      base.Reset();
      if (hintLabel == null)
        return;
      hintLabel.Text = GetHintText();
      Size size = TextRenderer.MeasureText(hintLabel.Text.Length > 0 ? hintLabel.Text : " ", hintLabel.Font);
      ClientSize = new Size(size.Width + hintLabel.Padding.Horizontal + 2, size.Height + hintLabel.Padding.Vertical + 2);
    }
  }
}
