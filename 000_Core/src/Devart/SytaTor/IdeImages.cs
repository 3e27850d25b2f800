namespace Devart.SytaTor
{
  /// <summary>
  /// Ids of the studio's images of SQL documents (document kinds, their views and run states) in the shell's image
  /// repository; the image strip that held them was not shipped, so the ids are the studio's own, one an image.
  /// </summary>
  public static class IdeImages
  {
    public const int IMGSql = 1001;

    public const int IMGData = 1002;

    public const int IMGQueryBuilder = 1003;

    public const int IMGViewCode = 1004;

    public const int IMGViewData = 1005;

    public const int IMGViewQueryBilder = 1006;

    public const int IMGViewProfiler = 1007;

    public const int IMGViewPivotGrid = 1008;

    public const int IMGRedCircle = 1009;

    public const int IMGGreenCircle = 1010;

    public const int IMGSuccessfull = 1011;

    public const int IMGExecWithErrors = 1012;

    public const int IMGExecWithWarning = 1013;
  }
}
