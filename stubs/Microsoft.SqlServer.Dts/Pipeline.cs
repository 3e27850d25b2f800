// Stand-in for Microsoft.SqlServer.PipelineHost (namespace Microsoft.SqlServer.Dts.Pipeline): the base class of
// managed data flow components, the row buffer that passes through them, and the attribute that registers a
// component. The buffer keeps its rows in memory. Only the members the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline
{
  public enum ComponentType { SourceAdapter, DestinationAdapter, Transform }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class DtsPipelineComponentAttribute : Attribute
  {
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public ComponentType ComponentType { get; set; }
    public string IconResource { get; set; }
    public string UITypeName { get; set; }
    public int CurrentVersion { get; set; }
    public Type LocalizationType { get; set; }
    public bool NoEditor { get; set; }
  }

  /// <summary>A failure that a component reports to the data flow engine with an HRESULT.</summary>
  public class PipelineComponentHResultException : Exception
  {
    public PipelineComponentHResultException(int hResult)
      : base("The component failed (0x" + hResult.ToString("X8") + ").")
    {
      HResult = hResult;
    }

    public PipelineComponentHResultException(string message, int hResult)
      : base(message)
    {
      HResult = hResult;
    }
  }

  /// <summary>Describes one column of a buffer.</summary>
  public class BufferColumn
  {
    public DataType DataType { get; set; }
    public int MaxLength { get; set; }
    public int Precision { get; set; }
    public int Scale { get; set; }
    public int CodePage { get; set; }
    public int LineageID { get; set; }
  }

  /// <summary>The value of a long (text or binary) buffer column, read in pieces.</summary>
  public class BlobColumn
  {
    private readonly List<byte> data = new List<byte>();

    public BlobColumn(BufferColumn columnInfo)
    {
      ColumnInfo = columnInfo;
    }

    public BufferColumn ColumnInfo { get; }
    public uint Length => (uint)data.Count;
    public bool IsNull { get; private set; } = true;

    public byte[] GetBlobData(int offset, int count) => data.Skip(offset).Take(count).ToArray();

    public void AddBlobData(byte[] value)
    {
      if (value == null)
        return;
      data.AddRange(value);
      IsNull = false;
    }

    public void SetNull()
    {
      data.Clear();
      IsNull = true;
    }
  }

  /// <summary>
  /// Rows of data that flow between components. A source adds rows (AddRow) and closes the rowset
  /// (SetEndOfRowset); a transform or destination walks them (NextRow) and may send the current row to an
  /// output (DirectRow, DirectErrorRow). Long columns hold a BlobColumn.
  /// </summary>
  public class PipelineBuffer
  {
    private readonly BufferColumn[] columns;
    private readonly List<object[]> rows = new List<object[]>();
    private readonly Dictionary<int, int> directedTo = new Dictionary<int, int>();
    private readonly Dictionary<int, KeyValuePair<int, int>> errors = new Dictionary<int, KeyValuePair<int, int>>();

    public PipelineBuffer(BufferColumn[] columns)
    {
      this.columns = columns ?? new BufferColumn[0];
      CurrentRow = -1;
    }

    public int ColumnCount => columns.Length;
    public int RowCount => rows.Count;
    public int CurrentRow { get; set; }
    public bool EndOfRowset { get; private set; }

    public BufferColumn GetColumnInfo(int columnIndex) => columns[columnIndex];

    private static bool IsBlob(DataType type) => type == DataType.DT_TEXT || type == DataType.DT_NTEXT || type == DataType.DT_IMAGE;

    private object[] Row
    {
      get
      {
        if (CurrentRow < 0 || CurrentRow >= rows.Count)
          throw new InvalidOperationException("The buffer has no current row.");
        return rows[CurrentRow];
      }
    }

    public object this[int columnIndex]
    {
      get
      {
        object value = Row[columnIndex];
        return value is BlobColumn blob && blob.IsNull ? null : value;
      }
      set
      {
        if (IsBlob(columns[columnIndex].DataType) && !(value is BlobColumn))
        {
          BlobColumn blob = new BlobColumn(columns[columnIndex]);
          if (value is byte[] bytes)
            blob.AddBlobData(bytes);
          else if (value != null)
            blob.AddBlobData(columns[columnIndex].DataType == DataType.DT_TEXT
              ? System.Text.Encoding.GetEncoding(columns[columnIndex].CodePage == 0 ? 1252 : columns[columnIndex].CodePage).GetBytes(value.ToString())
              : System.Text.Encoding.Unicode.GetBytes(value.ToString()));
          value = blob;
        }
        Row[columnIndex] = value;
      }
    }

    /// <summary>Appends an empty row and makes it current.</summary>
    public void AddRow()
    {
      object[] row = new object[columns.Length];
      for (int i = 0; i < columns.Length; i++)
        if (IsBlob(columns[i].DataType))
          row[i] = new BlobColumn(columns[i]);
      rows.Add(row);
      CurrentRow = rows.Count - 1;
    }

    /// <summary>Moves to the next row; false past the last one.</summary>
    public bool NextRow()
    {
      if (CurrentRow + 1 >= rows.Count)
      {
        CurrentRow = rows.Count;
        return false;
      }
      CurrentRow++;
      return true;
    }

    public void SetEndOfRowset() => EndOfRowset = true;

    public bool IsNull(int columnIndex) => this[columnIndex] == null;
    public void SetNull(int columnIndex)
    {
      if (Row[columnIndex] is BlobColumn blob)
        blob.SetNull();
      else
        Row[columnIndex] = null;
    }

    public void SetString(int columnIndex, string value) => this[columnIndex] = value;
    public void SetBoolean(int columnIndex, bool value) => this[columnIndex] = value;
    public void SetByte(int columnIndex, byte value) => this[columnIndex] = value;
    public void SetSByte(int columnIndex, sbyte value) => this[columnIndex] = value;
    public void SetInt16(int columnIndex, short value) => this[columnIndex] = value;
    public void SetUInt16(int columnIndex, ushort value) => this[columnIndex] = value;
    public void SetInt32(int columnIndex, int value) => this[columnIndex] = value;
    public void SetUInt32(int columnIndex, uint value) => this[columnIndex] = value;
    public void SetInt64(int columnIndex, long value) => this[columnIndex] = value;
    public void SetUInt64(int columnIndex, ulong value) => this[columnIndex] = value;
    public void SetSingle(int columnIndex, float value) => this[columnIndex] = value;
    public void SetDouble(int columnIndex, double value) => this[columnIndex] = value;
    public void SetDecimal(int columnIndex, decimal value) => this[columnIndex] = value;
    public void SetDateTime(int columnIndex, DateTime value) => this[columnIndex] = value;
    public void SetDate(int columnIndex, DateTime value) => this[columnIndex] = value.Date;
    public void SetTime(int columnIndex, TimeSpan value) => this[columnIndex] = value;
    public void SetDateTimeOffset(int columnIndex, DateTimeOffset value) => this[columnIndex] = value;
    public void SetGuid(int columnIndex, Guid value) => this[columnIndex] = value;
    public void SetBytes(int columnIndex, byte[] value) => this[columnIndex] = value;

    public void AddBlobData(int columnIndex, byte[] value)
    {
      if (!(Row[columnIndex] is BlobColumn blob))
        Row[columnIndex] = blob = new BlobColumn(columns[columnIndex]);
      blob.AddBlobData(value);
    }

    /// <summary>Sends the current row to the output with this id.</summary>
    public void DirectRow(int outputID) => directedTo[CurrentRow] = outputID;

    /// <summary>Sends the current row to the error output with the error code and the failing column.</summary>
    public void DirectErrorRow(int outputID, int errorCode, int errorColumn)
    {
      directedTo[CurrentRow] = outputID;
      errors[CurrentRow] = new KeyValuePair<int, int>(errorCode, errorColumn);
    }

    /// <summary>The output the row was sent to, or -1.</summary>
    public int GetRowOutput(int row) => directedTo.TryGetValue(row, out int output) ? output : -1;
  }

  /// <summary>
  /// Base class of managed data flow components. The host sets ComponentMetaData (and for a run
  /// BufferManager and VariableDispenser) and calls the virtual members at design time and at run time.
  /// </summary>
  public class PipelineComponent
  {
    public IDTSComponentMetaData100 ComponentMetaData { get; set; }
    public IDTSBufferManager100 BufferManager { get; set; }
    public IDTSVariableDispenser100 VariableDispenser { get; set; }

    public virtual void Initialize()
    {
    }

    /// <summary>Sets up a new component: one input and one output, no custom property.</summary>
    public virtual void ProvideComponentProperties()
    {
      RemoveAllInputsOutputsAndCustomProperties();
      ComponentMetaData.InputCollection.New().Name = "Input";
      ComponentMetaData.OutputCollection.New().Name = "Output";
    }

    /// <summary>Checks that each input column still names an upstream column.</summary>
    public virtual DTSValidationStatus Validate()
    {
      foreach (IDTSInput100 input in ComponentMetaData.InputCollection)
      {
        IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
        foreach (IDTSInputColumn100 column in input.InputColumnCollection)
        {
          bool found = false;
          foreach (IDTSVirtualInputColumn100 v in virtualInput.VirtualInputColumnCollection)
            if (v.LineageID == column.LineageID)
              found = true;
          if (!found && input.IsAttached)
            return DTSValidationStatus.VS_NEEDSNEWMETADATA;
        }
      }
      return DTSValidationStatus.VS_ISVALID;
    }

    public virtual void ReinitializeMetaData()
    {
    }

    public virtual void PerformUpgrade(int pipelineVersion)
    {
    }

    public virtual void AcquireConnections(object transaction)
    {
    }

    public virtual void ReleaseConnections()
    {
    }

    public virtual void PreExecute()
    {
    }

    public virtual void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
    {
    }

    public virtual void ProcessInput(int inputID, PipelineBuffer buffer)
    {
    }

    public virtual void PostExecute()
    {
    }

    public virtual IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
    {
      int index = IndexOf(ComponentMetaData.InputCollection, inputID);
      return ComponentMetaData.InputCollection.NewAt(insertPlacement == DTSInsertPlacement.IP_AFTER ? index + 1 : Math.Max(index, 0));
    }

    public virtual IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
    {
      int index = IndexOf(ComponentMetaData.OutputCollection, outputID);
      return ComponentMetaData.OutputCollection.NewAt(insertPlacement == DTSInsertPlacement.IP_AFTER ? index + 1 : Math.Max(index, 0));
    }

    public virtual void DeleteInput(int inputID) => ComponentMetaData.InputCollection.RemoveObjectByID(inputID);

    public virtual void DeleteOutput(int outputID) => ComponentMetaData.OutputCollection.RemoveObjectByID(outputID);

    public virtual IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
    {
      IDTSOutputColumn100 column = ComponentMetaData.OutputCollection.FindObjectByID(outputID).OutputColumnCollection.NewAt(outputColumnIndex);
      column.Name = name;
      column.Description = description;
      return column;
    }

    public virtual void DeleteOutputColumn(int outputID, int outputColumnID) =>
      ComponentMetaData.OutputCollection.FindObjectByID(outputID).OutputColumnCollection.RemoveObjectByID(outputColumnID);

    public virtual void SetOutputColumnDataTypeProperties(int iOutputID, int iOutputColumnID, DataType eDataType, int iLength, int iPrecision, int iScale, int iCodePage) =>
      ComponentMetaData.OutputCollection.FindObjectByID(iOutputID).OutputColumnCollection.FindObjectByID(iOutputColumnID).SetDataTypeProperties(eDataType, iLength, iPrecision, iScale, iCodePage);

    /// <summary>Adds (read only, read write) or removes (don't use) the input column for an upstream column.</summary>
    public virtual IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType)
    {
      IDTSInputColumnCollection100 columns = ComponentMetaData.InputCollection.FindObjectByID(inputID).InputColumnCollection;
      IDTSInputColumn100 column = columns.GetInputColumnByLineageID(lineageID);
      if (usageType == DTSUsageType.UT_DONTUSE)
      {
        if (column != null)
          columns.RemoveObjectByID(column.ID);
        return null;
      }
      if (column == null)
      {
        IDTSVirtualInputColumn100 source = virtualInput.VirtualInputColumnCollection.GetVirtualInputColumnByLineageID(lineageID);
        InputColumn100 created = (InputColumn100)columns.New();
        created.Name = source.Name;
        created.LineageID = lineageID;
        created.SetDataTypeProperties(source.DataType, source.Length, source.Precision, source.Scale, source.CodePage);
        column = created;
      }
      column.UsageType = usageType;
      return column;
    }

    public virtual IDTSCustomProperty100 SetComponentProperty(string propertyName, object propertyValue)
    {
      IDTSCustomProperty100 property = ComponentMetaData.CustomPropertyCollection[propertyName];
      property.Value = propertyValue;
      return property;
    }

    public virtual IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue)
    {
      IDTSOutputColumn100 column = ComponentMetaData.OutputCollection.FindObjectByID(outputID).OutputColumnCollection.FindObjectByID(outputColumnID);
      IDTSCustomProperty100 property = column.CustomPropertyCollection[propertyName];
      property.Value = propertyValue;
      return property;
    }

    public virtual IDTSCustomProperty100 SetInputColumnProperty(int inputID, int inputColumnID, string propertyName, object propertyValue)
    {
      IDTSInputColumn100 column = ComponentMetaData.InputCollection.FindObjectByID(inputID).InputColumnCollection.FindObjectByID(inputColumnID);
      IDTSCustomProperty100 property = column.CustomPropertyCollection[propertyName];
      property.Value = propertyValue;
      return property;
    }

    public void RemoveAllInputsOutputsAndCustomProperties()
    {
      ComponentMetaData.InputCollection.RemoveAll();
      ComponentMetaData.OutputCollection.RemoveAll();
      ComponentMetaData.CustomPropertyCollection.RemoveAll();
    }

    private static int IndexOf(System.Collections.IEnumerable items, int id)
    {
      int i = 0;
      foreach (IDTSObject100 item in items)
      {
        if (item.ID == id)
          return i;
        i++;
      }
      return -1;
    }

    /// <summary>Buffer types that have no managed type of their own are widened to one that has: unsigned
    /// and one-byte types to the next signed type, currency and numeric to decimal, the date and time types to
    /// DT_DBTIMESTAMP. isChanged tells whether the type was changed.</summary>
    public static DataType ConvertBufferDataTypeToFitManaged(DataType dataType, ref bool isChanged)
    {
      DataType result;
      switch (dataType)
      {
        case DataType.DT_DECIMAL:
        case DataType.DT_CY:
        case DataType.DT_NUMERIC:
          result = DataType.DT_NUMERIC;
          break;
        case DataType.DT_DATE:
        case DataType.DT_DBDATE:
        case DataType.DT_DBTIMESTAMP2:
          result = DataType.DT_DBTIMESTAMP;
          break;
        case DataType.DT_UI1:
        case DataType.DT_I1:
          result = DataType.DT_I2;
          break;
        case DataType.DT_UI2:
          result = DataType.DT_I4;
          break;
        case DataType.DT_UI4:
          result = DataType.DT_I8;
          break;
        case DataType.DT_UI8:
          result = DataType.DT_NUMERIC;
          break;
        default:
          result = dataType;
          break;
      }
      isChanged = result != dataType;
      return result;
    }

    /// <summary>The managed type that holds a value of the buffer type.</summary>
    public static Type BufferTypeToDataRecordType(DataType type)
    {
      switch (type)
      {
        case DataType.DT_BOOL: return typeof(bool);
        case DataType.DT_I1: return typeof(sbyte);
        case DataType.DT_UI1: return typeof(byte);
        case DataType.DT_I2: return typeof(short);
        case DataType.DT_UI2: return typeof(ushort);
        case DataType.DT_I4: return typeof(int);
        case DataType.DT_UI4: return typeof(uint);
        case DataType.DT_I8: return typeof(long);
        case DataType.DT_UI8: return typeof(ulong);
        case DataType.DT_R4: return typeof(float);
        case DataType.DT_R8: return typeof(double);
        case DataType.DT_CY:
        case DataType.DT_DECIMAL:
        case DataType.DT_NUMERIC: return typeof(decimal);
        case DataType.DT_DATE:
        case DataType.DT_DBDATE:
        case DataType.DT_DBTIMESTAMP:
        case DataType.DT_DBTIMESTAMP2: return typeof(DateTime);
        case DataType.DT_DBTIME:
        case DataType.DT_DBTIME2: return typeof(TimeSpan);
        case DataType.DT_DBTIMESTAMPOFFSET: return typeof(DateTimeOffset);
        case DataType.DT_GUID: return typeof(Guid);
        case DataType.DT_BYTES:
        case DataType.DT_IMAGE: return typeof(byte[]);
        case DataType.DT_STR:
        case DataType.DT_WSTR:
        case DataType.DT_TEXT:
        case DataType.DT_NTEXT: return typeof(string);
        default: return typeof(object);
      }
    }
  }
}
