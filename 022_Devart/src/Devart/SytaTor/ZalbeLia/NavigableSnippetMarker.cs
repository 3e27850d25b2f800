/*
 * Marks a snippet's text span as a context highlight and holds the snippet's macros and fields. It
 * keeps each field's back-reference to this marker in step with the list. AddField creates the
 * list on first use, appends the field and points the field at this marker. RemoveField drops the
 * field and detaches it only when a list exists. SnippetFields stays null until the first
 * AddField, so readers must allow for null.
 */
#pragma warning disable 0169 // never used

using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  internal class NavigableSnippetMarker : HighlightTextMarkerBase
  {
    #region Fields

    private static readonly Color DefaultBorderColor = Color.Black;

    private SnippetMacros macros;
    private List<SnippetField> snippetFields;

    #endregion

    #region .ctor

    public NavigableSnippetMarker(SnippetMacros macros, TextSpan span, Color borderColor)
      : base("NavigableSnippetMarker", span)
    {
      this.macros = macros;

      Type = HighlightMarkerType.ContextHighlight;
      DrawBackground = true;
      DrawBorder = false;
      // The constructor's borderColor argument becomes the fill color, while BorderColor is always
      // the black default. DrawBorder is false, so the dashed border settings take effect only if
      // a caller turns it on.
      BackColor = borderColor;
      BorderColor = DefaultBorderColor;
      BorderStyle = System.Drawing.Drawing2D.DashStyle.Dash;
      RemovalPriority = 200;
    }

    #endregion

    #region Properties

    public SnippetMacros Macros
    {
      get { return macros; }
    }

    public List<SnippetField> SnippetFields
    {
      get { return snippetFields; }
    }

    #endregion

    #region Methods

    public void AddField(SnippetField field)
    {
      if(snippetFields == null) snippetFields = new List<SnippetField>();
      snippetFields.Add(field);
      field.SetSnippet(this);
    }

    public void RemoveField(SnippetField field)
    {
      if (snippetFields != null)
      {
        // The field is detached even when it was not in the list.
        snippetFields.Remove(field);
        field.SetSnippet(null);
      }
    }

    #endregion
  }
}
