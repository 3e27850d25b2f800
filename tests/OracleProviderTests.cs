using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The Oracle provider (097, Devart.Data.Oracle) in direct mode: its own wire to an Oracle listener. No Oracle
  // server can be had, so the listener is either missing (a port of this machine where nothing listens) or a
  // small one of the test's own on 127.0.0.1 that answers the connect packet.
  public class OracleProviderTests
  {
    static readonly Assembly Studio = typeof(IOptionGroup).Assembly;
    static readonly Type Wire = Studio.GetType("Devart.Data.Oracle.ConnectionContext", true);
    static readonly Type Address = Studio.GetType("Devart.Data.Oracle.ConnectParams", true);

    static IList Addresses(params object[] hostPortService)
    {
      var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(Address));
      for (int i = 0; i < hostPortService.Length; i += 3)
      {
        object entry = Activator.CreateInstance(Address, true);
        Address.GetField("Text1").SetValue(entry, hostPortService[i]);
        Address.GetField("Text2").SetValue(entry, hostPortService[i + 1].ToString());
        Address.GetField("Text5").SetValue(entry, hostPortService[i + 2]);
        list.Add(entry);
      }
      return list;
    }

    // Connects the wire as OracleSession does; answers the provider's error number, or 0 when the listener accepts.
    static int Connect(object wire, IList addresses)
    {
      try
      {
        Wire.GetMethod("Connect", new[] { addresses.GetType(), typeof(bool) }).Invoke(wire, new object[] { addresses, false });
        return 0;
      }
      catch (TargetInvocationException ex)
      {
        Assert.Equal("OracleException", ex.InnerException.GetType().Name);
        return (int)ex.InnerException.GetType().GetProperty("Code").GetValue(ex.InnerException, null);
      }
    }

    static int FreePort()
    {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      return port;
    }

    static bool IsOpen(object wire) => (bool)Wire.GetProperty("IsOpen").GetValue(wire, null);

    // A listener of one connection: it takes the connect packet (its descriptor goes to `descriptor`) and answers
    // with a packet of the given type and body; given `then`, it answers the next packet with it and sets `hungUp`
    // when the client closes its end.
    static int Listen(byte type, byte[] body, StringBuilder descriptor, byte[] then = null, ManualResetEvent hungUp = null)
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      new Thread(() =>
      {
        using (TcpClient client = listener.AcceptTcpClient())
        {
          NetworkStream stream = client.GetStream();
          var packet = new byte[4096];
          int read = 0;
          while (read < 8 || read < (packet[0] << 8 | packet[1]))
            read += stream.Read(packet, read, packet.Length - read);
          descriptor.Append(Encoding.ASCII.GetString(packet, 34, read - 34));
          var answer = new byte[8 + body.Length];
          answer[0] = (byte)(answer.Length >> 8);
          answer[1] = (byte)answer.Length;
          answer[4] = type;
          body.CopyTo(answer, 8);
          stream.Write(answer, 0, answer.Length);
          stream.Read(packet, 0, 1);
          if (then != null)
          {
            stream.Write(then, 0, then.Length);
            stream.ReadTimeout = 10000;
            try
            {
              while (stream.Read(packet, 0, packet.Length) > 0)
              {
              }
              hungUp.Set();
            }
            catch (IOException)
            {
            }
          }
        }
        listener.Stop();
      }) { IsBackground = true }.Start();
      return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    [Fact]
    public void OpeningTheWireToAListenerThatCantBeReachedIsRefusedWithOra12541()
    {
      object wire = Activator.CreateInstance(Wire, true);
      Assert.Equal(12541, Connect(wire, Addresses("127.0.0.1", FreePort(), "XE")));
      Assert.False(IsOpen(wire));
    }

    [Fact]
    public void TheListenersRefusalIsTheProvidersErrorAfterEachAddressWasTriedAndAnAcceptOpensTheWire()
    {
      // The first address can't be reached, the second refuses the service: its own error number is thrown.
      var descriptor = new StringBuilder();
      string refusal = "(DESCRIPTION=(TMP=)(VSNNUM=0)(ERR=12514)(ERROR_STACK=(ERROR=(CODE=12514)(EMFI=4))))";
      byte[] body = new byte[4 + refusal.Length];
      body[0] = 1; body[2] = (byte)(refusal.Length >> 8); body[3] = (byte)refusal.Length;
      Encoding.ASCII.GetBytes(refusal).CopyTo(body, 4);
      int port = Listen(4, body, descriptor);
      object wire = Activator.CreateInstance(Wire, true);
      Assert.Equal(12514, Connect(wire, Addresses("127.0.0.1", FreePort(), "XE", "127.0.0.1", port, "NOSUCH")));
      Assert.Equal("(DESCRIPTION=(ADDRESS=(PROTOCOL=tcp)(HOST=127.0.0.1)(PORT=" + port + "))(CONNECT_DATA=(SERVICE_NAME=NOSUCH)))", descriptor.ToString());
      Assert.False(IsOpen(wire));

      // An accept (version 315, session data unit 8192, transport unit 2048) opens it; the smaller unit is kept.
      port = Listen(2, new byte[] { 1, 59, 0, 0, 32, 0, 8, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, new StringBuilder());
      Assert.Equal(0, Connect(wire, Addresses("127.0.0.1", port, "XE")));
      Assert.True(IsOpen(wire));
      Assert.Equal(2048, Wire.GetProperty("SessionDataUnit").GetValue(wire, null));
      Wire.GetMethod("Close").Invoke(wire, null);
    }

    [Fact]
    public void TheFactorysDataSourcesAreTheEntriesOfTnsnamesInTnsAdmin()
    {
      string folder = Path.Combine(Path.GetTempPath(), "tns-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "tnsnames.ora"), "# comment (HOST = no)\nXE = (DESCRIPTION = (ADDRESS = (PROTOCOL = TCP)(HOST = dbhost)(PORT = 1522))\n" +
        "  (CONNECT_DATA = (SERVICE_NAME = xepdb1)))\nOLD, LEGACY=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=h2)(PORT=1521))(CONNECT_DATA=(SID=orcl)))\n");
      string old = Environment.GetEnvironmentVariable("TNS_ADMIN");
      Environment.SetEnvironmentVariable("TNS_ADMIN", folder);
      try
      {
        var factory = (DbProviderFactory)Studio.GetType("Devart.Data.Oracle.OracleProviderFactory", true).GetField("Instance").GetValue(null);
        DataTable sources = factory.CreateDataSourceEnumerator().GetDataSources();
        Assert.Equal(new[] { "XE dbhost xepdb1 TCP 1522", "OLD h2 orcl TCP 1521", "LEGACY h2 orcl TCP 1521" },
          sources.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
      }
      finally
      {
        Environment.SetEnvironmentVariable("TNS_ADMIN", old);
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void TheConnectionReadsItsStringOpeningWithNoListenerIsOra12541AndACommandsStatementBindsByNameAndBuildsItsCall()
    {
      int port = FreePort();
      var connection = (DbConnection)Activator.CreateInstance(Studio.GetType("Devart.Data.Oracle.OracleConnection", true),
        "Server=127.0.0.1;Port=" + port + ";Service Name=XE;User Id=scott;Password=tiger;Connection Timeout=5");
      Assert.Equal("127.0.0.1", connection.DataSource);
      Assert.Equal("XE", connection.Database);
      Assert.Equal(5, connection.ConnectionTimeout);
      DbException refused = Assert.ThrowsAny<DbException>(() => connection.Open());
      Assert.Equal(12541, refused.GetType().GetProperty("Code").GetValue(refused, null));
      Assert.Equal(ConnectionState.Closed, connection.State);

      // A listener that accepts and then hangs up: the session's protocol negotiation meets the end of the wire (ORA-03113), closed.
      port = Listen(2, new byte[] { 1, 59, 0, 0, 32, 0, 8, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, new StringBuilder());
      connection.ConnectionString = "Server=127.0.0.1;Port=" + port + ";Service Name=XE;User Id=scott;Password=tiger;Connection Timeout=5";
      refused = Assert.ThrowsAny<DbException>(() => connection.Open());
      Assert.Equal(3113, refused.GetType().GetProperty("Code").GetValue(refused, null));
      Assert.Equal(ConnectionState.Closed, connection.State);
      // One that answers the negotiation with a message the session doesn't know: the failed open closes its socket.
      var hungUp = new ManualResetEvent(false);
      port = Listen(2, new byte[] { 1, 59, 0, 0, 32, 0, 8, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, new StringBuilder(), new byte[] { 0, 11, 0, 0, 6, 0, 0, 0, 0, 0, 99 }, hungUp);
      connection.ConnectionString = "Server=127.0.0.1;Port=" + port + ";Service Name=XE;User Id=scott;Password=tiger;Connection Timeout=5";
      Assert.ThrowsAny<Exception>(() => connection.Open());
      Assert.Equal(ConnectionState.Closed, connection.State);
      Assert.True(hungUp.WaitOne(10000));

      // The command hands its text and parameters to the provider's statement (here on a session not logged on):
      // binds outside literals and comments (a line comment ends at its newline), in a block each once, ":=" none; a
      // bind without a parameter, or a parameter without a bind (an unquoted name is upper-cased), is the statement's
      // ORA-01036.
      DbCommand command = connection.CreateCommand();
      command.CommandText = "begin :count := 0; select x into :\"Name\" from t where a = ':lit' and b = :dept and c = :dept; -- :gone\n -- note\t:gone\n end;";
      foreach (string name in new[] { "dept", "\"Name\"" })
      {
        DbParameter parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.DbType = DbType.Decimal;
        command.Parameters.Add(parameter);
      }
      command.Parameters[0].Value = 7;
      object provider = Activator.CreateInstance(Studio.GetType("Devart.Data.Oracle.DirectProvider", true), new object[] { false });
      object session = provider.GetType().GetMethod("CreateSession").Invoke(provider, null);
      MethodInfo prepare = command.GetType().GetMethod("PrepareStatement", BindingFlags.NonPublic | BindingFlags.Instance);
      var unbound = Assert.IsAssignableFrom<DbException>(Assert.Throws<TargetInvocationException>(() => prepare.Invoke(command, new[] { session })).InnerException);
      Assert.Equal(1036, unbound.GetType().GetProperty("Code").GetValue(unbound, null));
      DbParameter count = command.CreateParameter();
      count.ParameterName = "Name";
      count.DbType = DbType.Decimal;
      command.Parameters.Add(count);
      unbound = Assert.IsAssignableFrom<DbException>(Assert.Throws<TargetInvocationException>(() => prepare.Invoke(command, new[] { session })).InnerException);
      Assert.Equal(1036, unbound.GetType().GetProperty("Code").GetValue(unbound, null));
      count.ParameterName = ":count";
      count.Direction = ParameterDirection.Output;
      object statement = prepare.Invoke(command, new[] { session });
      Assert.Equal("Begin", statement.GetType().GetMethod("GetStatementKind").Invoke(statement, null).ToString());
      var slots = ((Array)statement.GetType().GetMethod("GetColumns").Invoke(statement, null)).Cast<object>();
      Assert.Equal(new[] { ":COUNT", ":\"Name\"", ":DEPT" }, slots.Select(slot => (string)slot.GetType().GetField("Name").GetValue(slot)));
      // dept's 7 goes as a NUMBER's bytes under its indicator's offset; the output's indicator is null (-1).
      var values = (Hashtable)statement.GetType().GetMethod("GetMetadata").Invoke(statement, null);
      Assert.Equal(new byte[] { 0xC1, 8 }, values[0]);
      Assert.Equal(new byte[] { 255, 255 }, ((byte[])statement.GetType().GetMethod("GetBuffer").Invoke(statement, null)).Skip(4).ToArray());
      // Its run goes up to the wire, which is not connected (ORA-03114).
      var closed = Assert.Throws<TargetInvocationException>(() => statement.GetType().GetMethod("Execute").Invoke(statement, new object[] { 1, Enum.ToObject(Studio.GetType("Devart.Data.Oracle.BindTarget", true), 0) })).InnerException;
      Assert.Equal(3114, closed.GetType().GetProperty("Code").GetValue(closed, null));

      // A stored procedure is called from an anonymous block, its return value first.
      command.Parameters.Clear();
      command.CommandType = CommandType.StoredProcedure;
      command.CommandText = "pkg.total";
      foreach (var pair in new[] { Tuple.Create("result", ParameterDirection.ReturnValue), Tuple.Create("dept", ParameterDirection.Input) })
      {
        DbParameter parameter = command.CreateParameter();
        parameter.ParameterName = pair.Item1;
        parameter.Direction = pair.Item2;
        command.Parameters.Add(parameter);
      }
      Assert.Equal("begin :result := pkg.total(:dept); end;", command.GetType().GetProperty("ProcessedCommandText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command, null));
      Assert.Throws<InvalidOperationException>(() => command.ExecuteNonQuery());
    }

    // An object value bound to a grid is edited through a working copy; each edit starts from the value's current
    // attributes, so a change made to the value between two edits stays.
    [Fact]
    public void EachEditOfAnObjectValueStartsFromItsCurrentAttributes()
    {
      const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      object type = Activator.CreateInstance(Studio.GetType("Devart.Data.Oracle.OracleTypeInfo", true), "SCOTT", "ADDRESS");
      object attributes = type.GetType().GetField("Attributes").GetValue(type);
      Type attributeType = Studio.GetType("Devart.Data.Oracle.ObjectAttribute", true);
      foreach (string name in new[] { "CITY", "STREET" })
      {
        object attribute = Activator.CreateInstance(attributeType, true);
        attributeType.GetField("Name", all).SetValue(attribute, name);
        attributeType.GetField("DbType", all).SetValue(attribute, Enum.Parse(Studio.GetType("Devart.Data.Oracle.OracleDbType", true), "VarChar"));
        attributes.GetType().GetMethod("AddAttribute", all).Invoke(attributes, new[] { attribute });
      }
      object value = Activator.CreateInstance(Studio.GetType("Devart.Data.Oracle.LoaderStringValue", true), type);
      object view = Activator.CreateInstance(Studio.GetType("Devart.Data.Oracle.ObjectPropertyDescriptor", true), all, null, new object[] { value, type, false, null }, null);
      PropertyDescriptorCollection columns = ((ITypedList)view).GetItemProperties(null);
      var edit = (IEditableObject)view;
      edit.BeginEdit();
      columns["CITY"].SetValue(view, "Oslo");
      edit.EndEdit();
      Assert.Equal("Oslo", Attribute(value, "CITY"));
      value.GetType().GetMethod("SetAttributeValue", new[] { typeof(string), typeof(object) }).Invoke(value, new object[] { "CITY", "Bergen" });
      edit.BeginEdit();
      columns["STREET"].SetValue(view, "Main");
      Assert.Equal("Bergen", columns["CITY"].GetValue(view));
      edit.EndEdit();
      Assert.Equal(new[] { "Bergen", "Main" }, new[] { Attribute(value, "CITY"), Attribute(value, "STREET") });
    }

    static object Attribute(object value, string name) =>
      value.GetType().GetMethod("GetAttributeValue", new[] { typeof(string) }).Invoke(value, new object[] { name });

    // The session's first form writes 2- and 4-byte numbers compressed: a length byte, then the significant bytes. An
    // unsigned one above the signed maximum (a LOB checksum, say) takes all its bytes.
    [Fact]
    public void AnUnsignedNumberAboveTheSignedMaximumGoesOnTheWireCompressedInAllItsBytes()
    {
      object wire = Activator.CreateInstance(Wire, true);
      object writer = Activator.CreateInstance(Studio.GetType("Devart.Data.Oracle.PacketWriter", true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { wire }, null);
      writer.GetType().GetMethod("WriteUB4").Invoke(writer, new object[] { 0xDEADBEEFu });
      writer.GetType().GetMethod("WriteUInt16").Invoke(writer, new object[] { (ushort)0xFFFF });
      var sent = (byte[])Wire.GetField("dfk", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wire);
      Assert.Equal(new byte[] { 4, 0xDE, 0xAD, 0xBE, 0xEF, 2, 0xFF, 0xFF }, sent.Skip(10).Take(8).ToArray());
    }

    // 097's Integration Services connection manager and helper in the host's hands (stubs/Microsoft.SqlServer.Dts): the
    // manager keeps the password apart and is refused without a licence; the helper gives a schema row of each kind of
    // Oracle column its data flow type.
    [Fact]
    public void TheOracleConnectionManagerAndHelperWorkForTheHost()
    {
      var manager = new Devart.SSIS.Oracle.OracleConnectionManager { ConnectionString = "Server=127.0.0.1;Port=1;Sid=orcl;User Id=scott;Password=tiger" };
      Assert.DoesNotContain("tiger", manager.ConnectionString);
      Assert.Equal("scott", manager.User);
      var document = new System.Xml.XmlDocument();
      manager.SaveToXML(document, null);
      Assert.Equal("tiger", document.DocumentElement.SelectSingleNode("Password").InnerText);
      Assert.Contains("for Oracle is not installed", Assert.ThrowsAny<Exception>(() => manager.AcquireConnection(null)).Message);

      object helper = Studio.GetType("Devart.SSIS.Oracle.OracleComponent", true).GetField("Instance").GetValue(null);
      Type dbType = Studio.GetType("Devart.Data.Oracle.OracleDbType", true);
      var schema = new DataTable();
      foreach (string column in new[] { "ColumnName", "ProviderType", "NumericPrecision", "NumericScale", "ColumnSize", "IsLong" })
        schema.Columns.Add(column, column == "ColumnName" ? typeof(string) : column == "IsLong" ? typeof(bool) : typeof(int));
      schema.Rows.Add("PRICE", (int)Enum.Parse(dbType, "Number"), 10, 2, 22, false);
      schema.Rows.Add("ANY_NUMBER", (int)Enum.Parse(dbType, "Number"), 0, 0, 22, false);
      schema.Rows.Add("NAME", (int)Enum.Parse(dbType, "VarChar"), 0, 0, 50, false);
      schema.Rows.Add("NOTES", (int)Enum.Parse(dbType, "Clob"), 0, 0, 0, true);
      schema.Rows.Add("MADE", (int)Enum.Parse(dbType, "Date"), 0, 0, 7, false);
      var mapped = schema.Rows.Cast<DataRow>().Select(row =>
      {
        object[] args = { null, null, null, null, null, null, row };
        helper.GetType().GetMethod("MapColumnType").Invoke(helper, args);
        return string.Join(":", args.Take(5));
      });
      Assert.Equal(new[] { "PRICE:DT_NUMERIC:0:2:10", "ANY_NUMBER:DT_NUMERIC:0:10:28", "NAME:DT_WSTR:50:0:0", "NOTES:DT_NTEXT:0:0:0", "MADE:DT_DBTIMESTAMP:0:0:0" }, mapped);
    }
  }
}
