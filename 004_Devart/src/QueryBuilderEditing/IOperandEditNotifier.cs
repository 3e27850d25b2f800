/*
 * Declares an internal interface whose implementers expose the OperandEditActivated and
 * OperandEditClosed events.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using Devart.SytaTor.LanguageService;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.ComponentModel.Design;
using Devart.SytaTor.QueryBuilder;
using Devart.Shell.Controls;
using Devart.Shell.Common;

namespace QueryBuilderEditing {
	/// <summary>
	/// Both events use the plain EventHandler signature, so subscribers get only the sender and
	/// EventArgs, with no operand details.
	/// </summary>
	internal interface IOperandEditNotifier {event EventHandler OperandEditActivated;event EventHandler OperandEditClosed;}
    
}
