/*
 * Keeps the parameter's BigQuery type as an int, with -1 meaning no type was set. Reading the type
 * falls back to inferring it from Value, and DbType reads and writes through the stored type.
 */
using System;
using System.Data;
using System.Data.Common;

using Devart.Common;
using Devart.Data;

using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// This class cannot be inherited.
  /// </summary>
  internal sealed class BigQueryParameter : DbParameterBase
  {
    public BigQueryParameter() : base()
		{
      m_eDbType = -1;
    }

    public BigQueryType GetBigQueryType()
    {
      if (m_eDbType != -1)
        return (BigQueryType)m_eDbType;
      
      // With no set type, a Value of 5 is typed through FromClrType(typeof(int)), while a null or
      // DBNull Value yields String.
      if (!ConnectionHelper.IsNullOrDbNull(Value))
        return BigQueryTypeNames.FromClrType(Value.GetType());
      else
        return BigQueryType.String;
    }

    public void SetBigQueryType(BigQueryType value)
    {
      m_eDbType = (int)value;
    }

    #region inherited methods and properties
    public override DbType DbType
    {
      get { return BigQueryTypeNames.ToDbType(GetBigQueryType()); }
      set { m_eDbType = (int)BigQueryTypeNames.FromDbType(value); }
    }
    #endregion

		#region private fields

    /// <summary>
    /// Holds a BigQueryType cast to int, or -1 until SetBigQueryType or the DbType setter stores
    /// one.
    /// </summary>
    private int m_eDbType;

		#endregion
  }
}
