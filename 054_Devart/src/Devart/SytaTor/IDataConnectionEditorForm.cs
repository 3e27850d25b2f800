/*
 * Form contract: create a connection for a provider, or edit one by ref.
 */
using System;
using System.Windows.Forms;

namespace Devart.SytaTor {
	public interface IDataConnectionEditorForm {
		IDataConnection CreateConnection(Guid targetProvider, IWin32Window owner);
		bool ModifyConnection(ref IDataConnection connection, IWin32Window owner);
	}
}
