/*
 * Holds the persisted Query Builder settings, registered under the name and feature QueryBuilder.
 * Five public fields in the Common category switch the grid, grid snapping, shadows and
 * background, and set the grid size. Each of them carries a Description key. Four properties set
 * how generated column names are qualified, whether the default schema is included and when names
 * are quoted. They carry neither Category nor Description.
 */
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

using QualificationType = Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.QualificationType;
namespace Devart.SytaTor
{
	[Devart.Shell.OptionGroup(Name = "QueryBuilder", Feature = "QueryBuilder")]
	internal sealed class QueryBuilderOptionGroup : OptionGroup
	{
		/// <summary>
		/// DefaultValue marks the default for persistence; each option also starts at the listed
		/// value (the enums' zero values are theirs).
		/// </summary>
		[Persistent]
		[DefaultValue(true)]
		public bool QualifyColumnNameWithAlias { get; set; } = true;

		[Description("QueryBuilderOption_EnableGrid")]
		[Category("Common")]
		[DefaultValue(true)]
		[Persistent]
		public bool EnableGrid = true;

		[Category("Common")]
		[Description("QueryBuilderOption_GridSize")]
		[Persistent]
		[DefaultValue(8)]
		public int GridSize = 8;

		[Category("Common")]
		[DefaultValue(true)]
		[Persistent]
		[Description("QueryBuilderOption_EnableShadows")]
		public bool EnableShadows = true;

		[Category("Common")]
		[Persistent]
		[Description("QueryBuilderOption_EnableGridSnap")]
		[DefaultValue(true)]
		public bool EnableGridSnap = true;

		[Description("QueryBuilderOption_EnableBackground")]
		[Category("Common")]
		[Persistent]
		[DefaultValue(true)]
		public bool EnableBackground = true;

		[Persistent]
		[DefaultValue(true)]
		public bool QualifyColumnName { get; set; } = true;

		[Persistent]
		[DefaultValue(QualificationType.AppendTable)]
		public QualificationType QualificationType { get; set; }

		/// <summary>
		/// The only bool option that starts off.
		/// </summary>
		[Persistent]
		[DefaultValue(false)]
		public bool IncludeDefaultSchema { get; set; }

		[DefaultValue(QuotationType.WhenRequired)]
		[Persistent]
		public QuotationType QuotationType { get; set; }
	}
}
