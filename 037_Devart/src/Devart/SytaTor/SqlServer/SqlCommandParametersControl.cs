/*
 * Adapts the generic parameter grid to SQL Server parameters, creating SqlParameter objects and
 * typing them with SqlType. The constructor registers a cell editor and default value for each
 * SqlType. CreateParameterRow builds grid rows whose column 3 holds the parameter object itself,
 * which validation and the type-column display handler read back. CheckParametersValid posts the
 * pending cell edit, runs the base checks, then commits each row into its parameter and validates
 * it, stopping at the first failure.
 */
using System;
using System.ComponentModel;
using System.Data;
using Devart.Data.SqlServer;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace Devart.SytaTor.SqlServer
{
	internal class SqlCommandParametersControl : CommandParametersControl
	{
		/// <summary>
		/// Created in InitializeComponent and released in Dispose.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Repository key for the DateTimeOffset text editor; the constructor passes a string
		/// literal with this same value.
		/// </summary>
		private const string DateTimeOffsetRepository = "DateTimeOffsetRepository";

		/// <summary>
		/// Repository key for the Time text editor, matched in the constructor by an identical
		/// literal.
		/// </summary>
		private const string TimeRepository = "TimeRepository";

		public override bool CheckParametersValid()
		{
			// Pushes a value still held in the active cell editor into its row, so the loop below
			// sees the latest edit.
			this.viewParameters.PostEditor();
			if (base.CheckParametersValid())
			{
				foreach (DataRow dataRow in this.tableParameters.Rows)
				{
					// Row values are copied into the parameter before validation, so the check
					// sees what the user entered.
					this.CommitChangesToParameter(dataRow);
					try
					{
						MsSqlExecutor.ValidateParameter((SqlParameter)dataRow[3]);
					}
					catch (Exception e)
					{
						// Column 0 holds the parameter name, so the message identifies the failing
						// parameter; rows after it are neither committed nor validated.
						ServiceManager.HandleException(this, new MessageException(string.Format(MsSqlSR.ParamValidationFailed, dataRow[0].ToString(), e.Message)));
						return false;
					}
				}
				return true;
			}
			return false;
		}

		protected override object[] CreateParameterRow(IDataParameter parameter)
		{
			IDbDataParameter dbDataParameter = (IDbDataParameter)parameter;
			Enum dbType = this.GetDbType(parameter);
			// A size of zero or less shows as an empty cell, so Size 50 displays as 50 while Size
			// 0 displays blank.
			object size = DBNull.Value;
			if (dbDataParameter.Size > 0)
			{
				size = dbDataParameter.Size;
			}
			// Column order is name, type, direction, parameter object, null flag, size, display
			// value; other methods read cells by these positions (1 type, 2 direction, 3
			// parameter, 6 value).
			return new object[]
			{
				parameter.ParameterName,
				dbType,
				parameter.Direction,
				parameter,
				MiscUtils.IsNull(parameter.Value),
				size,
				GetDisplayValue(parameter.Value, dbType)
			};
		}

		protected override IDataParameter CreateParameter()
		{
			return new SqlParameter();
		}

		protected override System.Array GetDbTypeValues()
		{
			return Enum.GetValues(typeof(SqlType));
		}

		protected override Enum GetDbType(IDataParameter parameter)
		{
			return ((SqlParameter)parameter).SqlType;
		}

		protected override void SetDbType(IDataParameter parameter, Enum dbType)
		{
			((SqlParameter)parameter).SqlType = (SqlType)dbType;
		}

		protected override bool IsEditorEnabled(int rowHandle, int columnIndex)
		{
			// The direction column is editable only when the base marks the collection editable.
			if (columnIndex == 2)
			{
				return base.EditableCollection;
			}
			if (columnIndex == 6)
			{
				SqlType sqlType = (SqlType)base.GetValueFromRow(rowHandle, 1);
				ParameterDirection parameterDirection = (ParameterDirection)base.GetValueFromRow(rowHandle, 2);
				bool isReturnValue = parameterDirection == ParameterDirection.ReturnValue;
				bool isOutput = parameterDirection == ParameterDirection.Output;
				// Image, ReturnValue and Output rows get no value editor, while Input and
				// InputOutput rows keep one.
				return sqlType != SqlType.Image && !isReturnValue && !isOutput;
			}
			return base.IsEditorEnabled(rowHandle, columnIndex);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.viewParameters.CustomColumnDisplayText += this.viewParameters_CustomColumnDisplayText;
		}

		private void viewParameters_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{
			// Only for stored procedures and only in the type column: Structured shows the table
			// type name and Udt the user type name, while other types keep their default text.
			if (base.StoredProcedure && this.viewParameters.Columns.IndexOf(e.Column) == 1)
			{
				SqlType sqlType = (SqlType)e.Value;
				if (sqlType == SqlType.Structured)
				{
					e.DisplayText = ((SqlParameter)base.GetValueFromRow(e.RowHandle, 3)).TypeName;
					return;
				}
				if (sqlType == SqlType.Udt)
				{
					e.DisplayText = ((SqlParameter)base.GetValueFromRow(e.RowHandle, 3)).UdtTypeName;
				}
			}
		}

		public SqlCommandParametersControl() : base(ServiceManager.GetContainer(Constants.SqlProviderId))
		{
			this.InitializeComponent();
			// Both Time and DateTimeOffset use plain text editors, registered under the keys that
			// their RegisterDbType calls below refer to by name.
			base.RegisterRepositoryItem("DateTimeOffsetRepository", (RepositoryItem)this.iocContainer.Resolve<IRepositoryItemFactory>().CreateRepositoryEditor(RepositoryEditorType.Text, null), true);
			base.RegisterRepositoryItem("TimeRepository", (RepositoryItem)this.iocContainer.Resolve<IRepositoryItemFactory>().CreateRepositoryEditor(RepositoryEditorType.Text, null), true);
			// Each call maps a SqlType to an editor and a default value: false for Bit, empty text
			// for strings, DBNull for binary kinds, the current date or time for dates, and 0 for
			// numbers.
			base.RegisterDbType(SqlType.Bit, RepositoryEditorType.Check, false, true);
			base.RegisterDbType(SqlType.Variant, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.UniqueIdentifier, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.Udt, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.Char, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.NChar, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.NText, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.Text, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.NVarChar, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.VarChar, RepositoryEditorType.Text, string.Empty, true);
			base.RegisterDbType(SqlType.Binary, RepositoryEditorType.Blob, DBNull.Value, true);
			base.RegisterDbType(SqlType.Image, RepositoryEditorType.Blob, DBNull.Value, true);
			base.RegisterDbType(SqlType.VarBinary, RepositoryEditorType.Blob, DBNull.Value, true);
			base.RegisterDbType(SqlType.Structured, RepositoryEditorType.Blob, DBNull.Value, true);
			base.RegisterDbType(SqlType.Date, RepositoryEditorType.Date, DateTime.Today, true);
			base.RegisterDbType(SqlType.DateTime, RepositoryEditorType.DateTime, DateTime.Now, true);
			base.RegisterDbType(SqlType.DateTime2, RepositoryEditorType.DateTime, DateTime.Now, true);
			base.RegisterDbType(SqlType.SmallDateTime, RepositoryEditorType.DateTime, DateTime.Now, true);
			base.RegisterDbType(SqlType.Timestamp, RepositoryEditorType.Blob, DBNull.Value, true);
			base.RegisterDbType(SqlType.Time, "TimeRepository", "00:00:00", true);
			// The DateTimeOffset default is the current local time formatted as a string, matching
			// its text editor.
			base.RegisterDbType(SqlType.DateTimeOffset, "DateTimeOffsetRepository", DateTime.Now.ToString(), true);
			base.RegisterDbType(SqlType.BigInt, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.Decimal, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.Float, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.Int, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.TinyInt, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.Money, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.Real, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.SmallInt, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.SmallMoney, RepositoryEditorType.Numeric, 0, true);
			base.RegisterDbType(SqlType.Xml, RepositoryEditorType.Memo, string.Empty, true);
			this.HelpKeyword = HelpKeywords.ParametersEditor;
		}

		/// <summary>
		/// Releases the components container before the base control disposes itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
