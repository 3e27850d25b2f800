/*
 * Registers twelve boolean document options: the pinning, table data view, split layout,
 * transaction and output parameter options start true, and the other five start false.
 */
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
	internal sealed class DocumentOptionGroup : SimpleOptionGroup
	{
		public DocumentOptionGroup()
		{
			AddOption("PinDocumentByDefault", true);
			AddOption("PinDocumentDbSourceObject", true);
			AddOption("StopOnError", false);
			AddOption("WriteToSqlLog", false);
			AddOption("ShowDataView", false);
			AddOption("ShowTableDataView", true);
			AddOption("RedirectToDataWindow", false);
			AddOption("ActivateDataEditor", false);
			AddOption("SplittedDocumentViewLayout", true);
			AddOption("SplittedDbObjectDocumentViewLayout", true);
			AddOption("UseTransactions", true);
			AddOption("ShowOutputParams", true);
   		}

	}
}
