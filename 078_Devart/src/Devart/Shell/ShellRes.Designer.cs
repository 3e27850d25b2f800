namespace Devart.Shell {
    /// <summary>
    ///   Класс ресурса со строгими типами для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан системой StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str, или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class ShellRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ShellRes() {
        }
        
        #region Сгенерированные ресурсы

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.Shell.ShellRes", typeof(ShellRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгими типами.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AdditionalInfoForm_btCancel_Text {
            get {
                return ResourceManager.GetString("AdditionalInfoForm_btCancel_Text", resourceCulture);
            }
        }
        
        internal static string AdditionalInfoForm_btOk_Text {
            get {
                return ResourceManager.GetString("AdditionalInfoForm_btOk_Text", resourceCulture);
            }
        }
        
        internal static string AdditionalInfoForm_lbComments_Text {
            get {
                return ResourceManager.GetString("AdditionalInfoForm_lbComments_Text", resourceCulture);
            }
        }
        
        internal static string AdditionalInfoForm_lbSteps_Text {
            get {
                return ResourceManager.GetString("AdditionalInfoForm_lbSteps_Text", resourceCulture);
            }
        }

        internal static string AdditionalInfoForm_this_Text {
            get {
                return ResourceManager.GetString("AdditionalInfoForm_this_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_btClose_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_btClose_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_btDeleteBar_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_btDeleteBar_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_btNBDlgCancel_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_btNBDlgCancel_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_btNBDlgOk_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_btNBDlgOk_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_btNewBar_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_btNewBar_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_btOptionsReset_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_btOptionsReset_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_btRenameBar_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_btRenameBar_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_btResetBar_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_btResetBar_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_cbOptionslargeIcons_Properties_Caption {
            get {
                return ResourceManager.GetString("BarCustomizationControl_cbOptionslargeIcons_Properties_Caption", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_cbOptionsShowFullMenus_Properties_Caption {
            get {
                return ResourceManager.GetString("BarCustomizationControl_cbOptionsShowFullMenus_Properties_Caption", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_cbOptionsshowFullMenusAfterDelay_Properties_Caption {
            get {
                return ResourceManager.GetString("BarCustomizationControl_cbOptionsshowFullMenusAfterDelay_Properties_Caption", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_cbOptionsShowShortcutInTips_Properties_Caption {
            get {
                return ResourceManager.GetString("BarCustomizationControl_cbOptionsShowShortcutInTips_Properties_Caption", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_cbOptionsshowTips_Properties_Caption {
            get {
                return ResourceManager.GetString("BarCustomizationControl_cbOptionsshowTips_Properties_Caption", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_lbCategoriesCaption_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_lbCategoriesCaption_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_lbCommandsCaption_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_lbCommandsCaption_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_lbDescCaption_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_lbDescCaption_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_lbNBDlgCaption_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_lbNBDlgCaption_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_lbOptionsMenuAnimation_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_lbOptionsMenuAnimation_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_lbOptionsOther_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_lbOptionsOther_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_lbOptionsPCaption_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_lbOptionsPCaption_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_lbToolbarCaption_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_lbToolbarCaption_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_tpCommands_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_tpCommands_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_tpOptions_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_tpOptions_Text", resourceCulture);
            }
        }
        
        internal static string BarCustomizationControl_tpToolbars_Text {
            get {
                return ResourceManager.GetString("BarCustomizationControl_tpToolbars_Text", resourceCulture);
            }
        }
        
        internal static string CategoryErrorException_btDeleteCategory_Text {
            get {
                return ResourceManager.GetString("CategoryErrorException_btDeleteCategory_Text", resourceCulture);
            }
        }
        
        internal static string CategoryErrorException_btNewCategory_Text {
            get {
                return ResourceManager.GetString("CategoryErrorException_btNewCategory_Text", resourceCulture);
            }
        }
        
        internal static string CategoryErrorException_btResetDefaults_Text {
            get {
                return ResourceManager.GetString("CategoryErrorException_btResetDefaults_Text", resourceCulture);
            }
        }
        
        internal static string CategoryErrorException_miDeleteCategory_Caption {
            get {
                return ResourceManager.GetString("CategoryErrorException_miDeleteCategory_Caption", resourceCulture);
            }
        }
        
        internal static string CategoryErrorException_miNewCategory_Caption {
            get {
                return ResourceManager.GetString("CategoryErrorException_miNewCategory_Caption", resourceCulture);
            }
        }
        
        internal static string CategoryErrorException_miResetDefaults_Caption {
            get {
                return ResourceManager.GetString("CategoryErrorException_miResetDefaults_Caption", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_btnApply_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_btnApply_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_btnCancel_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_btnCancel_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_btnDelete_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_btnDelete_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_btnOK_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_btnOK_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_cbNamedFolders_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_cbNamedFolders_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_gbAvailableFolders_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_gbAvailableFolders_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_lbFolderSet_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_lbFolderSet_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_lbSelectedFolders_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_lbSelectedFolders_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_lbText_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_lbText_Text", resourceCulture);
            }
        }
        
        internal static string ChooseFolderForm_this_Text {
            get {
                return ResourceManager.GetString("ChooseFolderForm_this_Text", resourceCulture);
            }
        }
        
        internal static string CustomPropertyGrid_btAlphabetical_Hint {
            get {
                return ResourceManager.GetString("CustomPropertyGrid_btAlphabetical_Hint", resourceCulture);
            }
        }
        
        internal static string CustomPropertyGrid_btCategorized_Hint {
            get {
                return ResourceManager.GetString("CustomPropertyGrid_btCategorized_Hint", resourceCulture);
            }
        }

        internal static string DocumentCategoriesOptionsPage_lbProviderCategoriesCaption_Text {
            get {
                return ResourceManager.GetString("DocumentCategoriesOptionsPage_lbProviderCategoriesCaption_Text", resourceCulture);
            }
        }

        internal static string DocumentDialog_btCancel_Text {
            get {
                return ResourceManager.GetString("DocumentDialog_btCancel_Text", resourceCulture);
            }
        }
        
        internal static string DocumentDialog_btHelp_Text {
            get {
                return ResourceManager.GetString("DocumentDialog_btHelp_Text", resourceCulture);
            }
        }
        
        internal static string DocumentDialog_btOK_Text {
            get {
                return ResourceManager.GetString("DocumentDialog_btOK_Text", resourceCulture);
            }
        }
        
        internal static string DocumentDialog_btReset_Text {
            get {
                return ResourceManager.GetString("DocumentDialog_btReset_Text", resourceCulture);
            }
        }

        internal static string EnvDocumentCategoriesOptions_colCategory_Caption {
            get {
                return ResourceManager.GetString("EnvDocumentCategoriesOptions_colCategory_Caption", resourceCulture);
            }
        }
        
        internal static string EnvDocumentCategoriesOptions_colColor_Caption {
            get {
                return ResourceManager.GetString("EnvDocumentCategoriesOptions_colColor_Caption", resourceCulture);
            }
        }
        
        internal static string EnvDocumentCategoriesOptions_colShape_Caption {
            get {
                return ResourceManager.GetString("EnvDocumentCategoriesOptions_colShape_Caption", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_btAssign_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_btAssign_Text", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_btRemove_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_btRemove_Text", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_btReset_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_btReset_Text", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_lbCommandSearch_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_lbCommandSearch_Text", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_lbContext_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_lbContext_Text", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_lbSchemeText_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_lbSchemeText_Text", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_lbSelected_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_lbSelected_Text", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_lbShortCut_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_lbShortCut_Text", resourceCulture);
            }
        }
        
        internal static string EnvShortcutOptions_lbUsedBy_Text {
            get {
                return ResourceManager.GetString("EnvShortcutOptions_lbUsedBy_Text", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_btnActiveDocument_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_btnActiveDocument_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_btnErrors_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_btnErrors_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_btnMessages_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_btnMessages_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_btnWarnings_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_btnWarnings_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_colColumn_ColumnName {
            get {
                return ResourceManager.GetString("ErrorListControl_colColumn_ColumnName", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_colDescription_ColumnName {
            get {
                return ResourceManager.GetString("ErrorListControl_colDescription_ColumnName", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_colImage_ColumnName {
            get {
                return ResourceManager.GetString("ErrorListControl_colImage_ColumnName", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_colLine_ColumnName {
            get {
                return ResourceManager.GetString("ErrorListControl_colLine_ColumnName", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_colLocation_ColumnName {
            get {
                return ResourceManager.GetString("ErrorListControl_colLocation_ColumnName", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_colNumber_ColumnName {
            get {
                return ResourceManager.GetString("ErrorListControl_colNumber_ColumnName", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_lbDisplayedItemsCount_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_lbDisplayedItemsCount_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_miClear_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_miClear_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_miCopy_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_miCopy_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_miGotoError_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_miGotoError_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorListControl_miWordWrap_Caption {
            get {
                return ResourceManager.GetString("ErrorListControl_miWordWrap_Caption", resourceCulture);
            }
        }
        
        internal static string ErrorReportContentsForm_btClose_Text {
            get {
                return ResourceManager.GetString("ErrorReportContentsForm_btClose_Text", resourceCulture);
            }
        }
        
        internal static string ErrorReportContentsForm_btSendReport_Text {
            get {
                return ResourceManager.GetString("ErrorReportContentsForm_btSendReport_Text", resourceCulture);
            }
        }
        
        internal static string ErrorReportContentsForm_this_Text {
            get {
                return ResourceManager.GetString("ErrorReportContentsForm_this_Text", resourceCulture);
            }
        }
        
        internal static string ErrorReportContentsForm_this_Text_ShowSystemInfo {
            get {
                return ResourceManager.GetString("ErrorReportContentsForm_this_Text_ShowSystemInfo", resourceCulture);
            }
        }
        
        internal static string ErrorReportForm_btDontSend_Text {
            get {
                return ResourceManager.GetString("ErrorReportForm_btDontSend_Text", resourceCulture);
            }
        }
        
        internal static string ErrorReportForm_btSend_Text {
            get {
                return ResourceManager.GetString("ErrorReportForm_btSend_Text", resourceCulture);
            }
        }
        
        internal static string ErrorReportForm_chkAddition_Text {
            get {
                return ResourceManager.GetString("ErrorReportForm_chkAddition_Text", resourceCulture);
            }
        }
        
        internal static string ErrorReportForm_lbSeeReport_Text {
            get {
                return ResourceManager.GetString("ErrorReportForm_lbSeeReport_Text", resourceCulture);
            }
        }
        
        internal static string ErrorReportForm_lbTell_Text {
            get {
                return ResourceManager.GetString("ErrorReportForm_lbTell_Text", resourceCulture);
            }
        }

        internal static string FindReplaceControl_biFind_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biFind_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biFind_Description {
            get {
                return ResourceManager.GetString("FindReplaceControl_biFind_Description", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biFindInFiles_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biFindInFiles_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biFindInFiles_Description {
            get {
                return ResourceManager.GetString("FindReplaceControl_biFindInFiles_Description", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexAnyOneCharacterInTheSet_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexAnyOneCharacterInTheSet_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexAnyOneCharacterNotInTheSet_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexAnyOneCharacterNotInTheSet_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexAnySingleCharacter_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexAnySingleCharacter_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexBeginningOfLine_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexBeginningOfLine_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexBeginningOfWord_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexBeginningOfWord_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexEndOfLine_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexEndOfLine_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexEndOfWord_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexEndOfWord_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexESC_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexESC_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexIdentifier_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexIdentifier_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexInteger_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexInteger_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexLineBreak_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexLineBreak_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexOneOrMore_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexOneOrMore_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexOr_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexOr_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexQuotedString_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexQuotedString_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceFindWhat_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceFindWhat_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE1_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE1_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE2_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE2_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE3_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE3_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE4_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE4_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE5_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE5_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE6_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE6_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE7_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE7_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE8_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE8_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexReplaceTE9_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexReplaceTE9_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexSpaceOrTab_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexSpaceOrTab_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexTagExpression_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexTagExpression_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biRegexZeroOrMore_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biRegexZeroOrMore_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biReplace_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biReplace_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biReplace_Description {
            get {
                return ResourceManager.GetString("FindReplaceControl_biReplace_Description", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biReplaceInFiles_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biReplaceInFiles_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biReplaceInFiles_Description {
            get {
                return ResourceManager.GetString("FindReplaceControl_biReplaceInFiles_Description", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biWCAnyCharacter_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biWCAnyCharacter_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biWCAnyOneCharacterInTheSet_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biWCAnyOneCharacterInTheSet_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biWCAnyOneCharacterNotInTheSet_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biWCAnyOneCharacterNotInTheSet_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biWCAnySingleCharacter_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biWCAnySingleCharacter_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biWCAnySingleDigit_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biWCAnySingleDigit_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_biWCESC_Caption {
            get {
                return ResourceManager.GetString("FindReplaceControl_biWCESC_Caption", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_btnChooseFolder_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_btnChooseFolder_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_btnFind_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_btnFind_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_btnFindAll_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_btnFindAll_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_btnMark_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_btnMark_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_btnPatternListFind_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_btnPatternListFind_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_btnPatternListReplace_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_btnPatternListReplace_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_btnReplace_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_btnReplace_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_btnReplaceAll_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_btnReplaceAll_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_chkCase_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_chkCase_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_chkFileNamesOnly_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_chkFileNamesOnly_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_chkIncludeSubFolders_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_chkIncludeSubFolders_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_chkKeepOpen_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_chkKeepOpen_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_chkSearchHidden_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_chkSearchHidden_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_chkSearchUp_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_chkSearchUp_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_chkUse_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_chkUse_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_chkWord_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_chkWord_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_exFindOptions_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_exFindOptions_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_exResultOptions_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_exResultOptions_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_lbFileTypes_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_lbFileTypes_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_lbFind_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_lbFind_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_lbLookIn_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_lbLookIn_Text", resourceCulture);
            }
        }
        
        internal static string FindReplaceControl_lbReplace_Text {
            get {
                return ResourceManager.GetString("FindReplaceControl_lbReplace_Text", resourceCulture);
            }
        }

        internal static string FindResultsControl_biClear_Caption {
            get {
                return ResourceManager.GetString("FindResultsControl_biClear_Caption", resourceCulture);
            }
        }
        
        internal static string FindResultsControl_biClear_Hint {
            get {
                return ResourceManager.GetString("FindResultsControl_biClear_Hint", resourceCulture);
            }
        }
        
        internal static string FindResultsControl_biCopy_Caption {
            get {
                return ResourceManager.GetString("FindResultsControl_biCopy_Caption", resourceCulture);
            }
        }
        
        internal static string FindResultsControl_biGotoCurrent_Caption {
            get {
                return ResourceManager.GetString("FindResultsControl_biGotoCurrent_Caption", resourceCulture);
            }
        }
        
        internal static string FindResultsControl_biGotoCurrent_Hint {
            get {
                return ResourceManager.GetString("FindResultsControl_biGotoCurrent_Hint", resourceCulture);
            }
        }
        
        internal static string FindResultsControl_biGotoNext_Caption {
            get {
                return ResourceManager.GetString("FindResultsControl_biGotoNext_Caption", resourceCulture);
            }
        }
        
        internal static string FindResultsControl_biGotoNext_Hint {
            get {
                return ResourceManager.GetString("FindResultsControl_biGotoNext_Hint", resourceCulture);
            }
        }
        
        internal static string FindResultsControl_biGotoPrev_Caption {
            get {
                return ResourceManager.GetString("FindResultsControl_biGotoPrev_Caption", resourceCulture);
            }
        }
        
        internal static string FindResultsControl_biGotoPrev_Hint {
            get {
                return ResourceManager.GetString("FindResultsControl_biGotoPrev_Hint", resourceCulture);
            }
        }

        internal static string MailOptionsControl_chkAuthentication_Text {
            get {
                return ResourceManager.GetString("MailOptionsControl_chkAuthentication_Text", resourceCulture);
            }
        }
        
        internal static string MailOptionsControl_chkEnableSsl_Text {
            get {
                return ResourceManager.GetString("MailOptionsControl_chkEnableSsl_Text", resourceCulture);
            }
        }
        
        internal static string MailOptionsControl_lbFromAddress_Text {
            get {
                return ResourceManager.GetString("MailOptionsControl_lbFromAddress_Text", resourceCulture);
            }
        }
        
        internal static string MailOptionsControl_lbName_Text {
            get {
                return ResourceManager.GetString("MailOptionsControl_lbName_Text", resourceCulture);
            }
        }
        
        internal static string MailOptionsControl_lbPassword_Text {
            get {
                return ResourceManager.GetString("MailOptionsControl_lbPassword_Text", resourceCulture);
            }
        }
        
        internal static string MailOptionsControl_lbPort_Text {
            get {
                return ResourceManager.GetString("MailOptionsControl_lbPort_Text", resourceCulture);
            }
        }
        
        internal static string MailOptionsControl_lbSmtpServer_Text {
            get {
                return ResourceManager.GetString("MailOptionsControl_lbSmtpServer_Text", resourceCulture);
            }
        }
        
        internal static string MailOptionsControl_lbTimeout_Text {
            get {
                return ResourceManager.GetString("MailOptionsControl_lbTimeout_Text", resourceCulture);
            }
        }

        internal static string MainSettingsPage_lbExportDescription_Text {
            get {
                return ResourceManager.GetString("MainSettingsPage_lbExportDescription_Text", resourceCulture);
            }
        }
        
        internal static string MainSettingsPage_lbImportDescription_Text {
            get {
                return ResourceManager.GetString("MainSettingsPage_lbImportDescription_Text", resourceCulture);
            }
        }
        
        internal static string MainSettingsPage_lbResetDescription_Text {
            get {
                return ResourceManager.GetString("MainSettingsPage_lbResetDescription_Text", resourceCulture);
            }
        }
        
        internal static string MainSettingsPage_rbExport_Text {
            get {
                return ResourceManager.GetString("MainSettingsPage_rbExport_Text", resourceCulture);
            }
        }
        
        internal static string MainSettingsPage_rbImport_Text {
            get {
                return ResourceManager.GetString("MainSettingsPage_rbImport_Text", resourceCulture);
            }
        }
        
        internal static string MainSettingsPage_rbReset_Text {
            get {
                return ResourceManager.GetString("MainSettingsPage_rbReset_Text", resourceCulture);
            }
        }
        
        internal static string ModuleLoadingErrorForm_btSend_Text {
            get {
                return ResourceManager.GetString("ModuleLoadingErrorForm_btSend_Text", resourceCulture);
            }
        }
        
        internal static string ModuleLoadingErrorForm_chkAddition_Text {
            get {
                return ResourceManager.GetString("ModuleLoadingErrorForm_chkAddition_Text", resourceCulture);
            }
        }
        
        internal static string NewItemForm_btCancel_Text {
            get {
                return ResourceManager.GetString("NewItemForm_btCancel_Text", resourceCulture);
            }
        }
        
        internal static string NewItemForm_btHelp_Text {
            get {
                return ResourceManager.GetString("NewItemForm_btHelp_Text", resourceCulture);
            }
        }
        
        internal static string NewItemForm_lbName_Text {
            get {
                return ResourceManager.GetString("NewItemForm_lbName_Text", resourceCulture);
            }
        }

        internal static string OpenWindowListForm_btActivate_Text {
            get {
                return ResourceManager.GetString("OpenWindowListForm_btActivate_Text", resourceCulture);
            }
        }
        
        internal static string OpenWindowListForm_btClose_Text {
            get {
                return ResourceManager.GetString("OpenWindowListForm_btClose_Text", resourceCulture);
            }
        }
        
        internal static string OpenWindowListForm_btCloseWindow_Text {
            get {
                return ResourceManager.GetString("OpenWindowListForm_btCloseWindow_Text", resourceCulture);
            }
        }
        
        internal static string OpenWindowListForm_btHelp_Text {
            get {
                return ResourceManager.GetString("OpenWindowListForm_btHelp_Text", resourceCulture);
            }
        }
        
        internal static string OpenWindowListForm_btSave_Text {
            get {
                return ResourceManager.GetString("OpenWindowListForm_btSave_Text", resourceCulture);
            }
        }
        
        internal static string OpenWindowListForm_clName_Text {
            get {
                return ResourceManager.GetString("OpenWindowListForm_clName_Text", resourceCulture);
            }
        }
        
        internal static string OpenWindowListForm_clPath_Text {
            get {
                return ResourceManager.GetString("OpenWindowListForm_clPath_Text", resourceCulture);
            }
        }
        
        internal static string OpenWindowListForm_this_Text {
            get {
                return ResourceManager.GetString("OpenWindowListForm_this_Text", resourceCulture);
            }
        }

        internal static string OptionsForm_btCancel_Text {
            get {
                return ResourceManager.GetString("OptionsForm_btCancel_Text", resourceCulture);
            }
        }
        
        internal static string OptionsForm_btOK_Text {
            get {
                return ResourceManager.GetString("OptionsForm_btOK_Text", resourceCulture);
            }
        }
        
        internal static string OptionsForm_btResetDefaults_Text {
            get {
                return ResourceManager.GetString("OptionsForm_btResetDefaults_Text", resourceCulture);
            }
        }
        
        internal static string OptionsForm_lbFailureMessage_Text {
            get {
                return ResourceManager.GetString("OptionsForm_lbFailureMessage_Text", resourceCulture);
            }
        }
        
        internal static string OptionsForm_this_Text {
            get {
                return ResourceManager.GetString("OptionsForm_this_Text", resourceCulture);
            }
        }

        internal static string ProductUpdateForm_btBrowse_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_btBrowse_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_btCancel_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_btCancel_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_btHelp_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_btHelp_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_btRefresh_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_btRefresh_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_btUpdate_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_btUpdate_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_chkJustDownload_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_chkJustDownload_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_chkSaveAuth_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_chkSaveAuth_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_chkSaveFile_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_chkSaveFile_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_gbAuthentication_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_gbAuthentication_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_gbProductInfo_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_gbProductInfo_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbBanner_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbBanner_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbCurrentVersionCaption_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbCurrentVersionCaption_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbFileName_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbFileName_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbHistoryLink_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbHistoryLink_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbLogin_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbLogin_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbPassword_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbPassword_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbProductCaption_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbProductCaption_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbProductStateCaption_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbProductStateCaption_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbSize_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbSize_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbSizeCaption_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbSizeCaption_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_lbVersionCaption_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_lbVersionCaption_Text", resourceCulture);
            }
        }
        
        internal static string ProductUpdateForm_this_Text {
            get {
                return ResourceManager.GetString("ProductUpdateForm_this_Text", resourceCulture);
            }
        }
        
        internal static string PropertyBrowserControl_btDescription_Hint {
            get {
                return ResourceManager.GetString("PropertyBrowserControl_btDescription_Hint", resourceCulture);
            }
        }

        internal static string ReportContentControl_lFileReport_Text {
            get {
                return ResourceManager.GetString("ReportContentControl_lFileReport_Text", resourceCulture);
            }
        }
        
        internal static string ReportContentControl_lReportInfo_Text {
            get {
                return ResourceManager.GetString("ReportContentControl_lReportInfo_Text", resourceCulture);
            }
        }

        internal static string RestoreDocumentsOptionsPage_lbAutosaveInterval_Text {
            get {
                return ResourceManager.GetString("RestoreDocumentsOptionsPage_lbAutosaveInterval_Text", resourceCulture);
            }
        }
        
        internal static string RestoreDocumentsOptionsPage_lbMin_Text {
            get {
                return ResourceManager.GetString("RestoreDocumentsOptionsPage_lbMin_Text", resourceCulture);
            }
        }
        
        internal static string RestoreDocumentsOptionsPage_lbRestorableDocuments_Text {
            get {
                return ResourceManager.GetString("RestoreDocumentsOptionsPage_lbRestorableDocuments_Text", resourceCulture);
            }
        }
        
        internal static string RestoreDocumentsOptionsPage_lbRestoreSettings_Text {
            get {
                return ResourceManager.GetString("RestoreDocumentsOptionsPage_lbRestoreSettings_Text", resourceCulture);
            }
        }

        internal static string SaveSettingsPage_btnBrowse_Text {
            get {
                return ResourceManager.GetString("SaveSettingsPage_btnBrowse_Text", resourceCulture);
            }
        }
        
        internal static string SaveSettingsPage_lbDescription_Text {
            get {
                return ResourceManager.GetString("SaveSettingsPage_lbDescription_Text", resourceCulture);
            }
        }
        
        internal static string SaveSettingsPage_lbFileNameDescription_Text {
            get {
                return ResourceManager.GetString("SaveSettingsPage_lbFileNameDescription_Text", resourceCulture);
            }
        }
        
        internal static string SaveSettingsPage_lbPathDescription_Text {
            get {
                return ResourceManager.GetString("SaveSettingsPage_lbPathDescription_Text", resourceCulture);
            }
        }
        
        internal static string SaveSettingsPage_rbDontSave_Text {
            get {
                return ResourceManager.GetString("SaveSettingsPage_rbDontSave_Text", resourceCulture);
            }
        }
        
        internal static string SaveSettingsPage_rbSave_Text {
            get {
                return ResourceManager.GetString("SaveSettingsPage_rbSave_Text", resourceCulture);
            }
        }
        
        internal static string SettingsSelectionPage_btnBrowse_Text {
            get {
                return ResourceManager.GetString("SettingsSelectionPage_btnBrowse_Text", resourceCulture);
            }
        }
        
        internal static string SettingsSelectionPage_lbDescription_Text {
            get {
                return ResourceManager.GetString("SettingsSelectionPage_lbDescription_Text", resourceCulture);
            }
        }
        
        internal static string SettingsSelectionPage_lbHelpSelect_Text {
            get {
                return ResourceManager.GetString("SettingsSelectionPage_lbHelpSelect_Text", resourceCulture);
            }
        }

        #endregion
    }
}
