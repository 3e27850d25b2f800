/*
 * Registers four default options, covering document restoring, window activation, auto-save
 * interval and restorable file types.
 */
using Devart.Shell.Common;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell {
	public class RestoreDocumentsOptionGroup : SimpleOptionGroup {

		public RestoreDocumentsOptionGroup() {
			AddOption("RestoreOpenDocuments", true);
			AddOption("ActivateLastActiveWindow", true);
			AddOption("AutoSaveInterval", 1);
			AddOption("RestorableFileTypes", "xml|txt");
		}
	}
}
