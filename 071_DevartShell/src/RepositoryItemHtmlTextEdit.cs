/*
 * Multi-line version of the HTML text editor. RepositoryItemHtmlMemoEdit creates
 * HtmlMemoEditViewInfo and a nested painter that draws HTML through the DevExpress StringPainter
 * instead of plain memo text. The view info caches a StringInfo layout, rebuilding it when
 * DisplayText changes and otherwise only moving it to the current MaskBoxRect. GetLink hit-tests
 * that cached layout, and CalcHtmlTextSize measures HTML text for a given maximum width with the
 * same engine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Reflection;

using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Controls;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;
using DevExpress.Utils.Text;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Mask;

using DevExpress.Utils.CodedUISupport;

namespace Devart.Shell
{
  internal class HtmlMemoEditViewInfo : MemoEditViewInfo
  {
    public HtmlMemoEditViewInfo(RepositoryItem item)
      : base(item)
    {
    }

    public override bool AllowHtmlString
    {
      get { return HtmlTextEditViewInfo.GetAllowHtmlDraw(Item); }
    }

    /// <summary>
    /// Returns the text from position up to the next whitespace or return character and moves
    /// position past it. When position already sits on such a character, that single character is
    /// returned, so the method always advances. For "ab cd", calls starting at 0 give "ab", then "
    /// ", then "cd".
    /// </summary>
    private string GetNextWord(string text, ref int position)
    {
      int newPosition = position;
      int count = text.Length;

      while (newPosition < count)
      {
        char ch = text[newPosition];

        if (Char.IsWhiteSpace(ch) || FontCache.IsReturn(ch))
          break;

        newPosition++;
      }

      if (position == newPosition)
        newPosition++;

      string result = text.Substring(position, newPosition - position);

      position = newPosition;
      return result;
    }

    /// <summary>
    /// Splits text into words and single separator characters that concatenate back to the
    /// original. For example, "ab cd" gives ["ab", " ", "cd"], and an empty string gives an empty
    /// list.
    /// </summary>
    private List<string> GetWords(string text)
    {
      List<string> words = new List<string>();
      int position = 0;

      while (position < text.Length)
      {
        string word = GetNextWord(text, ref position);
        words.Add(word);
      }

      return words;
    }

    /// <summary>
    /// Builds a block that copies type, link and font from oldBlock and appends it, with its
    /// bounds, to wrappedString. The first block takes the given bounds. A block on a new line
    /// starts at bounds.X below the previous block, and a block on the same line continues at the
    /// previous block's right edge.
    /// </summary>
    private DevExpress.Utils.Text.Internal.StringBlock CreateStringBlock(StringInfo wrappedString, string text, Rectangle bounds, int lineNumber, DevExpress.Utils.Text.Internal.StringBlock oldBlock)
    {
      DevExpress.Utils.Text.Internal.StringBlock block = new DevExpress.Utils.Text.Internal.StringBlock();

      block.Text = text;
      block.LineNumber = lineNumber;
      block.Type = oldBlock.Type;
      block.Link = oldBlock.Link;
      block.SetFontInfo(oldBlock.Font, oldBlock.FontHeight, oldBlock.FontAscentHeight);

      object fontSettings = block.FontSettings;

      // FontSettings is copied by calling its non-public Assign method through reflection.
      MethodInfo methodInfo = fontSettings.GetType().GetMethod("Assign", BindingFlags.Instance | BindingFlags.NonPublic);
      methodInfo.Invoke(fontSettings, new object[] { oldBlock.FontSettings });

      Rectangle blockBounds = bounds;

      if (wrappedString.BlocksBounds.Count > 0)
      {
        Rectangle lastBlockBounds = wrappedString.BlocksBounds[wrappedString.BlocksBounds.Count - 1];
        blockBounds = wrappedString.Blocks[wrappedString.Blocks.Count - 1].LineNumber != block.LineNumber ? 
          new Rectangle(bounds.X, lastBlockBounds.Bottom, bounds.Width, bounds.Height) :
          new Rectangle(lastBlockBounds.Right, lastBlockBounds.Y, bounds.Width, bounds.Height);
      }

      wrappedString.Blocks.Add(block);
      wrappedString.BlocksBounds.Add(blockBounds);

      return block;
    }

    private Size CalcTextSize(Graphics graphics, string text, Font font)
    {
      return XPaint.Graphics.CalcTextSizeInt(graphics, text, font, this.Appearance.GetStringFormat(), 0);
    }

    private StringInfo CalculateStringInfo(Graphics graphics, Rectangle bounds)
    {
      return StringPainter.Default.Calculate(graphics, Appearance, Appearance.GetTextOptions(), DisplayText, bounds, null, GetHtmlContext());
    }

		/// <summary>
		/// The layout is rebuilt only when there is none or its source text differs from
		/// DisplayText; otherwise it is just moved to MaskBoxRect. Either way, it then takes its
		/// colors from the paint appearance.
		/// </summary>
		public StringInfo GetStringInfo(ControlGraphicsInfoArgs info)
    {
			var strPainter = StringPainter.Default;
			var r = MaskBoxRect;
			if(StringInfo == null || StringInfo.SourceString != DisplayText)
				StringInfo = CalculateStringInfo(info.Graphics, r);
			else
				strPainter.UpdateLocation(StringInfo, r);

			StringInfo.UpdateAppearanceColors(info.ViewInfo.PaintAppearance);
      return StringInfo;
    }

    /// <summary>
    /// Uses only the cached layout and does no calculation, so it returns null while StringInfo is
    /// null.
    /// </summary>
    public string GetLink(Point position)
    {
      string result = null;

      if (StringInfo != null)
      {
        DevExpress.Utils.Text.Internal.StringBlock block = StringInfo.GetLinkByPoint(position);
        result = block != null ? block.Link : null;
      }

      return result;
    }


    /// <summary>
    /// A zero-height rectangle of width maxWidth lets the layout wrap at that width, and the size
    /// of the resulting bounds is returned.
    /// </summary>
    protected override System.Drawing.Size CalcHtmlTextSize(GraphicsCache cache, string text, int maxWidth)
    {
      return StringPainter.Default.Calculate(cache.Graphics, Appearance, Appearance.GetTextOptions(), text, new Rectangle(0, 0, maxWidth, 0), null, GetHtmlContext()).Bounds.Size;
    }
  }


  internal class RepositoryItemHtmlMemoEdit : RepositoryItemMemoEdit
  {
     public override BaseEditViewInfo CreateViewInfo()
    {
      return new HtmlMemoEditViewInfo(this);
    }
    public override BaseEditPainter CreatePainter()
    {
      return new HtmlMemoEditPainter();
    }

    private class HtmlMemoEditPainter : MemoEditPainter
    {
      /// <summary>
      /// HTML is drawn only for an HtmlMemoEditViewInfo that allows both text and HTML drawing;
      /// every other case falls back to the standard memo text drawing.
      /// </summary>
      protected override void DrawText(ControlGraphicsInfoArgs info)
      {
        var viewInfo = info.ViewInfo as HtmlMemoEditViewInfo;

        if (viewInfo != null && viewInfo.AllowDrawText && viewInfo.AllowHtmlString)
        {
          StringInfo si = viewInfo.GetStringInfo(info);

          // When the painter asks for it, colors are reapplied from viewInfo.Appearance,
          // overriding the paint appearance that GetStringInfo applied.
          if (this.ShouldUpdateStringInfoAppearanceColors) 
            si.UpdateAppearanceColors(viewInfo.Appearance);

          StringPainter.Default.DrawString(info.Cache, si);
        }
        else
        {
          base.DrawText(info);
        }
      }
   }
  }
}
