/*
 * Declares a key type for user settings, a table of tool window Guids, and two attributes that
 * localize property-grid descriptions and categories. UserSettingInfo identifies a setting by
 * module Guid plus category name and compares by both. SRDescriptionAttribute and
 * SRCategoryAttribute pass their stored text through SR.GetString to localize it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Devart.Shell;
using Microsoft.VisualStudio;

using Debug = Devart.Shell.Debug;

namespace Devart.Shell
{
	internal struct UserSettingInfo
	{
		/// <summary>
		/// The default value has a null category and Guid.Empty, so IsEmpty returns true for it.
		/// </summary>
		public readonly static UserSettingInfo Empty;

		public UserSettingInfo(Guid moduleId, string category)
		{
			this.ModuleId = moduleId;
			this.Category = category;
		}

		public override bool Equals(object obj)
		{
			bool equals = false;
			if (obj != null) 
			{
				UserSettingInfo info = (UserSettingInfo)obj;
				// Two keys are equal when the module ids match and the categories compare as equal
				// with string.CompareTo, which is culture-sensitive.
				equals = (ModuleId == info.ModuleId) && 
					(this.Category.CompareTo(info.Category) == 0);
			}
			return equals;
		}

		public override int GetHashCode()
		{
			return Category.GetHashCode() ^ ModuleId.GetHashCode();
		}

		public static bool IsEmpty(UserSettingInfo setting)
		{
			// An empty-string category also counts as empty, not only null.
			return (string.IsNullOrEmpty(setting.Category) && (setting.ModuleId == Guid.Empty));
		}

		public Guid ModuleId;
		public string Category;
	}

	/// <summary>
	/// Contains ID's of tool windows.
	/// </summary>
	internal static class ToolWindows
	{
		/// <summary>
		/// Guids of well-known tool windows, used to refer to those windows by id.
		/// </summary>
		public static readonly Guid StartPage			 = new Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");
		public static readonly Guid Output				 = new Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
		public static readonly Guid Outline				 = new Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
		public static readonly Guid PropertyBrowser		 = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
		public static readonly Guid ErrorList			 = new Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
		public static readonly Guid FindReplace			 = new Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");
		public static readonly Guid FindResults			 = new Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");

		public static readonly Guid ProjectManager		 = new Guid("{3AE79031-E1BC-11D0-8F78-00A0C9110057}");
		public static readonly Guid ObjectView			 = new Guid("{D08E2AFE-44CE-4F20-85EB-139366571570}");
		public static readonly Guid CallStack			 = new Guid("{0504FF91-9D61-11D0-A794-00A0C9110051}");
		public static readonly Guid Breakpoints			 = new Guid("{1274EDA1-BEF5-4A3A-AC87-F018350E3CDE}");
		public static readonly Guid Watches				 = new Guid("{7C52F745-814E-474D-AC62-55448C2145FA}");
	}

}

namespace Microsoft.VisualStudio.Package
{
	#region Interop library classes

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// Makes the resource lookup run only once; after that, DescriptionValue holds the
        /// localized text.
        /// </summary>
        private bool replaced;

        public SRDescriptionAttribute(string description) : base(description) 
		{
		}

        public override string Description 
		{
            get 
			{
                if (!replaced) 
				{
                    replaced = true;
                    DescriptionValue = SR.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : System.ComponentModel.CategoryAttribute 
	{
        public SRCategoryAttribute(string category) : base(category) 
		{
		}
 
        /// <summary>
        /// CategoryAttribute calls this to localize its category name, and the name is used as the
        /// SR resource key.
        /// </summary>
        protected override string GetLocalizedString(string value)
		{
            return SR.GetString(value);
        }
    }

    #endregion
}
