namespace VelneNo.Editor
{
  /// <summary>
  /// The editing commands of an editor's selection that the command table (CommandTable) binds
  /// to keys; TextSelectionController carries them out.
  /// </summary>
  internal partial interface EditorBase
  {
    void ApplyTrimLeadingSpaces();

    void ApplyRemoveIndent();

    void ApplyLowerCase();

    void ApplyUpperCase();

    void ApplyTitleCase();

    void UnindentOrTab();

    void CommentLine();

    void UncommentLine();

    void UnindentAndSelect();

    void IndentAndSelect();

    void Indent();

    void PerformEnterKey();

    void TabOrIndent();

    void BackTabOrOutdent();

    void ToggleOverwriteMode();

    void ExpandSelectionToSyntax();

    void ToggleLineBoundary();

    void CutLine();

    void CutSelection();

    void PasteText();

    void SelectToLineStart();

    void SelectWholeLines();

    void SwapCharacters();

    void MoveLineDown();

    void DuplicateLine();

    void InsertLineAbove();

    void InsertLineBelow();

    void SelectBracketPair();

    void Undo();

    void Redo();

    void SelectCurrentWord();

    void DeleteCurrentLine();

    void DeleteSelectionOrNext();
  }
}
