namespace Devart.Shell
{
	[System.Diagnostics.DebuggerNonUserCode]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	public class WizardFormRes
	{
		private static global::System.Resources.ResourceManager resourceMan;
		private static global::System.Globalization.CultureInfo resourceCulture;
		internal WizardFormRes()
		{
		}
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("Devart.Shell.Text.Resx.WizardFormRes", typeof(WizardFormRes).Assembly);
				}
				return resourceMan;
			}
		}
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture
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
		public static string FinishPage_btShowLogFile_Text
		{
			get
			{
				return ResourceManager.GetString("FinishPage_btShowLogFile_Text", resourceCulture);
			}
		}
		public static string FinishPage_chkCloseFinishPage_Properties_Caption
		{
			get
			{
				return ResourceManager.GetString("FinishPage_chkCloseFinishPage_Properties_Caption", resourceCulture);
			}
		}
		public static string ProgressPage_btMinimize_Text
		{
			get
			{
				return ResourceManager.GetString("ProgressPage_btMinimize_Text", resourceCulture);
			}
		}
		public static string WizardForm_btBack_Text
		{
			get
			{
				return ResourceManager.GetString("WizardForm_btBack_Text", resourceCulture);
			}
		}
		public static string WizardForm_btCancel_Text
		{
			get
			{
				return ResourceManager.GetString("WizardForm_btCancel_Text", resourceCulture);
			}
		}
		public static string WizardForm_btNext_Text
		{
			get
			{
				return ResourceManager.GetString("WizardForm_btNext_Text", resourceCulture);
			}
		}
		public static string WizardForm_btnSave_Text
		{
			get
			{
				return ResourceManager.GetString("WizardForm_btnSave_Text", resourceCulture);
			}
		}
		public static string WizardForm_btnSaveCommandLine_Caption
		{
			get
			{
				return ResourceManager.GetString("WizardForm_btnSaveCommandLine_Caption", resourceCulture);
			}
		}
		public static string WizardForm_btnSaveTemplate_Caption
		{
			get
			{
				return ResourceManager.GetString("WizardForm_btnSaveTemplate_Caption", resourceCulture);
			}
		}
		public static string WizardForm_lbDescription_Text
		{
			get
			{
				return ResourceManager.GetString("WizardForm_lbDescription_Text", resourceCulture);
			}
		}
		public static string WizardForm_lbStep_Text
		{
			get
			{
				return ResourceManager.GetString("WizardForm_lbStep_Text", resourceCulture);
			}
		}
		public static string WizardForm_this_Text
		{
			get
			{
				return ResourceManager.GetString("WizardForm_this_Text", resourceCulture);
			}
		}
	}
}
