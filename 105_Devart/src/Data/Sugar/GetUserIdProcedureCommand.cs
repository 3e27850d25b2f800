/*
 * Serves one stored procedure name, getuserid, by answering from the connection instead of issuing
 * a command. GetArgumentTypes reports the argument types for that name, and BuildCommand creates
 * the nested executor. The executor checks the name once in its constructor, and Read then returns
 * a one-row result with a single string column named "Id".
 */
namespace Devart.Data.Sugar
{
  using System;
  using System.Data;
  using System.Collections.Generic;

  #region GetUserIdProcedureCommand

  internal sealed class GetUserIdProcedureCommand : StoredProcedureExecutor<ISugarConnection>
  {
    /// <summary>
    /// Names are lowercased before they are compared, so "GetUserId" and "GETUSERID" both match
    /// this constant.
    /// </summary>
    private const string GetUserIdProcedure = "getuserid";

    #region Constructors

    public GetUserIdProcedureCommand(ISugarConnection connection, Expressions.SqlStoredProcedure criteria)
      : base(connection, criteria)
    {
    }

    #endregion

    /// <summary>
    /// Returns DefaultDbTypes for getuserid and null for every other name.
    /// </summary>
    protected override List<DbType> GetArgumentTypes(string name)
    {
      string en = name.ToLower();
      switch (en)
      {
        case GetUserIdProcedure:
          return DefaultDbTypes;
      }

      return null;
    }

    #region Command Creation

    protected override IDataReaderCore BuildCommand(Expressions.SqlStoredProcedure criteria)
    {
      return new GetUserIdProcedureExecutor(GetConnection(), criteria);
    }

    #region GetUserIdProcedureExecutor

    private sealed class GetUserIdProcedureExecutor : DbCommandBase
    {
      private string procedureName;
      private ISugarConnection connection;
      private ColumnInfoCollection columns;

      /// <summary>
      /// An unknown name is rejected here with an InvalidOperationException that carries the
      /// lowercased name. The column set is built and sealed once, and every Read reuses it.
      /// </summary>
      internal GetUserIdProcedureExecutor(ISugarConnection connection, Expressions.SqlStoredProcedure criteria)
      {
        this.connection = connection;
        procedureName = criteria.Name.ToLower();
        if (procedureName == GetUserIdProcedure)
        {
          columns = new ColumnInfoCollection();
          columns.AddColumn("Id", null, null, DbType.String);
          columns.Seal();
          return;
        }

        throw new InvalidOperationException(procedureName);
      }

      public override IDataRecordReader Read(IParameterCollection parameters, FetchMode behavior)
      {
        switch (procedureName)
        {
          case GetUserIdProcedure:
            {
              // The row's Id value is whatever GetAccessToken returns at the time of the read.
              string userId = connection.GetAccessToken();
              return new ArrayDataReader<string>(columns, 0, new string[] { userId });
            }
        }

        throw new InvalidOperationException(procedureName);
      }

      protected override void ReleaseResources(bool disposing)
      {
        if (disposing)
          connection = null;
      }
    }

    #endregion

    #endregion
  }

  #endregion
}
