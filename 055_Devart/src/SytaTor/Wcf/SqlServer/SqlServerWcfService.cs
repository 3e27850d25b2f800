#if SQL_SERVER
using System;
using System.Data;
using Devart.SytaTor.Wcf;
using Devart.Data.SqlServer;
using Constants = Devart.SytaTor.Constants;
using DocumentFactories = Devart.SytaTor.DocumentFactories;

namespace Devart.SytaTor.Wcf.SqlServer
{
	/// <summary>
	/// Defines runtime WCF service-related capabilities for SQL Server.
	/// </summary>
	public class SqlServerWcfService : SytaTorWcfService
	{
		/// <summary>
		/// Creates a new <b>SqlServerWcfService</b> instance.
		/// </summary>
		public SqlServerWcfService()
		{
		}

		/// <summary>
		/// Returns Debugger ID (on Microsoft SQL Server).
		/// </summary>
		protected override Guid DebuggerId
		{
			get { return Constants.SqlServerDebugger; }
		}

		/// <summary>
		/// Returns provider ID.
		/// </summary>
		protected override Guid ProviderId
		{
			get { return Constants.SqlProviderId; }
		}

		/// <summary>
		/// Returns editor factory id.
		/// </summary>
		protected override Guid EditorFactoryId
		{
			get { return DocumentFactories.SqlServerCommonDocumentIdGuid; }
		}

		/// <summary>
		/// Returns command group name for showing schema/data compare windows.
		/// </summary>
		protected override string CompareCommandGroup
		{
			get { return "SqlDatabaseCompare"; }
		}

		/// <summary>
		/// Creates parameter.
		/// </summary>
		/// <param name="name">Parameter name.</param>
		/// <param name="type">Parameter type.</param>
		/// <param name="dir">Parameter direction.</param>
		/// <param name="val">Parameter value.</param>
		/// <returns>Data parameter.</returns>
		protected override IDataParameter CreateCommandParameter(string name, int type, ParameterDirection dir, object val)
		{
			return new SqlParameter() { ParameterName = name, SqlType = (SqlType)type, Direction = dir, Value = val };
		}

		/// <summary>
		/// Gets the DataType type for parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		/// <returns>Parameter type.</returns>
		protected override int GetParameterType(IDbDataParameter parameter)
		{
			if (parameter is SqlParameter)
				return (int)((SqlParameter)parameter).SqlType;
			return base.GetParameterType(parameter);
		}
	}
}
#endif
