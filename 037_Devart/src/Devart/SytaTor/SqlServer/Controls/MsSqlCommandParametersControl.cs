/*
 * A SQL Server parameter editor grid built on CommandParametersControl. The constructor maps each
 * SqlType to an editor kind and a default value. The overrides create SqlParameter objects, list
 * the SqlType values, build grid rows and decide which cells can be edited. Each row is a
 * seven-slot array: name, type, direction, the parameter object, the MiscUtils.IsNull result,
 * size, and display value. CheckParametersValid posts any pending edit, runs the base checks, then
 * commits each row to its parameter and validates it.
 */
namespace Devart.SytaTor.SqlServer.Controls
{
	using System;
	using System.Data;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Base;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Repository;
	using Devart.Data.SqlServer;
	using Devart.Shell;
	using Devart.Shell.Common.Utils;
	using Devart.SytaTor;
	using Devart.SytaTor.SqlServer;
	using System.ComponentModel;

	internal class MsSqlCommandParametersControl: CommandParametersControl
	{
		/// <summary>
		/// Created in InitializeComponent and disposed in Dispose.
		/// </summary>
		private IContainer components;

		public MsSqlCommandParametersControl()
			: base(ServiceManager.GetContainer(Constants.SqlProviderId))
		{
			// Creates the components container and hooks the display-text handler for the type
			// column.
			InitializeComponent();
			RegisterRepositoryItem("DateTimeOffsetRepository",
				(RepositoryItem)iocContainer.Resolve<IRepositoryItemFactory>().CreateRepositoryEditor(RepositoryEditorType.Text, null), true);
			RegisterRepositoryItem("TimeRepository",
				(RepositoryItem)iocContainer.Resolve<IRepositoryItemFactory>().CreateRepositoryEditor(RepositoryEditorType.Text, null), true);
			
			// Bit is edited through a check drop-down that starts at false.
			RegisterDbType(SqlType.Bit, RepositoryEditorType.CheckInDropDown, false, true);
			RegisterDbType(SqlType.Variant, RepositoryEditorType.Text, String.Empty, true);
			RegisterDbType(SqlType.UniqueIdentifier, RepositoryEditorType.Text, String.Empty, true);
			RegisterDbType(SqlType.Udt, RepositoryEditorType.Text, String.Empty, true);
			RegisterDbType(SqlType.Char, RepositoryEditorType.Text, String.Empty, true);
			RegisterDbType(SqlType.NChar, RepositoryEditorType.Text, String.Empty, true);
			RegisterDbType(SqlType.NText, RepositoryEditorType.Text, String.Empty, true);
			RegisterDbType(SqlType.Text, RepositoryEditorType.Text, String.Empty, true);
			RegisterDbType(SqlType.NVarChar, RepositoryEditorType.Text, String.Empty, true);
			RegisterDbType(SqlType.VarChar, RepositoryEditorType.Text, String.Empty, true);
			// Binary-like types, Structured and Timestamp use a button editor and start as DBNull.
			RegisterDbType(SqlType.Binary, RepositoryEditorType.ButtonEdit, DBNull.Value, true);
			RegisterDbType(SqlType.Image, RepositoryEditorType.ButtonEdit, DBNull.Value, true);
			RegisterDbType(SqlType.VarBinary, RepositoryEditorType.ButtonEdit, DBNull.Value, true);
			RegisterDbType(SqlType.Structured, RepositoryEditorType.ButtonEdit, DBNull.Value, true);

			RegisterDbType(SqlType.Date, RepositoryEditorType.DateEdit, DateTime.Today, true);
			RegisterDbType(SqlType.DateTime, RepositoryEditorType.DateTimeDropDownCalendar, DateTime.Now, true);
			RegisterDbType(SqlType.DateTime2, RepositoryEditorType.DateTimeDropDownCalendar, DateTime.Now, true);
			RegisterDbType(SqlType.SmallDateTime, RepositoryEditorType.DateTimeDropDownCalendar, DateTime.Now, true);
			RegisterDbType(SqlType.Timestamp, RepositoryEditorType.ButtonEdit, DBNull.Value, true);
			// Time and DateTimeOffset use the named text editors, so their defaults are strings.
			// The DateTimeOffset default is the current time formatted in the current culture.
			RegisterDbType(SqlType.Time, "TimeRepository", "00:00:00", true);
			RegisterDbType(SqlType.DateTimeOffset, "DateTimeOffsetRepository", DateTime.Now.ToString(), true);

			// Numeric types use a spin editor that starts at the boxed int 0.
			RegisterDbType(SqlType.BigInt, RepositoryEditorType.Spin, 0, true);
			RegisterDbType(SqlType.Decimal, RepositoryEditorType.Spin, 0, true);
			RegisterDbType(SqlType.Float, RepositoryEditorType.Spin, 0, true);
			RegisterDbType(SqlType.Int, RepositoryEditorType.Spin, 0, true);
			RegisterDbType(SqlType.TinyInt, RepositoryEditorType.Spin, 0, true);
			RegisterDbType(SqlType.Money, RepositoryEditorType.Spin, 0, true);
			RegisterDbType(SqlType.Real, RepositoryEditorType.Spin, 0, true);
			RegisterDbType(SqlType.SmallInt, RepositoryEditorType.Spin, 0, true);
			RegisterDbType(SqlType.SmallMoney, RepositoryEditorType.Spin, 0, true);
			
			RegisterDbType(SqlType.Xml, RepositoryEditorType.DropDownList, String.Empty, true);
			HelpKeyword = HelpKeywords.ParametersEditor;
		}

		protected override void Dispose(bool Disposing)
		{
			if (Disposing && (components != null))
				components.Dispose();
			base.Dispose(Disposing);
		}

		public override bool CheckParametersValid()
		{
			// Posts the value still held in the active cell editor, so the checks below see it.
			viewParameters.PostEditor();
			if (!base.CheckParametersValid())
				return false;
			// Stops at the first failing row. Rows before it have already been committed to their
			// parameters.
			foreach (DataRow row in tableParameters.Rows)
			{
				CommitChangesToParameter(row);
				try
				{
					// Slot 3 holds the SqlParameter itself. Slot 0, used in the message below,
					// holds its name.
					MsSqlExecutor.ValidateParameter((SqlParameter)row[3]);
				}
				catch (Exception e)
				{
					ServiceManager.HandleException(this, new MessageException(string.Format(MsSqlSR.ParamValidationFailed, row[0].ToString(), e.Message)));
					return false;
				}
			}
			return true;
		}

		protected override object[] CreateParameterRow(IDataParameter parameter)
		{
			var dbDataParameter = (IDbDataParameter)parameter;
			var dbType = GetDbType(parameter);
			// A size of 0 or less shows as an empty cell. For example, Size 50 gives 50, and Size
			// 0 gives DBNull.
			var paramSize = (object)DBNull.Value;
			if (dbDataParameter.Size > 0)
				paramSize = dbDataParameter.Size;
			// The array has seven slots, matching column indexes 0 to 6 used elsewhere.
			return new object[6 + 1] { parameter.ParameterName, dbType, parameter.Direction, parameter, MiscUtils.IsNull(parameter.Value), paramSize, GetDisplayValue(parameter.Value, dbType) };
		}

		protected override IDataParameter CreateParameter()
		{
			return new SqlParameter();
		}

		protected override Array GetDbTypeValues()
		{
			return Enum.GetValues(typeof(SqlType));
		}

		protected override Enum GetDbType(IDataParameter Parameter)
		{
			return ((SqlParameter)Parameter).SqlType;
		}

		protected override void SetDbType(IDataParameter parameter, Enum dbType)
		{
			((SqlParameter)parameter).SqlType = (SqlType)dbType;
		}

		protected override bool IsEditorEnabled(int RowHandle, int ColumnIndex)
		{
			// The direction column is editable only when the collection itself is editable.
			if (ColumnIndex == 2)
				return EditableCollection;
			else if (ColumnIndex == 6)
			{
				// The value column is disabled for Image parameters and for ReturnValue or Output
				// directions. For example, Int with Input gives true, Int with Output gives false,
				// and Int with InputOutput gives true.
				var dbType = (SqlType)GetValueFromRow(RowHandle, 1);
				var parameterDirection = (ParameterDirection)GetValueFromRow(RowHandle, 2);
				bool isReturnValue = (parameterDirection == ParameterDirection.ReturnValue);
				bool isOutput = (parameterDirection == ParameterDirection.Output);
				return ((dbType != SqlType.Image) && !isReturnValue && !isOutput);
			}
			else
				return base.IsEditorEnabled(RowHandle, ColumnIndex);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.viewParameters.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.viewParameters_CustomColumnDisplayText);
		}
		#endregion

		private void viewParameters_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
		{
			// Only rewrites the type column, and only in stored-procedure mode. Other types keep
			// their default text.
			if (StoredProcedure && viewParameters.Columns.IndexOf(e.Column) == 1)
			{
				// Converts the list-source index into the row handle that GetValueFromRow expects.
				var listRowIndex = viewParameters.GetRowHandle(e.ListSourceRowIndex);
				var dbType = (SqlType)e.Value;
				if (dbType == SqlType.Structured)
				{
					// A table-valued parameter shows its table type name instead of Structured.
					e.DisplayText = ((SqlParameter)GetValueFromRow(listRowIndex, 3)).TypeName;
				}
				else if (dbType == SqlType.Udt)
				{
					e.DisplayText = ((SqlParameter)GetValueFromRow(listRowIndex, 3)).UdtTypeName;
				}
			}
		}
	}
}
