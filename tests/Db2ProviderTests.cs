using System;
using System.Data;
using System.Linq;
using System.Reflection;
using Devart.Shell;
using IBM.Data.DB2Types;
using Xunit;

namespace Tests
{
  // The DB2 provider (083, Devart.Data.DB2). No DB2 server can be had: IBM's client is the stand-in in
  // stubs/IBM.Data.DB2, so what is tested is the provider's own logic in front of the connection.
  public class Db2ProviderTests
  {
    static readonly Type Mapper = typeof(IOptionGroup).Assembly.GetType("Devart.Data.DB2.DB2TypeMapper", true);

    static object Call(string method, object argument) =>
      Mapper.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new[] { argument });

    [Fact]
    public void SqlTypeNamesGiveTheProvidersTypeAndItsDbType()
    {
      Assert.Equal("VarChar", Call("ParseTypeName", " varchar ").ToString());
      Assert.Equal("Double", Call("ParseTypeName", "DOUBLE PRECISION").ToString());
      Assert.Equal("Char", Call("ParseTypeName", "char for bit data").ToString());
      Assert.Equal("TimeStampWithTimeZone", Call("ParseTypeName", "TIMESTAMP WITH TIME ZONE").ToString());
      Assert.Equal("Invalid", Call("ParseTypeName", "VARCHAR(20)").ToString());
      Assert.Equal("Invalid", Call("ParseTypeName", null).ToString());

      Type db2Type = Mapper.Assembly.GetType("Devart.Data.DB2.DB2Type", true);
      DbType Db(string name) => (DbType)Call("DB2TypeToDbType", Enum.Parse(db2Type, name));
      Assert.Equal(DbType.StringFixedLength, Db("Char"));
      Assert.Equal(DbType.Double, Db("Float"));
      Assert.Equal(DbType.DateTimeOffset, Db("TimeStampWithTimeZone"));
      Assert.Equal(DbType.Binary, Db("RowId"));

      // The Integration Services helper gives a FLOAT column the double-precision data flow type too.
      var schema = new DataTable();
      schema.Columns.Add("ColumnName", typeof(string));
      schema.Columns.Add("ProviderType", typeof(object));
      object helper = Mapper.Assembly.GetType("Devart.SSIS.DB2.Db2ComponentHelper", true).GetField("Instance").GetValue(null);
      object[] args = { null, null, null, null, null, null, schema.Rows.Add("RATE", Enum.Parse(db2Type, "Float")) };
      helper.GetType().GetMethod("MapColumnType").Invoke(helper, args);
      Assert.Equal("DT_R8", args[1].ToString());
    }

    [Fact]
    public void ClientValuesAreWrappedAndHandedBackUnchanged()
    {
      object wrapped = Call("WrapValue", new DB2Decimal(12.50m));
      Assert.Equal("DecimalValue", wrapped.GetType().Name);
      Assert.Equal(wrapped.GetType(), Call("ToDevartType", typeof(DB2Decimal)));
      Assert.Equal(12.50m, ((DB2Decimal)Call("UnwrapValue", wrapped)).Value);
      Assert.Equal("text", Call("WrapValue", "text"));
      Assert.Same(DBNull.Value, Call("UnwrapValue", DBNull.Value));

      // The provider's types and the client's are converted by value: each name must come back as itself.
      foreach (IBM.Data.DB2.DB2Type type in Enum.GetValues(typeof(IBM.Data.DB2.DB2Type)))
        Assert.Equal(type.ToString(), Call("FromIbmType", type).ToString());
    }

    [Fact]
    public void TheConnectionStringIsReadThroughItsKeywordsAndSynonyms()
    {
      Type builderType = Mapper.Assembly.GetType("Devart.Data.DB2.DB2ConnectionStringBuilder", true);
      var builder = (System.Data.Common.DbConnectionStringBuilder)Activator.CreateInstance(builderType,
        "Server=db2host:50000;Database=SAMPLE;UID=db2inst1;PWD=secret;Max Pool Size=20;Pooling=no;FitHighPrecisionType=string");
      object Property(string name) => builderType.GetProperty(name).GetValue(builder, null);
      Assert.Equal("db2host:50000", Property("Server"));
      Assert.Equal("db2inst1", Property("UserID"));
      Assert.Equal(20, Property("MaxPoolSize"));
      Assert.Equal(false, Property("Pooling"));
      Assert.Equal("String", Property("FitHighPrecisionType").ToString());
      Assert.Equal("SAMPLE", builder["initial catalog"]);
      var values = builder.Values.Cast<object>().ToList();
      var keys = builder.Keys.Cast<string>().ToList();
      Assert.Equal(new object[] { false, "SAMPLE" }, new[] { values[keys.IndexOf("Pooling")], values[keys.IndexOf("Database")] });

      builder.Remove("Max Pool Size");
      Assert.Equal(100, Property("MaxPoolSize"));
      Assert.Throws<ArgumentException>(() => builder["No Such Option"] = "x");
      Assert.ThrowsAny<Exception>(() => builder["Max Pool Size"] = "0");
      Assert.ThrowsAny<Exception>(() => builder["FitHighPrecisionType"] = "Float");
    }

    [Fact]
    public void TheClientsRefusalToConnectIsHandedOnAsTheProvidersErrorWithItsSqlState()
    {
      Exception refusal = Assert.ThrowsAny<Exception>(() => new IBM.Data.DB2.DB2Connection("Server=db2host:50000;Database=SAMPLE").Open());
      Type exceptionType = Mapper.Assembly.GetType("Devart.Data.DB2.Db2BulkException", true);
      MethodInfo wrap = exceptionType.GetMethod("Wrap", BindingFlags.Static | BindingFlags.NonPublic);
      var wrapped = (System.Data.Common.DbException)wrap.Invoke(null, new object[] { refusal });
      Assert.IsType(exceptionType, wrapped);
      Assert.Contains("SQL30081N", wrapped.Message);
      Assert.Equal(-30081, wrapped.ErrorCode);
      var errors = (System.Collections.ICollection)exceptionType.GetMethod("GetErrorCollection").Invoke(wrapped, null);
      object first = Assert.Single(errors);
      Assert.Equal("08001", first.GetType().GetProperty("SqlState").GetValue(first, null));

      var other = new InvalidOperationException("closed");
      Assert.Same(other, wrap.Invoke(null, new object[] { other }));
    }
    // The command's check for native SQL (Db2Command.MayHaveNativeParameters) reads the text with the shared lexer over
    // the DB2 tables: a routine's keywords count, the same words in a comment or a quoted name do not.
    [Fact]
    public void TheDb2LexerTablesTellTheRoutineKeywordsOfACommandText()
    {
      Type tables = Mapper.Assembly.GetType("Devart.Data.DB2.Devart.Data.Utilities.LexerTables", true);
      object Table(string name) => tables.GetField(name).GetValue(null);
      Type lexerType = Mapper.Assembly.GetType("Devart.Common.Lexer", true);
      Type options = Mapper.Assembly.GetType("Devart.Common.LexerOptions", true);
      object lexer = Activator.CreateInstance(lexerType, "create procedure p() begin -- declare\n select \"DECLARE\" from t; end",
        Table("SettingCodes"), Table("KeywordCodes"), Enum.Parse(options, "SkipWhitespace, SkipComments"));
      var keywords = new System.Collections.Generic.List<string>();
      for (object token = lexerType.GetMethod("NextToken").Invoke(lexer, null); token.ToString().Length > 0; token = lexerType.GetMethod("NextToken").Invoke(lexer, null))
        if (token.GetType().GetField("Category").GetValue(token).ToString() == "Keyword")
          keywords.Add(token + "=" + token.GetType().GetField("Line").GetValue(token));
      Assert.Contains("procedure=3003", keywords);
      Assert.Contains("begin=3001", keywords);
      Assert.Contains("end=3020", keywords);
      Assert.DoesNotContain(keywords, k => k.StartsWith("declare") || k.StartsWith("DECLARE"));

      var words = (System.Collections.Hashtable)Mapper.Assembly.GetType("Devart.Data.DB2.KeywordTokens", true).GetField("Keywords").GetValue(null);
      Assert.Equal(3002, words["DECLARE"]);
    }

    [Fact]
    public void OpenHandsOnTheClientsRefusalAndCommandsBindTheirParametersForTheClient()
    {
      System.Reflection.Assembly studio = Mapper.Assembly;
      Type connectionType = studio.GetType("Devart.Data.DB2.DB2Connection", true);
      var connection = (System.Data.Common.DbConnection)Activator.CreateInstance(connectionType, "Server=db2.invalid:50000;Database=SAMPLE;User ID=db2inst1;Password=pw");
      var error = Assert.ThrowsAny<System.Data.Common.DbException>(() => connection.Open());
      Assert.Equal("Devart.Data.DB2.Db2BulkException", error.GetType().FullName);
      Assert.Contains("SQL30081N", error.Message);
      var errors = (System.Collections.IList)error.GetType().GetMethod("GetErrorCollection").Invoke(error, null);
      Assert.Equal("08001", errors[0].GetType().GetProperty("SqlState").GetValue(errors[0]));
      Assert.Equal(ConnectionState.Closed, connection.State);

      Type commandType = studio.GetType("Devart.Data.DB2.Db2Command", true);
      var command = (IDbCommand)Activator.CreateInstance(commandType, "SELECT * FROM EMP WHERE EMPNO = @ID AND WORKDEPT = @DEPT", connection);
      object parameters = commandType.GetMethod("GetParameterCollection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(command, null);
      MethodInfo add = parameters.GetType().GetMethod("AddNamedValue");
      add.Invoke(parameters, new object[] { "@ID", "000010" });
      add.Invoke(parameters, new object[] { "@DEPT", 11 });
      Assert.Equal(2, command.Parameters.Count);

      Type runnerType = studio.GetType("Devart.Data.DB2.ScriptRunnerBase", true);
      object runner = Activator.CreateInstance(runnerType, command);
      commandType.GetMethod("PrepareParameters", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, new[] { runner });
      var native = (IBM.Data.DB2.DB2ParameterCollection)runnerType.GetMethod("GetNativeParameters").Invoke(runner, null);
      Assert.Equal(2, native.Count);
      Assert.Equal("@ID", native[0].ParameterName);
      Assert.Equal("000010", native[0].Value);
      Assert.Equal("@DEPT", native[1].ParameterName);
      Assert.Equal(11, native[1].Value);
    }
      // Bind by name is the client's HostVarParameters key: with it on, ":name" host variables in a command text are
    // parameters too, and reach the client by those names; with it off only "@name" markers are taken.
    [Fact]
    public void BindByNameDecidesWhetherHostVariablesReachTheClientAsParameters()
    {
      System.Reflection.Assembly studio = Mapper.Assembly;
      Type connectionType = studio.GetType("Devart.Data.DB2.DB2Connection", true);
      Type commandType = studio.GetType("Devart.Data.DB2.Db2Command", true);
      Type runnerType = studio.GetType("Devart.Data.DB2.ScriptRunnerBase", true);
      string[] NativeNames(string connectionString)
      {
        object connection = Activator.CreateInstance(connectionType, connectionString);
        var command = (IDbCommand)Activator.CreateInstance(commandType);
        commandType.GetMethod("SetDb2Connection").Invoke(command, new[] { connection });
        commandType.GetProperty("ParameterCheck").SetValue(command, true, null);
        commandType.GetMethod("SetCommandText").Invoke(command, new object[] { "UPDATE EMP SET SALARY = :SAL WHERE EMPNO = :ID AND WORKDEPT = @DEPT -- :NOTE" });
        foreach (IDataParameter parameter in command.Parameters)
          parameter.Value = parameter.ParameterName.Length;
        object runner = Activator.CreateInstance(runnerType, command);
        commandType.GetMethod("PrepareParameters", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, new[] { runner });
        var native = (IBM.Data.DB2.DB2ParameterCollection)runnerType.GetMethod("GetNativeParameters").Invoke(runner, null);
        var names = new System.Collections.Generic.List<string>();
        foreach (IBM.Data.DB2.DB2Parameter parameter in native)
          names.Add(parameter.ParameterName + "=" + parameter.Value);
        return names.ToArray();
      }
      Assert.Equal(new[] { ":SAL=4", ":ID=3", "@DEPT=5" }, NativeNames("Server=db2.invalid:50000;Database=SAMPLE;HostVarParameters=true"));
      Assert.Equal(new[] { "@DEPT=5" }, NativeNames("Server=db2.invalid:50000;Database=SAMPLE"));
    }
    // The command builder makes a table's INSERT, UPDATE and DELETE from the select command's schema table. No server can
    // hand that table over here, so the test gives the builder its own, in the form the reader's GetSchemaTable has.
    [Fact]
    public void TheCommandBuilderMakesInsertUpdateAndDeleteForATable()
    {
      System.Reflection.Assembly studio = Mapper.Assembly;
      Type db2Type = studio.GetType("Devart.Data.DB2.DB2Type", true);
      var schema = new DataTable("SchemaTable");
      foreach (string name in new[] { "ColumnName", "BaseColumnName", "BaseSchemaName", "BaseTableName" })
        schema.Columns.Add(name, typeof(string));
      foreach (string name in new[] { "ColumnOrdinal", "ColumnSize" })
        schema.Columns.Add(name, typeof(int));
      schema.Columns.Add("NumericPrecision", typeof(short));
      schema.Columns.Add("NumericScale", typeof(short));
      foreach (string name in new[] { "AllowDBNull", "IsKey", "IsUnique", "IsAutoIncrement", "IsRowVersion", "IsLong", "IsReadOnly", "IsExpression", "IsHidden" })
        schema.Columns.Add(name, typeof(bool));
      schema.Columns.Add("ProviderType", typeof(object));
      schema.Columns.Add("DataType", typeof(Type));
      schema.Rows.Add("EMPNO", "EMPNO", "HR", "EMPLOYEE", 0, 6, (short)255, (short)255, false, true, true, false, false, false, false, false, false, Enum.Parse(db2Type, "Char"), typeof(string));
      schema.Rows.Add("SALARY", "SALARY", "HR", "EMPLOYEE", 1, 9, (short)9, (short)2, true, false, false, false, false, false, false, false, false, Enum.Parse(db2Type, "Decimal"), typeof(decimal));

      var connection = Activator.CreateInstance(studio.GetType("Devart.Data.DB2.DB2Connection", true), "Server=db2.invalid:50000;Database=SAMPLE");
      var adapter = (System.Data.Common.DbDataAdapter)Activator.CreateInstance(studio.GetType("Devart.Data.DB2.DB2DataAdapter", true), "SELECT EMPNO, SALARY FROM HR.EMPLOYEE", connection);
      Type builderType = studio.GetType("Devart.Data.DB2.DB2CommandBuilder2", true);
      var builder = (System.Data.Common.DbCommandBuilder)Activator.CreateInstance(builderType, adapter);
      builderType.GetProperty("QuoteIdentifiers").SetValue(builder, true, null);
      // What DbCommandBuilder keeps after it read the schema (BuildCache): its rows, the table and its source columns.
      typeof(System.Data.Common.DbCommandBuilder).GetMethod("BuildInformation", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(builder, new object[] { schema });
      typeof(System.Data.Common.DbCommandBuilder).GetField("_dbSchemaTable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(builder, schema);
      typeof(System.Data.Common.DbCommandBuilder).GetField("_sourceColumnNames", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(builder, new[] { "EMPNO", "SALARY" });

      IDbCommand insert = builder.GetInsertCommand(), update = builder.GetUpdateCommand(), delete = builder.GetDeleteCommand();
      Assert.Equal("Db2Command", insert.GetType().Name);
      Assert.Equal("INSERT INTO \"HR\".\"EMPLOYEE\" (\"EMPNO\", \"SALARY\") VALUES (@p1, @p2)", insert.CommandText);
      Assert.StartsWith("UPDATE \"HR\".\"EMPLOYEE\" SET \"EMPNO\" = @p1, \"SALARY\" = @p2 WHERE ((\"EMPNO\" = @p3)", update.CommandText);
      Assert.StartsWith("DELETE FROM \"HR\".\"EMPLOYEE\" WHERE ((\"EMPNO\" = @p1)", delete.CommandText);
      var salary = (IDbDataParameter)insert.Parameters[1];
      Assert.Equal("SALARY", salary.SourceColumn);
      Assert.Equal(9, salary.Precision);
      Assert.Equal(2, salary.Scale);
      Assert.Equal(0, ((IDbDataParameter)insert.Parameters[0]).Precision);
      Assert.Equal("Decimal", salary.GetType().GetMethod("GetDB2Type").Invoke(salary, null).ToString());

      // With the generated row asked for, the insert reads back the row of its identity column (as the schema would name it).
      var flags = BindingFlags.Instance | BindingFlags.NonPublic;
      builderType.GetProperty("OptionSetCommand").SetValue(builder, Enum.Parse(builderType.GetProperty("OptionSetCommand").PropertyType, "Insert"), null);
      builderType.BaseType.BaseType.GetField("lastTableName", flags).SetValue(builder, "\"HR\".\"EMPLOYEE\"");
      builderType.BaseType.BaseType.GetField("lastAutoincrColumnName", flags).SetValue(builder, "EMPNO");
      builderType.GetMethod("ExecuteCommandWithIdentity", flags).Invoke(builder, new object[] { insert, null, false, StatementType.Insert });
      Assert.EndsWith(";SELECT * FROM \"HR\".\"EMPLOYEE\" WHERE \"EMPNO\" = IDENTITY_VAL_LOCAL()", insert.CommandText);
      Assert.Equal(UpdateRowSource.FirstReturnedRecord, insert.UpdatedRowSource);
    }
    // The loader keeps its columns (an unnamed one is named "ColumnN", names are found without regard to case); loading
    // begins by opening the connection, so the client's refusal is handed on and the loader stays closed.
    [Fact]
    public void TheLoaderNamesItsColumnsAndHandsOnTheRefusalWhenLoadingBegins()
    {
      System.Reflection.Assembly studio = Mapper.Assembly;
      var connection = (System.Data.Common.DbConnection)Activator.CreateInstance(studio.GetType("Devart.Data.DB2.DB2Connection", true), "Server=db2.invalid:50000;Database=SAMPLE");
      Type loaderType = studio.GetType("Devart.Data.DB2.DB2Loader", true);
      object loader = Activator.CreateInstance(loaderType, "EMPLOYEE", connection);
      object columns = loaderType.GetProperty("Columns").GetValue(loader, null);
      columns.GetType().GetMethod("AddColumn").Invoke(columns, new object[] { "EMPNO", typeof(string) });
      columns.GetType().GetMethod("AddColumn").Invoke(columns, new object[] { "", typeof(decimal) });
      Assert.Equal("Column1", columns.GetType().GetProperty("Item", new[] { typeof(int) }).GetValue(columns, new object[] { 1 }).ToString());
      Assert.Equal(1, columns.GetType().GetMethod("IndexOfName").Invoke(columns, new object[] { "column1" }));

      var error = Assert.Throws<TargetInvocationException>(() => loaderType.GetMethod("Initialize").Invoke(loader, null)).InnerException;
      Assert.Equal("Devart.Data.DB2.Db2BulkException", error.GetType().FullName);
      Assert.Contains("SQL30081N", error.Message);
      Assert.Equal(ConnectionState.Closed, connection.State);
      loaderType.GetProperty("UseTransaction").SetValue(loader, true, null);
    }
    // The self-filling data table: a DB2 data set makes its tables as DB2DataTables; opening one runs its select through
    // the DB2 adapter, so the client's refusal is handed on; rows of a reader of the test's own come in with their key,
    // and a condition is added to a select as a subquery.
    [Fact]
    public void TheDataTableFillsFromAReaderWithItsKeyAndOpensThroughTheClient()
    {
      System.Reflection.Assembly studio = Mapper.Assembly;
      var set = (DataSet)Activator.CreateInstance(studio.GetType("Devart.Data.DB2.DB2DataSet", true));
      var table = (DataTable)set.GetType().GetMethod("CreateTable").Invoke(set, null);
      Assert.Equal("DB2DataTable", table.GetType().Name);

      table = (DataTable)Activator.CreateInstance(table.GetType(), "SELECT EMPNO, LASTNAME FROM EMPLOYEE", "Server=db2.invalid:50000;Database=SAMPLE");
      var error = Assert.Throws<TargetInvocationException>(() => table.GetType().GetMethod("Open").Invoke(table, null)).InnerException;
      Assert.Contains("SQL30081N", error.Message);

      var source = new DataTable();
      source.Columns.Add("EMPNO", typeof(string));
      source.Columns.Add("LASTNAME", typeof(string));
      source.PrimaryKey = new[] { source.Columns[0] };
      source.Rows.Add("000010", "HAAS");
      source.Rows.Add("000020", "THOMPSON");
      MethodInfo Protected(string name) => table.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
      Protected("FillTable").Invoke(table, new object[] { source.CreateDataReader() });
      Assert.Equal(2, table.Rows.Count);
      Assert.Equal("THOMPSON", table.Rows.Find("000020")["LASTNAME"]);
      Assert.Equal("select * from (SELECT * FROM EMPLOYEE) a where EMPNO = @ID", Protected("AddWhereClause").Invoke(table, new object[] { "SELECT * FROM EMPLOYEE", "EMPNO = @ID" }));
    }
    // The DB2 Integration Services source and connection manager in the host's hands (stubs/Microsoft.SqlServer.Dts):
    // the manager keeps the password apart and validates, the source sets up its properties and validates its statement;
    // the connection is refused without a licence.
    [Fact]
    public void TheDb2SourceAndConnectionManagerWorkForTheHost()
    {
      var manager = new Devart.SSIS.DB2.DB2ConnectionManager { ConnectionString = "Server=db2.invalid:50000;Database=SAMPLE;User ID=db2inst1;Password=pw" };
      Assert.DoesNotContain("Password", manager.ConnectionString);
      Assert.Equal("db2inst1", manager.User);
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success, manager.Validate(null));
      var document = new System.Xml.XmlDocument();
      manager.SaveToXML(document, null);
      Assert.Equal("pw", document.DocumentElement.SelectSingleNode("Password").InnerText);

      var metaData = new Microsoft.SqlServer.Dts.Pipeline.Wrapper.ComponentMetaData100(new Devart.SSIS.DB2.DB2Source()) { Name = "DB2 Source" };
      var fired = new System.Collections.Generic.List<string>();
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      var design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal("Devart DB2", metaData.RuntimeConnectionCollection[0].Name);
      Assert.Equal(30, metaData.CustomPropertyCollection["CommandTimeout"].Value);
      metaData.RuntimeConnectionCollection[0].ConnectionManager = new Microsoft.SqlServer.Dts.Runtime.Package().Connections.Add("DevartDB2", manager);
      design.Validate();
      Assert.Equal("Error: The SQL statement is not specified.", fired[fired.Count - 1]);
      design.SetComponentProperty("SelectStatement", "SELECT EMPNO FROM EMPLOYEE");
      Exception refused = Assert.Throws<Exception>(() => design.AcquireConnections(null));
      Assert.Contains("for DB2 is not installed", refused.Message);
    }
    // 083's DB2 destination on the built destination base (its loader DB2Loader a BulkLoaderBase through DB2's loader
    // base): its properties and the loader's defaults, validation asks for the table; with the connection handed in
    // behind the licence check, the table's columns are read through the client, which refuses to open it (no server).
    [Fact]
    public void TheDb2DestinationSetsUpItsPropertiesAndReadsItsTableThroughTheClient()
    {
      var destination = new Devart.SSIS.DB2.DB2Destination();
      var metaData = new Microsoft.SqlServer.Dts.Pipeline.Wrapper.ComponentMetaData100(destination) { Name = "DB2 Destination" };
      var fired = new System.Collections.Generic.List<string>();
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      var design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal("DesignObject,Retry Count,Retry Interval,TableName,Operation,BatchSize,Timeout,BulkInsertKeepIdentity,BulkInsertTableLock,BulkInsertTruncate:BulkInsert:0",
        string.Join(",", metaData.CustomPropertyCollection.Cast<Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSCustomProperty100>().Select(p => p.Name)) + ":" + metaData.CustomPropertyCollection["Operation"].Value + ":" + metaData.CustomPropertyCollection["BatchSize"].Value);
      Assert.Equal(Microsoft.SqlServer.Dts.Pipeline.Wrapper.DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Equal("Error: The name of the database object is not specified.", fired[fired.Count - 1]);

      design.SetComponentProperty("TableName", "EMPLOYEE");
      var connection = (System.Data.Common.DbConnection)Activator.CreateInstance(Mapper.Assembly.GetType("Devart.Data.DB2.DB2Connection", true), "Server=db2.invalid:50000;Database=SAMPLE");
      var flags = BindingFlags.Instance | BindingFlags.NonPublic;
      typeof(Devart.SSIS.Common.PipelineComponentBase).GetField("connection", flags).SetValue(destination, connection);
      typeof(Devart.SSIS.Common.PipelineComponentBase).GetField("isConnected", flags).SetValue(destination, true);
      Exception error = Assert.Throws<Exception>(() => design.ReinitializeMetaData());
      Assert.Equal("Failed to get the schema from data source. Detailed error messages are: The connection is not open.", error.Message);
      Assert.Contains("SQL30081N", Assert.ThrowsAny<Exception>(() => connection.Open()).Message);
    }
}
}
