namespace VelneNo.Editor
{
  /// <summary>
  /// The band's snapshot accessors as the print settings binder calls them: i takes a snapshot
  /// (a FontSettingsBinder over the band), a applies one.
  /// </summary>
  internal partial class PageBand
  {
    public object i()
    {
      return CreateSnapshot();
    }

    public void a(object snapshot)
    {
      ApplySnapshot(snapshot);
    }
  }
}
