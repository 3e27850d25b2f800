// The option pages' strings (054); each answers its own key, like the others of SR.
namespace Devart.SytaTor
{
  internal static partial class SR
  {
    public static string ZalbeLiaAliasOptionsPage_ExcludeNames
    {
      get { return "ZalbeLiaAliasOptionsPage_ExcludeNames"; }
    }

    public static string ZalbeLiaAliasOptionsPage_ExcludeNamePrefixes
    {
      get { return "ZalbeLiaAliasOptionsPage_ExcludeNamePrefixes"; }
    }

    public static string BrowseForComparerToolTip
    {
      get { return "BrowseForComparerToolTip"; }
    }

    public static string DataEditorColorsOptions_EvenRows
    {
      get { return "DataEditorColorsOptions_EvenRows"; }
    }

    public static string DataEditorColorsOptions_FocusedCell
    {
      get { return "DataEditorColorsOptions_FocusedCell"; }
    }

    public static string DataEditorColorsOptions_FocusedRow
    {
      get { return "DataEditorColorsOptions_FocusedRow"; }
    }

    public static string DataEditorColorsOptions_InactiveSelectedRow
    {
      get { return "DataEditorColorsOptions_InactiveSelectedRow"; }
    }

    public static string DataEditorColorsOptions_OddRows
    {
      get { return "DataEditorColorsOptions_OddRows"; }
    }

    public static string DataEditorColorsOptions_SelectedRow
    {
      get { return "DataEditorColorsOptions_SelectedRow"; }
    }

    public static string InvalidPageSize
    {
      get { return "InvalidPageSize"; }
    }

    public static string SchemaComparerInvalidCommandLineArgs
    {
      get { return "SchemaComparerInvalidCommandLineArgs"; }
    }

    public static string SchemaComparerInvalidComparerLocation
    {
      get { return "SchemaComparerInvalidComparerLocation"; }
    }
  }
}
