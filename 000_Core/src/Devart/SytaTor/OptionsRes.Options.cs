// The option pages' captions (054's data editor and schema comparison pages); each answers its own key, like the others of OptionsRes.
namespace Devart.SytaTor
{
  public static partial class OptionsRes
  {
    public static string DataEditorColorsOptions_label17Text
    {
      get { return "DataEditorColorsOptions_label17Text"; }
    }

    public static string DataEditorColorsOptions_lbBackColorText
    {
      get { return "DataEditorColorsOptions_lbBackColorText"; }
    }

    public static string DataEditorColorsOptions_lbForeColorText
    {
      get { return "DataEditorColorsOptions_lbForeColorText"; }
    }

    public static string DataEditorColorsOptions_lbItemSampleText
    {
      get { return "DataEditorColorsOptions_lbItemSampleText"; }
    }

    public static string DataEditorColorsOptions_lbSampleTextText
    {
      get { return "DataEditorColorsOptions_lbSampleTextText"; }
    }

    public static string DataEditorColorsOptions_lbStyleText
    {
      get { return "DataEditorColorsOptions_lbStyleText"; }
    }

    public static string DataEditorGeneralOptions_chkActivateDataText
    {
      get { return "DataEditorGeneralOptions_chkActivateDataText"; }
    }

    public static string DataEditorGeneralOptions_chkAutoSearchModeText
    {
      get { return "DataEditorGeneralOptions_chkAutoSearchModeText"; }
    }

    public static string DataEditorGeneralOptions_chkBestFitColumnsText
    {
      get { return "DataEditorGeneralOptions_chkBestFitColumnsText"; }
    }

    public static string DataEditorGeneralOptions_chkCachedModeText
    {
      get { return "DataEditorGeneralOptions_chkCachedModeText"; }
    }

    public static string DataEditorGeneralOptions_chkRedirectDataText
    {
      get { return "DataEditorGeneralOptions_chkRedirectDataText"; }
    }

    public static string DataEditorGeneralOptions_chkShowDataViewText
    {
      get { return "DataEditorGeneralOptions_chkShowDataViewText"; }
    }

    public static string DataEditorGeneralOptions_chkShowTableDataViewText
    {
      get { return "DataEditorGeneralOptions_chkShowTableDataViewText"; }
    }

    public static string DataEditorGeneralOptions_chkUsePaginalModeText
    {
      get { return "DataEditorGeneralOptions_chkUsePaginalModeText"; }
    }

    public static string DataEditorGeneralOptions_lbDataViewText
    {
      get { return "DataEditorGeneralOptions_lbDataViewText"; }
    }

    public static string DataEditorGeneralOptions_lbPageSizeText
    {
      get { return "DataEditorGeneralOptions_lbPageSizeText"; }
    }

    public static string DataEditorGeneralOptions_lbSettingsText
    {
      get { return "DataEditorGeneralOptions_lbSettingsText"; }
    }

    public static string DataEditorPrintOptions_chkAutoWidthText
    {
      get { return "DataEditorPrintOptions_chkAutoWidthText"; }
    }

    public static string DataEditorPrintOptions_chkPrintCaptionsText
    {
      get { return "DataEditorPrintOptions_chkPrintCaptionsText"; }
    }

    public static string DataEditorPrintOptions_chkPrintEmptyFiledsText
    {
      get { return "DataEditorPrintOptions_chkPrintEmptyFiledsText"; }
    }

    public static string DataEditorPrintOptions_chkPrintFooterText
    {
      get { return "DataEditorPrintOptions_chkPrintFooterText"; }
    }

    public static string DataEditorPrintOptions_chkPrintHeaderText
    {
      get { return "DataEditorPrintOptions_chkPrintHeaderText"; }
    }

    public static string DataEditorPrintOptions_chkPrintHorLinesText
    {
      get { return "DataEditorPrintOptions_chkPrintHorLinesText"; }
    }

    public static string DataEditorPrintOptions_chkPrintSelectedCardsText
    {
      get { return "DataEditorPrintOptions_chkPrintSelectedCardsText"; }
    }

    public static string DataEditorPrintOptions_chkPrintVertLinesText
    {
      get { return "DataEditorPrintOptions_chkPrintVertLinesText"; }
    }

    public static string DataEditorPrintOptions_label17Text
    {
      get { return "DataEditorPrintOptions_label17Text"; }
    }

    public static string DataEditorPrintOptions_label1Text
    {
      get { return "DataEditorPrintOptions_label1Text"; }
    }

    public static string DataEditorPrintOptions_label3Text
    {
      get { return "DataEditorPrintOptions_label3Text"; }
    }

    public static string SchemaComparerGeneralOptions_btnBrowseForComparerText
    {
      get { return "SchemaComparerGeneralOptions_btnBrowseForComparerText"; }
    }

    public static string SchemaComparerGeneralOptions_lbCommandLineArgsText
    {
      get { return "SchemaComparerGeneralOptions_lbCommandLineArgsText"; }
    }

    public static string SchemaComparerGeneralOptions_lbCommentText
    {
      get { return "SchemaComparerGeneralOptions_lbCommentText"; }
    }

    public static string SchemaComparerGeneralOptions_lbComparerLocationText
    {
      get { return "SchemaComparerGeneralOptions_lbComparerLocationText"; }
    }

    public static string SchemaComparerGeneralOptions_lbSettingsText
    {
      get { return "SchemaComparerGeneralOptions_lbSettingsText"; }
    }

    public static string SchemaComparerGeneralOptions_lbUseComparerText
    {
      get { return "SchemaComparerGeneralOptions_lbUseComparerText"; }
    }
  }
}
