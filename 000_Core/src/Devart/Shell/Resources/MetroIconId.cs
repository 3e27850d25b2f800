namespace Devart.Shell.Resources
{
  /// <summary>
  /// Image ids of the flat (metro) 16x16 icons in the image repository (strip id times 100 plus
  /// the position). The image strips were not shipped with the project: the ids are chosen here,
  /// one strip (53) with one position for each icon that the callers draw, as 000_Core's ImageID
  /// chooses its ids.
  /// </summary>
  public static class MetroIconId
  {
    public const int Reload_16x16 = 5300;
    public const int Add_16x16 = 5301;
    public const int Delete_16x16 = 5302;
    public const int Change_16x16 = 5303;
    public const int Rename_16x16 = 5304;
  }
}
