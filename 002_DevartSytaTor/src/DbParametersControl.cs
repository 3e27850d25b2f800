namespace Devart.SytaTor
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using DevExpress.Data;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraGrid;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Base;
	using DevExpress.XtraGrid.Views.Grid.ViewInfo;
	using Devart.SytaTor.DbObjects;
	using Devart.Shell;
	
	/// <summary>
	/// The DbParametersControl defines method for customizing UI parameters control.
	/// </summary>
	public abstract class DbParametersControl : ParametersControl, IDbParametersControl
	{
		private RepositoryItemComboBox editorType;
		private IDbProcedure localObject;

		protected abstract Type DataTypes { get; }

		private IContainer components = new Container();

		/// <summary>
		/// Initializes a new instance of the <see cref="DbParametersControl"/> class.
		/// </summary>
		/// <param name="container"><see cref="Devart.Shell.IIocContainer"/>.</param>
		public DbParametersControl(IIocContainer container) : base(container)
		{
			this.gridParameters.MainView.BorderStyle = BorderStyles.NoBorder;
			this.Padding = new System.Windows.Forms.Padding(1);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();				
				components = null;
			}
			base.Dispose (disposing);
		}

		#region IDbParametersControl Members

		/// <summary>
		/// Database procedure, for which to provide.
		/// </summary>
		/// <value>The procedure.</value>
		public IDbProcedure LocalObject
		{
			// The setter reads Parameters right after assignment, so assigning null throws.
			get { return localObject; }
			set 
			{
                if (localObject != value) {
                    localObject = value;

                    // Copies the procedure's parameters into a list in index order, since
                    // FillControls takes a list of IDataParameter. Setting a different object
                    // always rebuilds the grid; setting the same instance does nothing.
                    List<IDataParameter> parameters =
                        new List<IDataParameter>(this.localObject.Parameters.Count);
                    for (int i = 0; i < this.localObject.Parameters.Count; i++) {
                        parameters.Add((IDataParameter)this.localObject.Parameters[i]);
                    }
                    
                    this.FillControls(parameters);
                }
			}
		}

		#region IParametersControl Members

		/// <summary>
		/// Applies changes made to grid by a user. Changes are actually applied after endGridCellEditing.
		/// </summary>
		/// <param name="causeValidation">If True then on valid parameters saves the parameter values.</param>
		public override bool ApplyChanges(bool causeValidation)
		{
			bool result = base.ApplyChanges (causeValidation);

			if (result)
			{				
                IDbProcedure proc = this.LocalObject;

                // Parameters.Clear() resets the collection's Filled flag, so it is saved here and
                // put back in the finally block; otherwise the cleared collection would look
                // unloaded.
                bool filled = ((DbObjectCollection)proc.Parameters).Filled;

                try {
                    proc.Parameters.Clear();
                }
                finally {
                    ((DbObjectCollection)proc.Parameters).Filled = filled;
                }

                // Column 3 holds the parameter object itself, so the procedure is rebuilt from the
                // grid's rows in their current order.
                foreach (DataRow row in this.tableParameters.Rows) {
                    proc.Parameters.Add(row[3] as IDbObject);
                }
			}

			return result;
		}
		#endregion	// IParametersControl Members
		#endregion	// IDbParametersControl Members

		#region ParametersControl Members

		/// <summary>
		/// Initializes the content of the grid.
		/// </summary>
		protected override void InitializeGridContent()
		{
			base.InitializeGridContent();

			// Column 2 is Direction. It is hidden for functions; columns 1 and 2 are narrowed so
			// the name column takes the rest of the width.
			this.viewParameters.Columns[2].Visible = !LocalObject.IsFunction;
			this.viewParameters.Columns[1].ColumnEdit = this.editorType;
			this.viewParameters.Columns[2].Width = 20;
			this.viewParameters.Columns[1].Width = 20;
		}

		/// <summary>
		/// Initializes the grid editors.
		/// </summary>
		protected override void InitializeGridEditors()
		{
			base.InitializeGridEditors();

			// Initialization of editors for comboboxes
			this.editorType = new RepositoryItemComboBox();
			// Items are sorted by the combo, so the order produced by GetTypeComboItems does not
			// matter.
			this.editorType.Sorted = true;
			this.editorType.Items.AddRange(this.GetTypeComboItems());			
			// Adding the editor to components makes Dispose release it along with the control.
			this.components.Add(editorType);
		}

		/// <summary>
		/// Creates new parameter row.
		/// </summary>
		/// <returns>New parameter row.</returns>
		protected override object[] CreateParameterRow(IDataParameter parameter)
		{
			DbParameter param = (DbParameter) parameter;

            // Row layout used by every method here: 0 name, 1 data type text, 2 direction, 3 the
            // parameter object.
            return new object[] {
                                    parameter.ParameterName,
                                    this.ProcessDataType(param.DataType),
									parameter.Direction,
                                    parameter
                                };
		}

		protected override IDataParameter CreateParameter()
		{
            return new DbParameter(this.iocContainer, "param", (DbObject)this.LocalObject);
		}

		/// <summary>
		/// Commits the changes to the underlying data row for the specified parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		/// <param name="row">Data row.</param>
		protected override void CommitChangesToDataRow(IDataParameter parameter, DataRow row)
		{
			DbParameter param = (DbParameter) parameter;
			// An empty or null type cell keeps the parameter's current type. The row is then
			// rewritten from the parameter so the shown type is normalized by ProcessDataType.
			string type = row[1] as string;
			if (!string.IsNullOrEmpty(type))
				param.DataType = type;
			
			row[0] = param.Name;
			row[3] = param;
			row[2] = param.Direction;
			row[1] = this.ProcessDataType(param.DataType);
		}

		/// <summary>
		/// Commits the changes to the underlying parameter for the specified data row.
		/// </summary>
		/// <param name="gridRow">Grid's data row. See also <see cref="Devart.SytaTor.ParametersControl.Grid"/>.</param>
		/// <returns>Changed parameter.</returns>
		protected override IDataParameter CommitChangesToParameter(DataRow gridRow)
		{
			// Cells are cast directly, so a row whose type cell is DBNull or whose column 3 is not
			// a DbParameter throws here.
			DbParameter param = (DbParameter) gridRow[3];
			param.Name = (string) gridRow[0];
			param.DataType = (string) gridRow[1];
			param.Direction = (ParameterDirection) gridRow[2];
			
			return param;
		}

		/// <summary>
		/// Determines whether the editors in the specified cell are enabled.
		/// </summary>
		/// <param name="rowHandle">Row handle.</param>
		/// <param name="columnIndex">Column index.</param>
		/// <returns><c>true</c> if edito is enabled; otherwise, <c>false</c>.</returns>
		protected override bool IsEditorEnabled(int rowHandle, int columnIndex)
		{
			// The new-item row is always editable while the collection can be edited.
			if (EditableCollection && rowHandle == GridControl.NewItemRowHandle)
				return true;          
    
			// On a function, the name and direction of the return-value row are locked; other
			// columns go to the base rule.
			if (columnIndex == 2 || columnIndex == 0)
			{
				ParameterDirection direcrtion = (ParameterDirection) GetValueFromRow(rowHandle, 2);
				if (LocalObject.IsFunction && direcrtion == ParameterDirection.ReturnValue)
					return false;
			}

			return base.IsEditorEnabled (rowHandle, columnIndex);
		}

		/// <summary>
		/// Called when user enters the direction editor.
		/// </summary>
		/// <param name="sender">The sender.</param>
		protected override void OnDirectionEnter(object sender)
		{
			base.OnDirectionEnter(sender);

			ImageComboBoxEdit combo = (ImageComboBoxEdit) sender;
					
			// ReturnValue is removed from the direction list so the user cannot pick it. Only the
			// first match is removed, then the loop stops.
			for (int i = 0; i < combo.Properties.Items.Count; i++)
			{
				if ((ParameterDirection) combo.Properties.Items[i].Value == ParameterDirection.ReturnValue)
				{
					combo.Properties.Items.RemoveAt(i);
					return;
				}
			}			
		}

		/// <summary>
		/// Determines whether can a parameter with the specified index be removed from the control.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns><c>true</c> if the parameter can be removed; otherwise, <c>false</c>.</returns>
		protected override bool CanRemoveParameter(int index)
		{
			bool result = base.CanRemoveParameter(index);
			if (result)
				result = (ParameterDirection) tableParameters.Rows[index][2] != ParameterDirection.ReturnValue;		
		
			return result;
		}

		/// <summary>
		/// Determines whether can a parameter with the spacified index be moved down.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns><c>true</c> if the parameter can be moved down; otherwise, <c>false</c>.</returns>
		protected override bool CanMoveDown(int index)
		{
			bool result = base.CanMoveDown(index);
			if (result)
				result = (ParameterDirection) tableParameters.Rows[index][2] != ParameterDirection.ReturnValue;
			
			return result;
		}

		/// <summary>
		/// Determines whether can a parameter with the spacified index be moved up.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns><c>true</c> if the parameter can be moved up; otherwise, <c>false</c>.</returns>
		protected override bool CanMoveUp(int index)
		{
			bool result = base.CanMoveUp(index);
			if (result)
			{
			    // When row 0 is the return value, row 1 cannot move up, so the return value stays
			    // first. For example, with a return value, index 1 gives false and index 2 gives
			    // true.
			    bool delta = (ParameterDirection)tableParameters.Rows[0][2] == ParameterDirection.ReturnValue;
				result = index > (delta ? 1 : 0);
			}
			
			return result;
		}

		#endregion	// ParametersControl Members
		#region Protected Members

		protected virtual string ProcessDataType(string value)
		{
			// Type names are upper-cased both in the combo items and in the grid cells, so the two
			// match.
			return value.ToUpperInvariant();
		}

		protected virtual bool IsTypeAllowed(string typeName)
		{
			return true;
		}

		#endregion // Protected Members

		#region Private Members
		
		private Array GetTypeComboItems()
		{
			// The combo items are the enum member names of DataTypes, filtered by IsTypeAllowed
			// and normalized by ProcessDataType.
			List<string> items = new List<string>(Enum.GetNames(this.DataTypes));

			for (int i = 0; i < items.Count; i++)
			{
				// i is decremented after RemoveAt so the item that moves into slot i is not
				// skipped.
				if (!this.IsTypeAllowed(items[i].ToString()))
				{
					items.RemoveAt(i);
					i--;
					continue;
				}

				items[i] = this.ProcessDataType(items[i].ToString());
			}

			return items.ToArray();
		}

		#endregion	// Private Members
	}
}
