// Stand-in for the DevExpress.XtraEditors ColorEdit: an editor of a Color. Its text names the colour (the
// properties' NullText while the colour is Empty), a swatch of the colour is drawn at its left, and its drop-down
// button (or a click on the text) opens the Windows colour dialog to pick another.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public class ColorEdit : PopupBaseEdit
  {
    private const int SwatchWidth = 20;
    private bool popupOpen;

    /// <summary>Raised after the colour (the edit value) changed.</summary>
    public event EventHandler ColorChanged;

    public ColorEdit()
    {
      Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      ButtonClick += delegate { ShowPopup(); };
      InnerControl.Click += delegate { ShowPopup(); };
      base.EditValue = Color.Empty;
    }

    public new RepositoryItemColorEdit Properties
    {
      get { return (RepositoryItemColorEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemColorEdit();
    }

    /// <summary>The edited colour: the edit value, a Color or (StoreColorAsInteger) its ARGB value; Empty for none.</summary>
    public Color Color
    {
      get { return RepositoryItemColorEdit.ToColor(EditValue); }
      set { EditValue = Properties.StoreColorAsInteger ? (object)value.ToArgb() : value; }
    }

    public override bool IsPopupOpen
    {
      get { return popupOpen; }
    }

    /// <summary>Shows the colour dialog on the current colour; OK takes the colour picked.</summary>
    public override void ShowPopup()
    {
      if (popupOpen || Properties.ReadOnly || !Enabled)
        return;
      System.ComponentModel.CancelEventArgs query = new System.ComponentModel.CancelEventArgs();
      Properties.RaiseQueryPopUp(this, query);
      if (query.Cancel)
        return;
      popupOpen = true;
      Properties.RaisePopup(this, EventArgs.Empty);
      Color picked = Color;
      bool accepted;
      try
      {
        using (ColorDialog dialog = new ColorDialog())
        {
          dialog.FullOpen = true;
          dialog.AnyColor = true;
          if (!Color.IsEmpty && Color.A == 255)
            dialog.Color = Color;
          accepted = dialog.ShowDialog(FindForm()) == DialogResult.OK;
          if (accepted)
            picked = dialog.Color;
        }
      }
      finally
      {
        popupOpen = false;
      }
      CloseUpEventArgs args = new CloseUpEventArgs(picked, accepted);
      Properties.RaiseCloseUp(this, args);
      if (args.AcceptValue)
        Color = RepositoryItemColorEdit.ToColor(args.Value);
    }

    protected override void OnEditValueChanged()
    {
      base.OnEditValueChanged();
      Invalidate();
      if (ColorChanged != null)
        ColorChanged(this, EventArgs.Empty);
    }

    /// <summary>Keeps room at the left for the swatch.</summary>
    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      Padding = new Padding(Padding.Left + SwatchWidth, Padding.Top, Padding.Right, Padding.Bottom);
    }

    /// <summary>Shows the text for the colour as the settings say by now (a NullText set after the colour).</summary>
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      SyncInnerFromValue();
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Rectangle swatch = new Rectangle(Padding.Left - SwatchWidth + 2, 3, SwatchWidth - 5, Math.Max(1, Height - 7));
      Color color = Color;
      if (!color.IsEmpty && color.A > 0)
      {
        using (SolidBrush brush = new SolidBrush(Enabled ? color : ControlPaint.Light(color)))
          e.Graphics.FillRectangle(brush, swatch);
      }
      ControlPaint.DrawBorder(e.Graphics, swatch, Enabled ? SystemColors.ControlDark : SystemColors.ControlLight, ButtonBorderStyle.Solid);
    }
  }
}
