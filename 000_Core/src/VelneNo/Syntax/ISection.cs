namespace VelneNo.Syntax
{
  /// <summary>
  /// One section of a rule (Section implements it): the part of the rule's expression that a
  /// regex group matches. a2q() its name (the group's name or number), a2w() the rule it switches
  /// to (null: the state stays), a2u() the style of its text (null: none), a2y() its reserved-word
  /// lines and a2o(text) the index of the line that holds the text (-1 if none).
  /// </summary>
  internal interface ISection
  {
    string a2q();

    Group a2w();

    IEntry a2u();

    ILineCollection a2y();

    int a2o(string text);
  }
}
