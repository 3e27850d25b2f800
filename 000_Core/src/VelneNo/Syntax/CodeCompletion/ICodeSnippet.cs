namespace VelneNo.Syntax.CodeCompletion
{
  /// <summary>
  /// A code snippet that an edit inserts (077 CodeEditor.InsertCodeSnippet hands it to
  /// CustomSyntaxEdit.InsertCodeSnippet): the code text it puts in.
  /// </summary>
  internal interface ICodeSnippet
  {
    string Code { get; }
  }
}
