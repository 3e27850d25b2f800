/*
 * Defines two plain enumerations with no behaviour of their own: one lists the modes a security
 * manager view can be in, the other lists the reasons a save can be requested.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.Shell.Controls;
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
	public enum DbSecurityManagerModes
	{
		None,
		EditingObject,
		NewObject,
		NoEditor,
		NoRights,
		View
	}

	public enum SaveReason
	{
		WindowClosing,
		ConnectionModifying,
		TreeNavigation
	}
}
