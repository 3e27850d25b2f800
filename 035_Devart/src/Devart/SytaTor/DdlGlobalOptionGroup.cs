/*
 * Option group with two persisted boolean DDL settings under the Global category, whose display
 * texts come from string resources; ToString returns GlossaryRes.General.
 */
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
	[CategoryInfo("Global", typeof(DbStringsRes), "DdlOptionsCategory_Global", -1, 5)]
	internal sealed class DdlGlobalOptionGroup : OptionGroup
	{
		/// <summary>
		/// DefaultValue only tells designers and property grids which value counts as the default,
		/// while the field initializer sets the real starting value, so keep the two in step.
		/// </summary>
		[Persistent]
		[StringResource(typeof(CommonServicesSR), "DdlOption_ShowDdlOptions")]
        [DefaultValue(true)]
        [Category("Global")]
		public bool ShowDdlOptions = true;
		[Persistent]
		[StringResource(typeof(CommonServicesSR), "DdlOption_AppendDdlToActiveDocument")]
        [Category("Global")]
        [DefaultValue(false)]
		public bool AppendDdlToActiveDocument;

		public override string ToString()
		{
			return GlossaryRes.General;
		}
	}
}
