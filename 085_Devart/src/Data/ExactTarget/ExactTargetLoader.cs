/*
 * Bulk writer that sends rows to a table in batches. Prepare must run first on an open connection:
 * it reads the table metadata, matches each mapping to a field, picks key fields for Update and
 * Delete, and builds one insert, update or delete statement with a map from mapping index to
 * parameter name. SetValue fills the current row, and AddRow buffers it and calls Flush once
 * BatchSize rows (200 by default) are waiting. Flush feeds the buffer through the nested RowSource
 * into ExecuteBatched and records one LoadResult per returned result. Close flushes the rest and
 * throws one exception if any result failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.Data;
using Devart.Data.Design;
using Devart.Data.ExactTarget;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data.Expressions;

namespace Devart.Data.ExactTarget
{
  [ToolboxBitmap(typeof(ExactTargetLoader), "Images.ExactTargetLoader.bmp")]
  [DesignerSerializer("Devart.Data.ExactTarget.Design.ExactTargetLoaderSerializer, " + "Devart.Data.ExactTarget.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.ExactTarget.Design.ExactTargetLoaderDesigner, " + "Devart.Data.ExactTarget.Design")]
  [LocDescription("DbLoader_Description")]
  internal sealed class ExactTargetLoader : Devart.Data.QueryRequest

  {
    /// <summary>
    /// Created from the connection's provider in Prepare; supplies the table metadata and executes
    /// each batch.
    /// </summary>
    private ExactTargetConnection _cmd;
    /// <summary>
    /// Row being built, indexed like Mappings; AddRow stores this array and then replaces it.
    /// </summary>
    private object[] _values;
    /// <summary>
    /// Rows buffered since the last Flush; compared with BatchSize and also used as the buffer key.
    /// </summary>
    private int _itemsCount;
    private MetaDictionaryField[] _parameters;
    private XmlPropertyFormatter _exactTargetDMLBulk;
    /// <summary>
    /// Rows waiting for the next Flush, keyed by the running row number in every mode.
    /// </summary>
    private Dictionary<object, object[]> _rowValues;
    /// <summary>
    /// Mapping indexes whose field reports IsMutable, collected only outside Insert mode. They
    /// become WHERE conditions, reject null values and are left out of the SET list.
    /// </summary>
    private List<int> _keys;
    private RowSource _dmlBulkValues;
    /// <summary>
    /// Holds "p{i}" for inserted or updated columns and "p_" plus the field name for WHERE keys;
    /// values at indexes missing here are never sent.
    /// </summary>
    private Dictionary<int, string> _paramNames;

    public ExactTargetLoader()
      : this(string.Empty)
    {
    }

    public ExactTargetLoader(string cmdText)
      : this(cmdText, (ExactTargetConnection2)null)
    {
    }

    public ExactTargetLoader(string cmdText, ExactTargetConnection2 connection)
      : base(cmdText, connection)
    {
      base.BatchSize = 200;
    }

    [DbLoaderCategory(LocCategory.Data)]
    [LocDescription("DbLoader_Connection")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.ExactTarget.Design.ExactTargetLoaderConnectionEditor, " + "Devart.Data.ExactTarget.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new ExactTargetConnection2 Connection
    {
      get
      {
        return (ExactTargetConnection2)base.Connection;
      }
      set
      {
        AssertConnectionClosed("Connection");
        base.Connection = (DbConnection)value;
      }
    }

    [Editor("Microsoft.VSDesigner.Data.Design.DbTableNameEditor, " + "Microsoft.VSDesigner.Data.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [DbLoaderCategory(LocCategory.Data)]
    [LocDescription("DbLoader_TableName")]
    [RefreshProperties(RefreshProperties.All)]
    public new string TableName
    {
      get
      {
        return base.TableName;
      }
      set
      {
        AssertConnectionClosed("TableName");
        base.TableName = value;
      }
    }

    /// <summary>
    /// A second call while open does nothing. The connection must be assigned and open before
    /// metadata is read.
    /// </summary>
    public override void Prepare()
    {
      if (_isOpen)
        return;
      AssertConnection();
      AssertConnectionOpen();
      _cmd = (ExactTargetConnection)Connection.Provider.CreateCommand();
      _meta = _cmd.MetaData.GetObjectMetaData(TableName);
      Initialize(_meta, Mode);

      if (Mode == LoaderMode.Update)
      {
        // Update is refused for these two tables, matched case-insensitively.
        if (string.Equals(_meta.Name, "SendClassification", StringComparison.OrdinalIgnoreCase)
          || string.Equals(_meta.Name, "QueryDefinition", StringComparison.OrdinalIgnoreCase))
          throw new InvalidOperationException(String.Format("The ExactTargetLoader component doesn't support update operations for the '{0}' table.", _meta.Name));
      }


      _itemsCount = 0;
      // Mappings must be final here, because every array and loop below is sized from its count.
      if (Mappings.Count == 0)
        DefaultMapping();
      else
        CheckMappings();

      _parameters = new MetaDictionaryField[Mappings.Count];
      _rowValues = new Dictionary<object, object[]>();
      _paramNames = new Dictionary<int, string>();
      _keys = new List<int>();
      for (int i = 0; i < Mappings.Count; i++)
      {
        _parameters[i] = _meta.Fields.Find(Mappings[i].ToElementName());
        if (Mode != LoaderMode.Insert && _parameters[i].IsMutable)
          _keys.Add(i);
      }

      // The message names the primary field; Single throws unless the metadata has exactly one.
      if (Mode != LoaderMode.Insert && _keys.Count == 0)
        throw new InvalidOperationException(
          String.Format("{0} field is required for update and delete operations.", _meta.Fields.Single(f => f.Primary).Name));

      if (Mode == LoaderMode.Update)
      {
        // Update needs at least one non-key column for the SET list.
        if (_parameters.All(f => f.IsMutable))
          throw new InvalidOperationException(String.Format("There are no columns to update for the '{0}' table - all the specified columns are non-updatable columns.", _meta.Name));
      }
      _values = new object[_parameters.Length];

      // Create dml generator
      switch (Mode)
      {
        case LoaderMode.Insert:            
          SqlInsert sqlInsert = new SqlInsert();
          sqlInsert.Table = new SqlTable(TableName);
          for (int i = 0; i < _parameters.Length; i++)
          {
            SqlColumn column = new SqlColumn();
            column.Name = _parameters[i].Name;
            column.TableName = _parameters[i].ParentField.Name;
            sqlInsert.AddColumn(column);

            SqlParameter parameter = new SqlParameter(String.Format("p{0}", i), ColumnMapper.ConvertToDbExpressionDataType(_parameters[i].DataType));
            sqlInsert.AddValue(parameter);
            _paramNames.Add(i, parameter.Name);
          }
          IParameterCollection generator = SqlScopeFactory.CreateDMLGenerator(sqlInsert);
          _exactTargetDMLBulk = ExactTargetRequestBuilder.BuildDmlRequest(_meta, sqlInsert, generator, true);
          _dmlBulkValues = new RowSource(generator, _paramNames);
          break;
       
        case LoaderMode.Update:
          SqlUpdate sqlUpdate = new SqlUpdate();
          sqlUpdate.Table = new SqlTable(TableName);
          for (int i = 0; i < _parameters.Length; i++)
          {
            // Example: with mappings [K, A, B] and only K mutable, SET gets A = p1 and B = p2, and
            // WHERE gets K = p_K. Keys and non-keys never share an index, so Dictionary.Add never
            // sees a duplicate.
            if (_keys.Contains(i))
              continue;
            SqlColumn column = new SqlColumn();
            column.Name = _parameters[i].Name;
            column.TableName = _parameters[i].ParentField.Name;
            sqlUpdate.AddColumn(column);

            SqlParameter parameter = new SqlParameter(String.Format("p{0}", i), ColumnMapper.ConvertToDbExpressionDataType(_parameters[i].DataType));
            sqlUpdate.AddValue(parameter);
            _paramNames.Add(i, parameter.Name);
          }
          // update where clause
          sqlUpdate.Where = GenerateWhereClause();

          generator = SqlScopeFactory.CreateDMLGenerator(sqlUpdate);
          _exactTargetDMLBulk = ExactTargetRequestBuilder.BuildDmlRequest(_meta, sqlUpdate, generator, true);
          _dmlBulkValues = new RowSource(generator, _paramNames);
          break;

        case LoaderMode.Delete:
          SqlDelete sqlDelete = new SqlDelete();
          sqlDelete.Table = new SqlTable(TableName);
          // Delete sends only key values; other mapped values have no parameter name, so
          // RowSource.Advance skips them.
          sqlDelete.Where = GenerateWhereClause();

          generator = SqlScopeFactory.CreateDMLGenerator(sqlDelete);
          _exactTargetDMLBulk = ExactTargetRequestBuilder.BuildDmlRequest(_meta, sqlDelete, generator, true);
          _dmlBulkValues = new RowSource(generator, _paramNames);
          break;
        default:
          throw new InvalidOperationException(String.Format("Unsupported loader mode '{0}'", Mode));
      }

      _results = new List<LoadResult>();
      _isOpen = true;
      _isActive = true;
    }

    public override void SetValue(int index, object value)
    {
      AssertIsOpen();
      if (index < 0 || (index >= Mappings.Count))
        throw new System.IndexOutOfRangeException(string.Format(ResourceMessages.GetString("DbLoader_ColunmWithIndexDoesNotExist"), index.ToString()));

      // Only key indexes reject null, so in Insert mode any value may be null.
      if (_keys.Contains(index) && value == null)
        throw new InvalidOperationException(String.Format("{0} field cannot be null.", _meta.Fields.Single(f => f.Primary)));

      _values[index] = value;
    }

    public override void AddRow()
    {
      AssertIsOpen();

      // Each row is added once under its running row number, whatever its key values are.
      _rowValues.Add(_itemsCount, _values);

      _itemsCount++;
      // With BatchSize 200, the 200th buffered row triggers the send and the count restarts at
      // zero.
      if (_itemsCount >= BatchSize)
        Flush();

      // A new array is needed because the buffer holds the previous one by reference; values not
      // set for the next row stay null.
      _values = new object[_parameters.Length];
    }

    public override void Close()
    {
      if (!_isOpen)
        return;
      // Cleared before flushing, so the loader counts as closed even when the flush fails.
      _isOpen = false;
      try
      {
        if (_rowValues.Count > 0)
          Flush();

        // _results holds every batch since Prepare, so failures from earlier flushes are reported
        // here too.
        LoadResult[] errors = _results.Where(r => !r.Success).ToArray();
        if (errors.Length > 0)
          throw new StoredProcedureCommand(_results.Count - errors.Length, errors);
      }
      catch (Exception ex)
      {
        // The failure summary passes through unchanged; any other exception is wrapped with the
        // resource message and kept as the inner exception.
        if (ex is StoredProcedureCommand)
          throw;
        throw new Exception(ResourceMessages.GetString("SqlShimLoader_CloseFailed"), ex);
      }
    }

    /// <summary>
    /// Builds one equality per key, column = p_Name, chained left-deep with AND: keys K1, K2 and K3
    /// give ((K1 AND K2) AND K3). Returns null with no keys, which Prepare rules out for Update and
    /// Delete.
    /// </summary>
    private SqlBinary GenerateWhereClause()
    {
      SqlBinary bin = null;
      foreach (int key in _keys)
      {
        SqlBinary binary = new SqlBinary(BinaryOperation.Equals);
        SqlColumn column = new SqlColumn();
        column.Name = _parameters[key].Name;
        column.TableName = _parameters[key].ParentField.Name;
        binary.Left = column;

        SqlParameter param =
          new SqlParameter(String.Format("p_{0}", _parameters[key].Name), ColumnMapper.ConvertToDbExpressionDataType(_parameters[key].DataType));
        binary.Right = param;
        _paramNames.Add(key, param.Name);

        if (bin == null)
          bin = binary;
        else
        {
          var joinBin = new SqlBinary(BinaryOperation.And);
          joinBin.Left = bin;
          joinBin.Right = binary;
          bin = joinBin;
        }
      }

      return bin;
    }

    private void Flush()
    {
      _dmlBulkValues.SetRows(_rowValues);

      var batchResults = _cmd.ExecuteBatched((IRequestContext)_meta, _exactTargetDMLBulk, _dmlBulkValues);

      foreach (var result in batchResults)
      {

        LoadResult r = default(LoadResult);

        if (result.Success)
        {
          // A single id is stored as itself; several are stored as the whole collection, so ID may
          // hold either form.
          if (result.Ids.Length == 1)
            r.ID = result.Ids.First();
          else
            r.ID = result.Ids;

          r.Success = true;
        }
        else
        {
          r.ErrorDescription = result.Error;
          r.Success = false;
        }

        _results.Add(r);
      }

      // Clearing the buffer and resetting the count lets keys restart at 0 in the next batch
      // without duplicate-key errors.
      _rowValues.Clear();
      _itemsCount = 0;
    }

    /// <summary>
    /// Parameter buffer that writes one buffered row at a time into the generated statement's
    /// parameters.
    /// </summary>
    internal sealed class RowSource : RowBuffer, IReadOnlyParameterCollection, IParameterCollection, IEnumerable<IParameter>, IEnumerable
    {
      private Dictionary<object, object[]> _rows;
      private IEnumerator<KeyValuePair<object, object[]>> _enumerator;
      private Dictionary<int, string> _paramNames;
      private int _position;

      internal RowSource(IParameterCollection parameters, Dictionary<int, string> paramNames)
      {
        _position = 0;
        _paramNames = paramNames;
        // Copies the generator's parameters into this buffer so GetParameter can find them by the
        // names in _paramNames.
        ColumnMapper.CopyParameters(parameters, this);
      }

      /// <summary>
      /// Keeps the dictionary and restarts enumeration; Flush calls this before every execution,
      /// and the dictionary is cleared afterwards.
      /// </summary>
      public void SetRows(Dictionary<object, object[]> rows)
      {
        _rows = rows;
        _position = 0;
        _enumerator = rows.GetEnumerator();
      }

      /// <summary>
      /// Moves to the next buffered row and writes each value whose index has a parameter name;
      /// returns false when no rows remain. _position counts the rows read since SetRows.
      /// </summary>
      public bool Advance()
      {
        if (_enumerator.MoveNext())
        {
          object[] values = _enumerator.Current.Value;
          for (int i = 0; i < values.Length; i++)
            if (_paramNames.ContainsKey(i))
              GetParameter(_paramNames[i]).SetValue(values[i]);
          _position++;
          return true;
        }
        return false;
      }
    }
  }
}
