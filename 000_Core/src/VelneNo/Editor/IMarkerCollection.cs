using System.Collections;

namespace VelneNo.Editor
{
  /// <summary>
  /// The markers (annotations) of a source, such as the carets of its selection layer
  /// (MarkerList): the renderer draws each, MarkerList.ReplaceAll copies another's, and the
  /// editor's bookmark commands (CommandTable) toggle and visit them.
  /// </summary>
  internal interface IMarkerCollection : IList, ICollection, IEnumerable
  {
    AnnotationBase GetCell(int index);

    /// <summary>Toggles the unnumbered mark on the caret's line (CommandTable.ExpandSelection).</summary>
    void ato();

    /// <summary>Toggles the numbered mark <paramref name="id"/> at the caret (CommandTable.ExpandSelectionTo).</summary>
    void atn(int id);

    /// <summary>Removes every unnumbered mark (CommandTable.ShrinkSelection).</summary>
    void atz();

    /// <summary>Moves the caret to the previous unnumbered mark (CommandTable.MoveLeft).</summary>
    void aty();

    /// <summary>Moves the caret to the next unnumbered mark (CommandTable.MoveRight).</summary>
    void atu();

    /// <summary>Moves the caret to the numbered mark <paramref name="id"/> (CommandTable.ShrinkSelectionTo).</summary>
    void atx(int id);
  }
}
