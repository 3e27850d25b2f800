/*
 * Holds an editor's styles as StyleColorEditor objects bound to the editor given to the
 * constructor. Styles are found by position or exact name, and saved or reapplied through
 * StyleCollectionState.
 */
using System;
using System.Collections;
using System.Drawing;

namespace VelneNo.Editor
{
  [Serializable]
  [System.Reflection.DefaultMember("Item")]
  internal class StyleCollection : ArrayList, HighlightCollection, IList, ICollection, IEnumerable
  {
    private SyntaxEditor editor;

    public StyleCollection(SyntaxEditor editor) => this.editor = editor;

    /// <summary>
    /// Returns null for an index outside 0 to Count - 1 instead of letting the indexer throw.
    /// </summary>
    protected internal BorderedDecoration FindStyle(int index)
    {
      if (index < 0 || index >= this.Count)
        return (BorderedDecoration) null;
      return this.GetStyleAt(index);
    }

    /// <summary>
    /// Builds new StyleColorEditor objects from each source style's values, so none of the source's
    /// objects are shared.
    /// </summary>
    public void LoadStyles(HighlightCollection styles)
    {
      this.Clear();
      foreach (StyleColorEditor style in styles)
        this.AddStyle(style.GetText(), style.GetPrimaryColor(), style.GetSecondaryColor(), style.GetTertiaryColor(), style.GetLevel(), style.GetStyle());
    }

    public BorderedDecoration GetStyleItem(int index) => this.GetStyleAt(index);

    public StyleColorEditor GetStyleAt(int index) => (StyleColorEditor) this[index];

    /// <summary>
    /// Updates the stored object in place through CopyFrom; the list itself stays unchanged.
    /// </summary>
    public void SetStyleAt(int index, StyleColorEditor style) => ((StyleColorEditor) this[index]).CopyFrom(style);

    /// <summary>
    /// Case-sensitive match on GetText; the first match wins, and -1 means none.
    /// </summary>
    public int FindStyleIndex(string name)
    {
      for (int i = 0; i < this.Count; ++i)
      {
        if (this.GetStyleAt(i).GetText() == name)
          return i;
      }
      return -1;
    }

    public int AddDefaultStyle() => this.AddStyleItem(new StyleColorEditor(this.editor));

    public int AddStyle(string name, Color primaryColor, Color secondaryColor, Color tertiaryColor, int level, DecorationFlags flags) => this.AddStyleItem(new StyleColorEditor(this.editor, name, primaryColor, secondaryColor, tertiaryColor, level, flags));

    public int AddStyleItem(StyleColorEditor style) => base.Add((object) style);

    public void AddStyleRange(StyleColorEditor[] styles) => this.AddRange((ICollection) styles);

    /// <summary>
    /// The returned state holds no items until its Capture runs.
    /// </summary>
    public object CreateState() => (object) new StyleCollectionState(this);

    public void RestoreState(object state) => ((StyleCollectionState) state).Attach(this);
  }
}
