namespace VelneNo.Syntax
{
  /// <summary>
  /// One line of reserved words in a scheme section (ReswordSet implements it): its words, case
  /// sensitivity, the style (block) they are shown in, its name and its place in the section; a2h() reads Block.
  /// </summary>
  internal interface IFolder
  {
    int AddWord(string resword);

    void ClearWords();

    bool ContainsWord(string resword);

    bool CaseSensitive { get; set; }

    IEntry Block { get; set; }

    IEntry a2h();

    string Name { get; set; }

    int OwnerIndex { get; }

    int Position { get; set; }

    string[] Words { get; set; }
  }
}
