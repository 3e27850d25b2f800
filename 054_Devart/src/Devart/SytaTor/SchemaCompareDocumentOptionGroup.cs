/*
 * Option group for schema comparison documents. It persists the text comparison engine, whether
 * columns are sorted by default, and an external comparer's path and argument string. Each
 * initializer matches its DefaultValue attribute: the internal engine, no sorting, an empty path,
 * and "%file1% %file2%".
 */
using Devart.Shell.Common.OptionGroup;
using DevExpress.XtraGrid.Columns;
using Devart.Shell;
using Devart.Shell.Utils;
using System.ComponentModel;

namespace Devart.SytaTor
{
	sealed class SchemaCompareDocumentOptionGroup : OptionGroup
	{
		public SchemaCompareDocumentOptionGroup()
			: base()
		{
		}



        [Persistent]
        [DefaultValue(Shell.TextCompareEngineType.Internal)]
		public Devart.Shell.TextCompareEngineType ComparerEngineType = Shell.TextCompareEngineType.Internal;

		[Persistent]
		[DefaultValue(false)]
		public bool ComparerSortColumnsDefault = false;

		[Persistent]
		[DefaultValue("")]
        public string ComparerPath = "";

		[Persistent]
		[DefaultValue("%file1% %file2%")]
        public string ComparerArgs = "%file1% %file2%";
	}
}
