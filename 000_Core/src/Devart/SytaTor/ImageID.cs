namespace Devart.SytaTor
{
  /// <summary>
  /// Ids of the studio's images in the image repository (the image strip was not shipped; the ids are those that the
  /// destination object lists give the same kinds of objects).
  /// </summary>
  public enum ImageID
  {
    Table212 = 1009,
    SelectView212 = 1019,
    SelectProcedure212 = 1024,
    ScalarFunction212 = 1025
  }
}
