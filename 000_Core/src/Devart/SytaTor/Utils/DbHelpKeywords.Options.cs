// The option pages' help topics (054); each answers its own key, like the others of DbHelpKeywords.
namespace Devart.SytaTor.Utils
{
  public static partial class DbHelpKeywords
  {
    public static string OptionsDbExplorerGeneral
    {
      get { return "OptionsDbExplorerGeneral"; }
    }

    public static string OptionsEnvironmentDocumentsObjectEditors
    {
      get { return "OptionsEnvironmentDocumentsObjectEditors"; }
    }

    public static string OptionsEnvironmentDocumentsSQLDocuments
    {
      get { return "OptionsEnvironmentDocumentsSQLDocuments"; }
    }

    public static string OptionsGenerateDdlGeneral
    {
      get { return "OptionsGenerateDdlGeneral"; }
    }
  }
}
