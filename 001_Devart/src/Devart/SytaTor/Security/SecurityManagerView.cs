using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjectsUI;
using Devart.SytaTor.Security.DbObjects;
using Devart.SytaTor.Security.DbObjects.Profiles;
using Devart.SytaTor.Security.DbObjects.Users;
using Devart.SytaTor.Security.Properties;
using Devart.SytaTor.Security.Security;
using Devart.SytaTor.Security.UserControls;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Code.ScriptComparer;
using Devart.SytaTor.UI.Properties;
using Devart.Shell.Controls;
using Devart.Shell.Editors;
using Devart.Shell.NodeEditors;
using Devart.Shell.Windows;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTab;
using DevExpress.XtraGrid;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.Security
{
	/// <summary>
	/// Modes of the security manager editor.
	/// </summary>
	public enum DbSecurityManagerModes
	{
		None,
		EditingObject,
		NewObject,
		NoEditor,
		NoRights,
		View
	}

	/// <summary>
	/// Reasons that trigger a save prompt in the security manager.
	/// </summary>
	public enum SaveReason
	{
		WindowClosing,
		ConnectionModifying,
		TreeNavigation
	}
}
