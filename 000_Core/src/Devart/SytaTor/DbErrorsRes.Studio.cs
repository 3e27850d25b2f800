namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the studio that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  internal partial class DbErrorsRes
  {
    public static string CannotModifyConnectionUsedByWizard
    {
      get { return "CannotModifyConnectionUsedByWizard"; }
    }

    public static string DbObjectDocument_SaveWithErrors
    {
      get { return "DbObjectDocument_SaveWithErrors"; }
    }

    public static string DbObjectDocument_ScriptChangesWithErrors
    {
      get { return "DbObjectDocument_ScriptChangesWithErrors"; }
    }

    public static string DbObjectSource_NoChangeSchema
    {
      get { return "DbObjectSource_NoChangeSchema"; }
    }

    public static string FileAlreadyExistsMsg
    {
      get { return "FileAlreadyExistsMsg"; }
    }
  }
}
