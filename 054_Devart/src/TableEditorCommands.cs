/*
 * Registers the table editor's commands with the shell's command service, then builds a top-level
 * table menu and three context menus (columns, indexes, constraints) out of those commands. Every
 * bar control points back to a command by its name and category strings, so the names used in the
 * two halves must match exactly. The table menu's parent and position depend on which IDE hosts
 * the shell. Its visibility is tied to a "Table" UI context registered here. RegisterTableCommands
 * is the only entry point and keeps no state of its own.
 */
using System;
using Devart.SytaTor;
using Devart.Shell;

/// <summary>
/// Holds only a static method, so no instance is ever needed.
/// </summary>
internal sealed class TableEditorCommands
{
	/// <summary>
	/// Uses the command, command bar and UI contexts services from ServiceManager without any null
	/// check, so all three must be available when this runs.
	/// </summary>
	public static void RegisterTableCommands()
	{
		ICommandService myCommandService = ServiceManager.Commands;
		// Every command here shares the "Document" category and "TableEditor" group. The integer
		// and the CommandBehaviour flags are passed through as given, and EditColumn alone uses
		// NewToolbarItem rather than Toolbar.
		myCommandService.AddCommand("EditColumn", "Document", "TableEditor", CommonServicesSR.EditColumnCmdText, CommonServicesSR.EditColumnCmdTextToolTip, 1351, CommandBehaviour.NewToolbarItem);
		myCommandService.AddCommand("NewColumn", "Document", "TableEditor", CommonServicesSR.NewColumnCmdText, CommonServicesSR.NewColumnCmdToolTip, 1308, CommandBehaviour.Toolbar);
		// MoveUpColumn and MoveDownColumn are placed only in the columns popup below, never in the
		// table menu.
		myCommandService.AddCommand("MoveUpColumn", "Document", "TableEditor", CommonServicesSR.MoveUpColumnCmdText, CommonServicesSR.MoveUpColumnCmdTextToolTip, -1, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("MoveDownColumn", "Document", "TableEditor", CommonServicesSR.MoveDownColumnCmdText, CommonServicesSR.MoveDownColumnCmdTextToolTip, -1, CommandBehaviour.Toolbar);

		// Under Microsoft SSMS the table menu gets no parent and position 70. Under any other host
		// it goes under "CRMainMenu" at position 560.
		bool isMsSsms = ServiceManager.Shell.IdeType == IdeType.MicrosoftSsms;
		String parentMenuName = isMsSsms ? null : "CRMainMenu";
		int menuPosition = isMsSsms ? 70 : 560;
		ICommandBarService myCommandBarService = ServiceManager.CommandBars;
		// InsertColumn, EditIndex and EditConstraint pass string.Empty as their tooltip.
		myCommandService.AddCommand("InsertColumn", "Document", "TableEditor", CommonServicesSR.InsertColumnCmdText, string.Empty, -1, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("DeleteColumn", "Document", "TableEditor", CommonServicesSR.DeleteColumnCmdText, CommonServicesSR.DeleteColumnCmdToolTip, 1309, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("EditIndex", "Document", "TableEditor", CommonServicesSR.EditIndexCmdText, string.Empty, -1, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("NewIndex", "Document", "TableEditor", CommonServicesSR.NewIndexCmdText, CommonServicesSR.NewIndexCmdToolTip, 1310, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("DeleteIndex", "Document", "TableEditor", CommonServicesSR.DeleteIndexCmdText, CommonServicesSR.DeleteIndexCmdToolTip, 1311, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("EditConstraint", "Document", "TableEditor", CommonServicesSR.EditConstraintCmdText, string.Empty, -1, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("NewForeignKey", "Document", "TableEditor", CommonServicesSR.NewForeignKeyCmdText, CommonServicesSR.NewForeignKeyCmdToolTip, 1218, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("NewPrimaryKey", "Document", "TableEditor", CommonServicesSR.NewPrimaryKeyCmdText, CommonServicesSR.NewPrimaryKeyCmdToolTip, 1217, CommandBehaviour.Toolbar);
		myCommandService.AddCommand("DeleteConstraint", "Document", "TableEditor", CommonServicesSR.DeleteConstraintCmdText, CommonServicesSR.DeleteConstraintCmdToolTip, 1311, CommandBehaviour.Toolbar);
		// NewCheckConstraint combines Toolbar with Pressed, the only command here given more than
		// one behaviour flag.
		myCommandService.AddCommand("NewCheckConstraint", "Document", "TableEditor", CommonServicesSR.NewCheckConstraintCmdText, CommonServicesSR.NewCheckConstraintCmdToolTip, 1220, CommandBehaviour.Toolbar | CommandBehaviour.Pressed);

		IUIContextsService uiContexts = ServiceManager.GetService<IUIContextsService>();
		// The context is registered under TableContexts.TableContextGuid and then named in
		// CRTableMenu's auto-visibility, so that menu is bound to the "Table" context.
		uiContexts.RegisterUIContext("Table", TableContexts.TableContextGuid);
		uiContexts.SetCommandBarAutoVisibility("CRTableMenu", "Table");

		// Only CRTableMenu gets a caption and the host-dependent parent and position. The three
		// popups have no caption, no parent and position 0.
		myCommandBarService.AddCommandBar(CommandBarType.Menu, "CRTableMenu", GlossaryRes.TableMenu, parentMenuName, menuPosition, false, null, null, Guid.Empty);
		myCommandBarService.AddCommandBar(CommandBarType.ContextMenu, "TableColumnsPopup", null, null, 0, false, null, null, Guid.Empty);
		myCommandBarService.AddCommandBar(CommandBarType.ContextMenu, "TableIndexesPopup", null, null, 0, false, null, null, Guid.Empty);
		myCommandBarService.AddCommandBar(CommandBarType.ContextMenu, "TableConstraintsPopup", null, null, 0, false, null, null, Guid.Empty);

		// Positions fall into bands: columns 510–540, indexes 1010–1030 and constraints 1510–1540.
		// This keeps each kind of item grouped together in the menu.
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "EditColumn", "Document", "CRTableMenu", 510, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewColumn", "Document", "CRTableMenu", 520, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "InsertColumn", "Document", "CRTableMenu", 530, null);
		// Find comes from the "Standard" category and is not one of the commands registered in
		// this method. At 535 it sits between InsertColumn and DeleteColumn.
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "Find", "Standard", "CRTableMenu", 535, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "DeleteColumn", "Document", "CRTableMenu", 540, null);

		myCommandBarService.AddBarControl(CommandBarControlType.Button, "EditIndex", "Document", "CRTableMenu", 1010, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewIndex", "Document", "CRTableMenu", 1020, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "DeleteIndex", "Document", "CRTableMenu", 1030, null);

		myCommandBarService.AddBarControl(CommandBarControlType.Button, "EditConstraint", "Document", "CRTableMenu", 1510, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewCheckConstraint", "Document", "CRTableMenu", 1515, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewForeignKey", "Document", "CRTableMenu", 1520, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewPrimaryKey", "Document", "CRTableMenu", 1530, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "DeleteConstraint", "Document", "CRTableMenu", 1540, null);


		//Table_Column
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "EditColumn", "Document", "TableColumnsPopup", 510, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewColumn", "Document", "TableColumnsPopup", 520, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "InsertColumn", "Document", "TableColumnsPopup", 530, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "Find", "Standard", "TableColumnsPopup", 540, null);
		// In the columns popup the move commands take the 1010 band, and DeleteColumn moves to
		// 1510 instead of the 540 it has in the table menu.
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "MoveUpColumn", "Document", "TableColumnsPopup", 1010, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "MoveDownColumn", "Document", "TableColumnsPopup", 1020, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "DeleteColumn", "Document", "TableColumnsPopup", 1510, null);

		//IndexesPopup
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "EditIndex", "Document", "TableIndexesPopup", 510, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewIndex", "Document", "TableIndexesPopup", 520, null);
		// DeleteIndex sits at 1530, well apart from EditIndex and NewIndex at 510 and 520.
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "DeleteIndex", "Document", "TableIndexesPopup", 1530, null);

		// The constraints popup keeps the table menu's constraint order, but it uses positions
		// 510–530 and puts DeleteConstraint at 1010.
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "EditConstraint", "Document", "TableConstraintsPopup", 510, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewCheckConstraint", "Document", "TableConstraintsPopup", 515, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewForeignKey", "Document", "TableConstraintsPopup", 520, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "NewPrimaryKey", "Document", "TableConstraintsPopup", 530, null);
		myCommandBarService.AddBarControl(CommandBarControlType.Button, "DeleteConstraint", "Document", "TableConstraintsPopup", 1010, null);

	}
}
