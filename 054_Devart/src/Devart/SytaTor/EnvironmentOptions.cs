/*
 * Declares empty option-page classes that derive from VsDialogPage and add no members, so each one
 * differs from the others only by its attributes. A Guid attribute fixes the page's type identity.
 * An OptionsPageControl attribute names the control the page is tied to, either as a type or as a
 * GUID string with a second name argument. Nothing here holds state or calls code.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Data;

namespace Devart.SytaTor
{
  #region EnvGeneralOptions

  /// <summary>
  /// The control is given by type, so renaming or moving that control class breaks this attribute
  /// at compile time rather than at run time.
  /// </summary>
  [OptionsPageControl(typeof(EnvGeneralOptions))]

  [Guid("E6177DEB-E356-4F51-A6EF-26B7BBE141E9")]
  public class EnvGeneralOptionPage : VsDialogPage
  { }

  [OptionsPageControl(typeof(EnvOutputOptions))]

  [Guid("8D5E7A26-185C-4E44-B151-02A9ED68DBE4")]
  public class EnvOutputOptionPage : VsDialogPage
  { }

  [OptionsPageControl(typeof(EnvSqlDocumentsOptions))]
  [Guid("E00BF378-6420-4A3C-BCA7-BECECF3DFDAD")]
  public class EnvSqlDocumentsOptionsPage : VsDialogPage
  { }

  [OptionsPageControl(typeof(EnvDbObjectDocumentsOptions))]
  [Guid("BD98E68A-828B-4965-A428-C44851364CB8")]
  public class EnvDbObjectDocumentsOptionsPage : VsDialogPage
  { }

  #endregion

    #region MasterDetailOptions

    /// <summary>
    /// This page and MasterDetailOptionsPrint pass the same GUID string and differ only in the
    /// second argument, here Page, so keep both values in step when editing either one.
    /// </summary>
    [Guid("9F70E1C1-D1DF-46c9-A478-6F4CF2C387FF")]
    [OptionsPageControl("A4C7F6F7-085A-4f15-89BD-64F5D9BD10FD", "Page")]
    public class MasterDetailOptionsPage : VsDialogPage
    { }

    [Guid("6CD1BEDC-C113-47fe-A290-A15AD2B2A394")]
    [OptionsPageControl("A4C7F6F7-085A-4f15-89BD-64F5D9BD10FD", "Print")]
    public class MasterDetailOptionsPrint : VsDialogPage
    { }

    #endregion

  #region DbExplorerGeneralOptions

  [OptionsPageControl(typeof(DbExplorerGeneralOptions))]

  [Guid("AD477870-BEBB-43C8-B86C-A7AB6F40D43B")]
  public class DbExplorerGeneralOptionPage : VsDialogPage
  { }

  #endregion

  #region DebuggingGeneralOptions

  /// <summary>
  /// The control type lives in the Debugger namespace, hence the full name: the enclosing namespace
  /// does not bring that nested namespace into scope.
  /// </summary>
  [OptionsPageControl(typeof(Devart.SytaTor.Debugger.DebuggingGeneralOptions))]

  [Guid("916E79AB-5DA3-467C-8AC5-E22998E1779D")]
  public class DebuggingGeneralOptionPage : VsDialogPage
  { }

  #endregion

    #region DataEditor Options

    /// <summary>
    /// Each Guid value in this document is distinct, and a copied page class needs a fresh one,
    /// since GuidAttribute sets the type's GUID outright.
    /// </summary>
    [Guid("3F0CE8DB-2368-4A81-AE26-2F19B7EA11AD")]
    [OptionsPageControl(typeof(DataEditorGeneralOptions))]
    public class DataEditorGeneralOptionPage : VsDialogPage
    { }

    [Guid("1C0F3C6F-262B-4BA9-8462-98CEF1BDDE44")]
    [OptionsPageControl(typeof(DataEditorColorsOptions))]
    public class DataEditorColorsOptionPage : VsDialogPage
    { }

    [OptionsPageControl(typeof(DataEditorPrintOptions))]
    [Guid("B62A9709-92CB-4A20-9C1D-3E26F29618EE")]
    public class DataEditorPrintOptionPage : VsDialogPage
    { }

    [OptionsPageControl(typeof(DataEditorFormatOptions))]
    [Guid("595672CE-DDE3-42BE-AD42-56C583AA9760")]
    public class DataEditorFormatOptionPage : VsDialogPage
    { }

    #endregion

    #region GenerateDdlOptions

    [Guid("FE0ABBCE-CC64-42EB-AF9D-2E526839E838")]
    [OptionsPageControl(typeof(GenerateDdlGeneralOptionsControl))]
    public class GenerateDdlGeneralOptionPage : VsDialogPage
    { }

    #endregion

    #region TextAdvancedOptions

    [Guid("0DCB0443-42D7-43A2-8AB7-0879ED5D3B76")]
    [OptionsPageControl(typeof(TextEditorAdvancedOptions))]
    public class TextAdvancedOptionPage : VsDialogPage
    { }

    #endregion

    #region Compare Options

    [Guid("9B6D4525-2EBC-4fbb-89F8-D704A1A869D5")]
    [OptionsPageControl(typeof(SchemaComparerGeneralOptions))]
    public class SchemaComparerGeneralOptionPage : VsDialogPage
    { }

    [OptionsPageControl(typeof(DataComparisonGeneralOptions))]
    [Guid("3FA46D05-4A96-48aa-B6FB-390B3D657B00")]
    public class DataComparerGeneralOptionPage : VsDialogPage
    { }

    #endregion

    #region QueryBuilderGeneralOptions

    /// <summary>
    /// Unlike most pages here, the control is named by a GUID string plus QueryBuilderGeneral, so a
    /// typo in either is not caught by the compiler.
    /// </summary>
    [Guid("F17210BF-4055-44a1-AA39-65FBBE33DC05")]
    [OptionsPageControl("9D2B46C0-E5A9-4551-8319-30A76CBBA8E9", "QueryBuilderGeneral")]
    public class QueryBuilderGeneralOptionPage : VsDialogPage
    { }

    #endregion

    #region ProfilerGeneralOptions

    [Guid("E0070A6F-AD5A-4b52-85DA-F8339A6734F3")]
    [OptionsPageControl(typeof(SqlProfilerOptionsControl))]
    public class SqlProfilerOptionPage : VsDialogPage
    { }

    #endregion
}
