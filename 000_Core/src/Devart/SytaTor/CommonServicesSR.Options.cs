// The document option pages' captions (054); each answers its own key, like the others of CommonServicesSR.
namespace Devart.SytaTor
{
  public static partial class CommonServicesSR
  {
    public static string EnvDbObjectDocumentsOptions
    {
      get { return "EnvDbObjectDocumentsOptions"; }
    }

    public static string EnvSqlDocumentsOptionsCaption
    {
      get { return "EnvSqlDocumentsOptionsCaption"; }
    }
  }
}
