namespace Devart.SytaTor
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    internal partial class UIRes
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UIRes()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.SytaTor.UIRes", typeof(UIRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AdvancedTreeOutlineControl_btAutoRefresh_ToolTip
        {
            get
            {
                return ResourceManager.GetString("AdvancedTreeOutlineControl_btAutoRefresh_ToolTip", resourceCulture);
            }
        }

        internal static string AdvancedTreeOutlineControl_btRefresh_ToolTip
        {
            get
            {
                return ResourceManager.GetString("AdvancedTreeOutlineControl_btRefresh_ToolTip", resourceCulture);
            }
        }

        internal static string AdvancedTreeOutlineControl_lbFilter_Caption
        {
            get
            {
                return ResourceManager.GetString("AdvancedTreeOutlineControl_lbFilter_Caption", resourceCulture);
            }
        }

        internal static string CategorySelectorControl_lbCategory_Text
        {
            get
            {
                return ResourceManager.GetString("CategorySelectorControl_lbCategory_Text", resourceCulture);
            }
        }

        internal static string DatabaseActionButtonsPanel_btnCancel_Text
        {
            get
            {
                return ResourceManager.GetString("DatabaseActionButtonsPanel_btnCancel_Text", resourceCulture);
            }
        }

        internal static string DatabaseActionButtonsPanel_btnOk_Text
        {
            get
            {
                return ResourceManager.GetString("DatabaseActionButtonsPanel_btnOk_Text", resourceCulture);
            }
        }

        internal static string DatabaseDestinationControl_lbSchema_Text
        {
            get
            {
                return ResourceManager.GetString("DatabaseDestinationControl_lbSchema_Text", resourceCulture);
            }
        }

        internal static string SytaTorWizardForm_btScriptChanges_Text
        {
            get
            {
                return ResourceManager.GetString("SytaTorWizardForm_btScriptChanges_Text", resourceCulture);
            }
        }

        internal static string DestinationControl_btEdit_Text
        {
            get
            {
                return ResourceManager.GetString("DestinationControl_btEdit_Text", resourceCulture);
            }
        }

        internal static string DestinationControl_btNew_Text
        {
            get
            {
                return ResourceManager.GetString("DestinationControl_btNew_Text", resourceCulture);
            }
        }

        internal static string DestinationControl_lbConnection_Text
        {
            get
            {
                return ResourceManager.GetString("DestinationControl_lbConnection_Text", resourceCulture);
            }
        }

        internal static string DestinationControl_lbServerVersion_Text
        {
            get
            {
                return ResourceManager.GetString("DestinationControl_lbServerVersion_Text", resourceCulture);
            }
        }

        internal static string OptionsProfileNewDialog_btCancel_Text
        {
            get
            {
                return ResourceManager.GetString("OptionsProfileNewDialog_btCancel_Text", resourceCulture);
            }
        }

        internal static string OptionsProfileNewDialog_btOk_Text
        {
            get
            {
                return ResourceManager.GetString("OptionsProfileNewDialog_btOk_Text", resourceCulture);
            }
        }

        internal static string OptionsProfileNewDialog_chbActivate_Text
        {
            get
            {
                return ResourceManager.GetString("OptionsProfileNewDialog_chbActivate_Text", resourceCulture);
            }
        }

        internal static string OptionsProfileNewDialog_lbCopySettings_Text
        {
            get
            {
                return ResourceManager.GetString("OptionsProfileNewDialog_lbCopySettings_Text", resourceCulture);
            }
        }

        internal static string OptionsProfileNewDialog_lbPath_Text
        {
            get
            {
                return ResourceManager.GetString("OptionsProfileNewDialog_lbPath_Text", resourceCulture);
            }
        }

        internal static string OptionsProfileNewDialog_lbProfileName_Text
        {
            get
            {
                return ResourceManager.GetString("OptionsProfileNewDialog_lbProfileName_Text", resourceCulture);
            }
        }

        internal static string OptionsProfileNewDialog_this_Text
        {
            get
            {
                return ResourceManager.GetString("OptionsProfileNewDialog_this_Text", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_btActivate_Text
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_btActivate_Text", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_btEditOptions_Text
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_btEditOptions_Text", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_btNewProfile_Text
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_btNewProfile_Text", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_btShowInFolder_Text
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_btShowInFolder_Text", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_colFilePath_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_colFilePath_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_colName_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_colName_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_lbWarning_Text
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_lbWarning_Text", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_miActivate_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_miActivate_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_miCopyFilePath_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_miCopyFilePath_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_miDelete_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_miDelete_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_miEditOptions_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_miEditOptions_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_miRename_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_miRename_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_miResetToDefaults_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_miResetToDefaults_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_miShowInFolder_Caption
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_miShowInFolder_Caption", resourceCulture);
            }
        }

        internal static string ProfileOptionPage_ohProfiles_Text
        {
            get
            {
                return ResourceManager.GetString("ProfileOptionPage_ohProfiles_Text", resourceCulture);
            }
        }

        internal static string TableDestinationControl_ExistingTablesAndViews
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_ExistingTablesAndViews", resourceCulture);
            }
        }

        internal static string TableDestinationControl_ExistingViews
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_ExistingViews", resourceCulture);
            }
        }

        internal static string TableDestinationControl_ProceduresAndFunctions
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_ProceduresAndFunctions", resourceCulture);
            }
        }

        internal static string TableDestinationControl_rbNewTable_Properties_Caption
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_rbNewTable_Properties_Caption", resourceCulture);
            }
        }

        internal static string TableDestinationControl_rbTable_Properties_Caption
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_rbTable_Properties_Caption", resourceCulture);
            }
        }

        internal static string TableDestinationControl_Tables
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_Tables", resourceCulture);
            }
        }

        internal static string TableDestinationControl_TablesAndViews
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_TablesAndViews", resourceCulture);
            }
        }

        internal static string TableDestinationControl_Views
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_Views", resourceCulture);
            }
        }

        internal static string TableDestinationControl_waitControl_Description
        {
            get
            {
                return ResourceManager.GetString("TableDestinationControl_waitControl_Description", resourceCulture);
            }
        }
    }
}
