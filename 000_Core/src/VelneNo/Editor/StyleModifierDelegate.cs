namespace VelneNo.Editor
{
  /// <summary>Lets the owner change the style index of the character at (<paramref name="col"/>, <paramref name="row"/>) while it is painted.</summary>
  internal delegate void StyleModifierDelegate(int col, int row, ref int colorIndex);
}
