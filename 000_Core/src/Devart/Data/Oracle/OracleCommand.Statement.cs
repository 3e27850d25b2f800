using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The command's run through 097's statement (built with 097): the session's provider makes the statement
  /// (CreateReader, as 097's callers make one), which prepares the processed text (its binds and kind) and
  /// binds the parameters by name (OracleStatement.BindParameters: a bind without a parameter, or a parameter
  /// without a bind, is ORA-01036). Each parameter is a slot of its wire type with a two-byte indicator (-1:
  /// null) and its value in the values table under the indicator's offset, as ExecuteRequestBase sends it: text
  /// for a character type, else the bytes of OracleBinaryConverter. A select's columns are described after the
  /// execute and its rows fetched into such slots, FetchSize rows a call; they and the output parameters are
  /// read back with OracleBinaryConverter. The statement is released when the command runs again.
  /// </summary>
  internal partial class OracleCommand
  {
    private const int FetchSize = 100;

    /// <summary>Each OracleDbType's type code on the wire, as ParameterDescribeMessage sends it.</summary>
    private static readonly short[] wireTypes =
    {
      1, 1, 96, 96, 2, 2, 100, 101, 12, 187, 188, 232, 190, 189, 8, 24, 23, 1, 113, 112, 112, 114, 2, 108, 108, 108, 108, 110, 108
    };

    private ColumnInfo2[] binds;
    private Hashtable bindValues;

    private static bool IsText(short type)
    {
      return Array.IndexOf(new short[] { 1, 5, 8, 9, 11, 96, 97, 104, 208, 286, 287 }, type) >= 0;
    }

    partial void BeginStatement(ref IDisposable statement)
    {
      IOciStatement prepared = PrepareStatement(connection.GetSession());
      try
      {
        prepared.Execute(1, BindTarget.Default);
      }
      catch
      {
        prepared.Dispose();
        throw;
      }
      statement = prepared;
    }

    /// <summary>The statement of the processed text on the session, its parameters bound.</summary>
    internal IOciStatement PrepareStatement(ConnectionContext2 session)
    {
      IOciStatement statement = session.GetProvider().CreateReader(session, false);
      statement.Prepare(ProcessedCommandText);
      binds = new ColumnInfo2[parameters.Count];
      bindValues = new Hashtable();
      byte[] indicators = new byte[2 * binds.Length];
      for (int i = 0; i < binds.Length; i++)
      {
        OracleParameter parameter = parameters[i];
        OracleDbType type = parameter.OracleDbType;
        binds[i] = new ColumnInfo2(parameter.ParameterName);
        binds[i].DataType = wireTypes[(int)type];
        binds[i].CharsetForm = type == OracleDbType.NVarChar || type == OracleDbType.NChar || type == OracleDbType.NClob ? 2 : 1;
        binds[i].IndicatorOffset = 2 * i;
        binds[i].LengthOffset = -1;
        binds[i].Size = binds[i].ValueLength = parameter.Size > 0 ? parameter.Size : 4000;
        binds[i].Direction = (byte)(parameter.Direction == ParameterDirection.Input ? 32 : parameter.Direction == ParameterDirection.InputOutput ? 48 : 16);
        object value = parameter.Value;
        if (value == null || value is DBNull || binds[i].Direction == 16)
          indicators[2 * i] = indicators[2 * i + 1] = 255;
        else if (IsText(binds[i].DataType))
          bindValues[2 * i] = OracleParameter.ValueToString(value);
        else
          bindValues[2 * i] = value as byte[] ?? OracleBinaryConverter.SerializeValue(value, binds[i].DataType, binds[i].CharsetForm == 2, (OracleSession)session);
      }
      statement.BindParameters(binds, indicators, bindValues);
      return statement;
    }

    /// <summary>
    /// A routine's parameters as the session describes them (OracleSession.DescribeObject): each argument's
    /// name, direction (0 in, 1 out, 2 both, 3 the return value), size and type (its OracleDbType by wire type).
    /// </summary>
    partial void DescribeParameters(string text, ref bool described)
    {
      parameters.Clear();
      foreach (ColumnInfo2 argument in connection.GetSession().DescribeObject(text, 0, connection))
      {
        OracleParameter parameter = new OracleParameter(argument.Name, (object)null);
        int type = Array.IndexOf(wireTypes, argument.DataType);
        if (type >= 0)
          parameter.OracleDbType = (OracleDbType)type;
        parameter.Direction = argument.Direction == 3 ? ParameterDirection.ReturnValue : argument.Direction == 2 ? ParameterDirection.InputOutput
          : argument.Direction == 1 ? ParameterDirection.Output : ParameterDirection.Input;
        parameter.Size = argument.Size;
        parameters.Add(parameter);
      }
      described = true;
    }

    /// <summary>A value read from its slot's bytes, in its plain CLR form.</summary>
    private object ReadValue(byte[] data, ColumnInfo2 slot)
    {
      if (data == null)
        return DBNull.Value;
      ConnectionContext wire = ((OracleSession)connection.GetSession()).WireStream;
      if (IsText(slot.DataType))
        return (slot.CharsetForm == 2 ? wire.GetNationalEncoding() : wire.GetEncoding()).GetString(data);
      if (slot.DataType == 23 || slot.DataType == 24)
        return data;
      object value = OracleBinaryConverter.DeserializeValue(data, slot.DataType, slot.CharsetForm == 2, (OracleSession)connection.GetSession());
      if (value is OracleNumber)
        return ((OracleNumber)value).ToDecimal();
      if (value is OracleDateValue)
        return ((OracleDateValue)value).ToDateTime();
      if (value is OracleTimeStampValue)
        return ((OracleTimeStampValue)value).ToDateTime();
      return value;
    }

    partial void ReadStatement(IDisposable statement, CommandBehavior behavior, ref DbDataReader reader)
    {
      IOciStatement run = (IOciStatement)statement;
      for (int i = 0; i < binds.Length; i++)
        if (binds[i].Direction != 32)
          parameters[i].Value = ReadValue(bindValues[binds[i].IndicatorOffset] as byte[], binds[i]);
      List<object[]> rows = new List<object[]>();
      ColumnInfo2[] columns = run.GetStatementKind() == LexemKind.Select ? run.DescribeColumns() : null;
      if (columns == null)
        columns = new ColumnInfo2[0];
      string[] names = new string[columns.Length];
      Type[] types = new Type[columns.Length];
      for (int i = 0; i < columns.Length; i++)
      {
        columns[i].IndicatorOffset = 2 * i;
        columns[i].IndSize = 2 * columns.Length;
        columns[i].LengthOffset = -1;
        names[i] = columns[i].Name;
        types[i] = typeof(object);
      }
      Hashtable values = new Hashtable();
      run.SetFetchData(columns, new byte[2 * columns.Length * FetchSize], values);
      for (bool more = columns.Length != 0; more; values.Clear())
      {
        more = run.ExecuteBatch(FetchSize);
        for (int row = 0; row < run.GetIterationCount(); row++)
        {
          object[] record = new object[columns.Length];
          for (int i = 0; i < columns.Length; i++)
          {
            record[i] = ReadValue(values[columns[i].IndicatorOffset + row * columns[i].IndSize] as byte[], columns[i]);
            if (types[i] == typeof(object) && !(record[i] is DBNull))
              types[i] = record[i].GetType();
          }
          rows.Add(record);
        }
      }
      reader = new OracleDataReader(behavior, names, types, rows, run.GetRowCount());
    }
  }
}
