namespace VelneNo.Editor
{
  /// <summary>
  /// The bookmark commands of IMarkerCollection, on MarkerList's own methods: unnumbered marks
  /// carry the id int.MaxValue, numbered ones their number.
  /// </summary>
  internal partial class MarkerList
  {
    void IMarkerCollection.ato()
    {
      this.ToggleLineMark();
    }

    void IMarkerCollection.atn(int id)
    {
      this.ToggleAtCaret(id);
    }

    void IMarkerCollection.atz()
    {
      this.RemoveUnassigned();
    }

    void IMarkerCollection.aty()
    {
      this.FindPreviousItem();
    }

    void IMarkerCollection.atu()
    {
      this.FindNextItem();
    }

    void IMarkerCollection.atx(int id)
    {
      this.SelectItem(id);
    }
  }
}
