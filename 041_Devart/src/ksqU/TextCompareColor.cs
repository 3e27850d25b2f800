/*
 * Holds drawing state for compare views and supplies their colors. DrawingCache is a property bag
 * of three colors, three integers, a control and two bitmaps, and it disposes the bitmaps in
 * ClearBitmaps and Dispose. CompareColorProvider fills the base ColorProvider's color table from
 * the current visual style service, mapping each compare color index to a skin color. It also
 * copies the border color into DiffPalette.
 */
namespace ksqU
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using Devart.SytaTor.TextComparer;
  using Devart.Shell;

  #region class DrawingCache

  /// <summary>
  /// The DrawingCache class.
  /// </summary>
  internal class DrawingCache : IDisposable
    {
        #region properties

        public Color FirstColor
        {
            get;
            set;
        }

        public Color SecondColor
        {
            get;
            set;
        }

        public Color ThirdColor
        {
            get;
            set;
        }

        public Control Control
        {
            get;
            set;
        }

        public Bitmap FirstBitmap
        {
            get;
            set;
        }

        public Bitmap SecondBitmap
        {
            get;
            set;
        }

        public int FirstValue
        {
            get;
            set;
        }

        public int SecondValue
        {
            get;
            set;
        }

        public int ThirdValue
        {
            get;
            set;
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Only the bitmaps are released here. The Control is not disposed.
        /// </summary>
        public void Dispose()
        {
            this.ClearBitmaps();
        }

        /// <summary>
        /// Each reference is set to null after disposal, so repeated calls do nothing. Callers also
        /// find null rather than a disposed bitmap.
        /// </summary>
        public void ClearBitmaps()
        {
            if (this.FirstBitmap != null)
            {
                this.FirstBitmap.Dispose();
                this.FirstBitmap = null;
            }

            if (this.SecondBitmap != null)
            {
                this.SecondBitmap.Dispose();
                this.SecondBitmap = null;
            }
        }

        #endregion methods
    }

  #endregion class DrawingCache

  #region class CompareColorProvider

  /// <summary>
  /// The CompareColorProvider class.
  /// </summary>
  internal class CompareColorProvider : Devart.Shell.Compare.ColorProvider
  {

    #region methods

    #region public

    /// <summary>
    /// Exposes the base class's protected UpdateColors to callers outside the class.
    /// </summary>
    public void RefreshColors()
    {
      this.UpdateColors();
    }

    /// <summary>
    /// Reads the Background entry, which SetColors fills from SkinColors.Control.
    /// </summary>
    public override Color GetDocumentBackgroundColor()
    {
      return this.GetColor(Devart.Shell.Compare.ColorIndex.Background);
    }
    #endregion public

    protected override void SetColors(System.Collections.Generic.Dictionary<Devart.Shell.Compare.ColorIndex, Color> colors)
    {
      IVisualStyleService service = ServiceManager.TryGetService<IVisualStyleService>();
      // With no visual style service, nothing is added and DiffPalette is left unchanged, so the
      // table stays as passed in.
      if (service == null)
      {
        return;
      }

      // The palette border uses the same skin color as Modified_Selection and HexDump_Fluff.
      DiffPalette.Instance.SetColor(DiffPaletteColors.Border, service.GetColor(SkinColors.Border));
      // Dictionary.Add throws ArgumentException on a duplicate key, so the dictionary passed in
      // must not already hold any of these indexes.
      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Modified_Selection, service.GetColor(SkinColors.Border));

      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_LineSelection, service.GetColor(SkinColors.BkgSelected));

      colors.Add(Devart.Shell.Compare.ColorIndex.Background, service.GetColor(SkinColors.Control));

      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Modified_NoFocusSelection, service.GetColor(SkinColors.BorderNoFocus));

      // Missed, inserted and modified-missed selections all share BkgSelected, or
      // BkgNoFocusSelected without focus, so they look alike.
      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Missed_Selection, service.GetColor(SkinColors.BkgSelected));
      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Missed_NoFocusSelection, service.GetColor(SkinColors.BkgNoFocusSelected));

      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Inserted_Selection, service.GetColor(SkinColors.BkgSelected));
      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Inserted_NoFocusSelection, service.GetColor(SkinColors.BkgNoFocusSelected));

      // Modified-inserted selections are the only pair that uses the link colors, Link and
      // LinkHover.
      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Modified_Inserted_Selection, service.GetColor(SkinColors.Link));
      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Modified_Inserted_NoFocusSelection, service.GetColor(SkinColors.LinkHover));

      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Modified_Missed_Selection, service.GetColor(SkinColors.BkgSelected));
      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Modified_Missed_NoFocusSelection, service.GetColor(SkinColors.BkgNoFocusSelected));

      colors.Add(Devart.Shell.Compare.ColorIndex.Comparison_Missed_LineColor, service.GetColor(SkinColors.LinesOnControl));

      colors.Add(Devart.Shell.Compare.ColorIndex.HexDump_Fluff, service.GetColor(SkinColors.Border));
    }

    #endregion methods
  }

  #endregion class CompareColorProvider
}
