namespace Devart.Data.PostgreSql
{
  /// <summary>The Amazon S3 region of the bucket that Redshift's bulk copy stages its files in (S3Storage maps each to the region's name).</summary>
  public enum AmazonS3BucketRegion
  {
    US,
    USE2,
    EU,
    EUW2,
    EUC1,
    USW1,
    USW2,
    APS1,
    APS2,
    APN1,
    APN2,
    APS3,
    SAE1,
    CAC1
  }
}
