/*
 * Loads rows into an Oracle table through the OCI direct-path interface. PrepareLoad describes the
 * schema, object, optional sub-name and every column (type code, size, precision, scale, charset,
 * date format) on a direct-path context, recursing into object types through function contexts,
 * then prepares the context and allocates the column array, the stream and a pinned byte buffer of
 * rowCapacity times rowSize. The Set*Value methods convert each value to its column's type and
 * hand OCI a pointer into that buffer, or into a NativeBuffer when the value is larger than its
 * slot, for the current row. FlushPending advances the row and streams the array when it is full;
 * Commit streams what remains and calls Abort, which finishes the load, frees the handles and the
 * pin, and re-enables constraints. BindConnection must run first because it sets the client and
 * the environment and error handles that every later call uses.
 */
namespace Devart.Data.Oracle
{
  using System;
  using System.Data;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  using Devart;
  using Devart.Common;
  using Devart.Data;

  /// <summary>
  /// Direct-path load strategy: describes target columns on an OCI direct-path context, copies each
  /// row's values into a pinned managed buffer, and streams full batches to the server. Instances
  /// are single-use between PrepareLoad and Abort; the native handles are released only in
  /// Abort.
  /// </summary>
  internal class OracleDirectPathLoader : ILoaderStrategy
  {
    /// <summary>
    /// Row and column of the last conversion or load failure, set by LoadRows and passed to
    /// LoadErrorEventArgs; -1 until a failure happens.
    /// </summary>
    private int errorRow = -1;
    private int errorColumn = -1;
    /// <summary>
    /// Number of rows the OCI column array holds, read back after OCIDirPathPrepare; it also sizes
    /// the managed buffer, so every row index passed to SetColumnEntry must stay below it.
    /// </summary>
    private int rowCapacity;
    /// <summary>
    /// Rows of the current batch already converted and loaded; LoadRows and Commit keep going until
    /// it equals rowCount.
    /// </summary>
    private int streamedRows;
    /// <summary>
    /// Number of rows in the batch being streamed, copied from currentRow when the array fills or
    /// at Commit.
    /// </summary>
    private int rowCount;
    /// <summary>
    /// Zero-based row that the Set*Value methods are filling; FlushPending moves it on and LoadRows
    /// or ResetArrays sets it back to 0.
    /// </summary>
    private int currentRow;
    /// <summary>
    /// Bytes per row in buffer: the sum of every column's data size, where an object column adds
    /// its attributes' RowSize instead of a pointer size.
    /// </summary>
    private int rowSize;
    /// <summary>
    /// Managed row storage, rowCapacity rows of rowSize bytes, whose element addresses are handed
    /// to OCI.
    /// </summary>
    private byte[] buffer;
    private OciClient client;
    private HandleRef environmentHandle;
    private HandleRef errorHandle;
    private HandleRef contextHandle;
    private HandleRef streamHandle;
    /// <summary>
    /// Pins buffer from PrepareLoad until Abort so the addresses given to OCI stay valid.
    /// </summary>
    private GCHandle bufferHandle;
    /// <summary>
    /// True only once PrepareLoad has finished every step; Abort and ResetArrays do nothing while
    /// it is false.
    /// </summary>
    private bool prepared;
    /// <summary>
    /// Created on first use for values longer than their column's maxSize; cleared with the arrays
    /// and disposed in Abort.
    /// </summary>
    private NativeBuffer nativeBuffer;

    /// <summary>
    /// All state is filled in later by BindConnection and PrepareLoad.
    /// </summary>
    public OracleDirectPathLoader(OracleDbLoader loader, EventHandlerList events) : base(loader, events)
    {
    }

    #region Private Methods

    /// <summary>
    /// Builds the whole direct-path setup in a fixed order: names and column attributes must be set
    /// before OCIDirPathPrepare, and the column array, stream and row capacity exist only after it.
    /// BindConnection must have run, because client, environmentHandle and errorHandle are used
    /// from the first OCI call.
    /// </summary>
    public override void PrepareLoad()
    {
      // The override only disables constraints when the loader has a non-empty table name.
      DisableConstraints();

      StartLoading();
      string objectName = null;
      string schemaName = null;
      // The qualified name is split at its first dot: "SALES.ORDERS" gives schema "SALES" and
      // object "ORDERS"; with no dot the connection's default schema is used and the whole string
      // is the object name.
      int dotIndex = GetQualifiedTableName().IndexOf('.');
      if (dotIndex != -1)
      {
        schemaName = GetQualifiedTableName().Substring(0, dotIndex);
        objectName = GetQualifiedTableName().Substring(dotIndex + 1);
      }
      else
      {
        schemaName = GetConnection().GetDefaultSchema();
        objectName = GetQualifiedTableName();
      }

      IntPtr contextPtr;
      // The context is allocated under the environment handle; it is freed below if prepare fails,
      // otherwise only in Abort.
      Check(client.GetApi().OCIHandleAlloc(environmentHandle, out contextPtr, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX, 0, new IntPtr()));
      contextHandle = new HandleRef(this, contextPtr);

      // The metadata encoding turns every name and format string sent below into bytes.
      System.Text.Encoding encoding = client.GetMetadataEncoding();
      int charsetId;
      // Picked once from the environment's Unicode mode and applied only to the columns chosen by
      // the test further down.
      if (client.IsUnicodeEnvironment())
        charsetId = 871;
      else
        charsetId = 1;
      byte[] schemaBytes = encoding.GetBytes(schemaName);
      byte[] nameBytes = encoding.GetBytes(objectName);

      Check(client.GetApi().OCIAttrSet(contextHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX, schemaBytes, schemaBytes.Length, OciAttributeTypes.OCI_ATTR_SCHEMA_NAME, errorHandle));
      Check(client.GetApi().OCIAttrSet(contextHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX, nameBytes, nameBytes.Length, OciAttributeTypes.OCI_ATTR_NAME, errorHandle));

      byte[] partitionBytes;
      // A non-empty table name from the loader is also sent as the sub-name of the target, and the
      // same test decides whether DisableConstraints and EnableConstraints run.
      if (!string.IsNullOrEmpty(GetLoader().GetTableName()))
      {
        partitionBytes = encoding.GetBytes(GetLoader().GetTableName());
        Check(client.GetApi().OCIAttrSet(contextHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX, partitionBytes, partitionBytes.Length, OciAttributeTypes.OCI_ATTR_SUB_NAME, errorHandle));
      }

      // The column count has to be set before OCI_ATTR_LIST_COLUMNS is read, because that list
      // holds one parameter per counted column.
      int columnCount = GetColumns().Count;
      Check(client.GetApi().OCIAttrSet(contextHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX, ref columnCount, 0, OciAttributeTypes.OCI_ATTR_NUM_COLS, errorHandle));

      IntPtr listPtr;
      IntPtr listSize;
      Check(client.GetApi().OCIAttrGet(contextHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX, out listPtr, out listSize, OciAttributeTypes.OCI_ATTR_LIST_COLUMNS, errorHandle));
      HandleRef columnList = new HandleRef(this, listPtr);

      IntPtr paramType;
      IntPtr paramTypeSize;
      Check(client.GetApi().OCIAttrGet(columnList, OciHandleTypes.OCI_DTYPE_PARAM, out paramType, out paramTypeSize, OciAttributeTypes.OCI_ATTR_PTYPE, errorHandle));
      // Columns are described in collection order; OCIParamGet positions are 1-based, hence index
      // + 1.
      for (int index = 0; index < GetColumns().Count; index++)
      {
        IntPtr paramPtr;
        Check(client.GetApi().OCIParamGet(columnList, OciHandleTypes.OCI_DTYPE_PARAM, errorHandle, out paramPtr, (uint) (index + 1)));
        HandleRef param = new HandleRef(this, paramPtr);

        try
        {
          // The column name is normalized before encoding so it matches how the server stores the
          // identifier.
          byte[] columnNameBytes = encoding.GetBytes(OracleIdentifierUtils.NormalizeName(GetColumns().GetColumn(index).Name));
          Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, columnNameBytes, columnNameBytes.Length, OciAttributeTypes.OCI_ATTR_NAME, errorHandle));

          int dataType = 0;
          int dataSize = 0;
          // Maps each column type to the type code and byte size sent to OCI: character, LOB and
          // raw columns take their declared Size, fixed numeric and date types a fixed width,
          // object columns a pointer, and timestamps and intervals the same type code as character
          // columns with a 100-byte slot. Any other type throws, matching IsSupportedType.
          switch (GetColumns().GetColumn(index).DbType)
          {
            case OracleDbType.Char:
            case OracleDbType.Clob:
            case OracleDbType.VarChar:
              dataType = 1;
              dataSize = GetColumns().GetColumn(index).Size;
              break;
            case OracleDbType.Integer:
              dataType = 3;
              dataSize = 4;
              break;
            case OracleDbType.Double:
              dataType = 4;
              dataSize = 8;
              break;
            case OracleDbType.Date:
              dataType = 12;
              dataSize = 7;
              break;
            case OracleDbType.Number:
              dataType = 2;
              dataSize = 21;
              break;
            case OracleDbType.Object:
              dataType = 108;
              dataSize = IntPtr.Size;
              break;
            case OracleDbType.Blob:
            case OracleDbType.Raw:
              dataType = 23;
              dataSize = GetColumns().GetColumn(index).Size;
              break;
            case OracleDbType.IntervalDS:
            case OracleDbType.IntervalYM:
            case OracleDbType.TimeStamp:
            case OracleDbType.TimeStampLTZ:
            case OracleDbType.TimeStampTZ:
              dataType = 1;
              dataSize = 100;
              break;
            default:
              throw new System.InvalidOperationException(ResourceLookup.GetString("DataTypeDoesNotSupportedByOracleLoader"));
          }
          Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, ref dataType, 0, OciAttributeTypes.OCI_ATTR_DATA_TYPE, errorHandle));
          Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, ref dataSize, 0, OciAttributeTypes.OCI_ATTR_DATA_SIZE, errorHandle));

          // Precision and scale are only sent when positive, so 0 leaves OCI's own setting in
          // place.
          int precision = GetColumns().GetColumn(index).Precision;
          if (precision > 0)
            Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, ref precision, 0, OciAttributeTypes.OCI_ATTR_PRECISION, errorHandle));

          int columnScale = GetColumns().GetColumn(index).Scale;
          if (columnScale > 0)
            Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, ref columnScale, 0, OciAttributeTypes.OCI_ATTR_SCALE, errorHandle));

          // The charset id goes to any column with a positive scale, and to Char and VarChar
          // columns when the connection is Unicode.
          if (columnScale > 0 || ((GetColumns().GetColumn(index).DbType == OracleDbType.VarChar || GetColumns().GetColumn(index).DbType == OracleDbType.Char) && GetConnection().IsUnicode()))
            Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, ref charsetId, 0, OciAttributeTypes.OCI_ATTR_CHARSET_ID, errorHandle));

          // A non-empty SourceColumn is sent as the column's date format; SetTimeStampValue and
          // SetValue read the same text as a format.
          if (GetColumns().GetColumn(index).SourceColumn != String.Empty)
          {
            byte[] formatBytes = encoding.GetBytes(GetColumns().GetColumn(index).SourceColumn);
            Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, formatBytes, formatBytes.Length, OciAttributeTypes.OCI_ATTR_DATEFORMAT, errorHandle));
          }

          // The column's scale field is overwritten with its byte offset in a row, which is
          // rowSize so far. For a Number then an Integer column: first offset 0, rowSize 21;
          // second offset 21, rowSize 25.
          GetColumns().GetColumn(index).scale = rowSize;
          // An object column's attributes are laid out consecutively from the column's own offset,
          // so Offset is set before DescribeObjectColumns reads it, and the row grows by the
          // attributes' total size.
          if (dataType == 108)
          {
            LoaderColumnCollection attributes = GetColumns().GetColumn(index).ColumnMetadata;
            attributes.Offset = GetColumns().GetColumn(index).scale;
            string typeName = attributes.GetTypeName();
            if (typeName == null)
              throw new ArgumentException(ResourceLookup.GetString("ObjectTypeNameMustBeSpecified"));
            OracleTypeInfo typeInfo = OracleTypeInfo.Describe(typeName, GetConnection());
            DescribeObjectColumns(contextPtr, attributes, typeInfo);
            // The function context built for the object type is attached to the column parameter
            // so OCI knows how to assemble the object.
            Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, attributes.FunctionContext, 0, OciAttributeTypes.OCI_ATTR_DIRPATH_FN_CTX, errorHandle));
            this.rowSize += attributes.RowSize;
          }
          else
            this.rowSize += dataSize;
        }
        finally
        {
          // The descriptor is freed in finally so an unsupported type or a missing type name still
          // releases it.
          Check(client.GetApi().OCIDescriptorFree(param, OciHandleTypes.OCI_DTYPE_PARAM));
        }
      }

      // Without a positive batch size OCI gets the default buffer size; with batch size 100 and
      // rowSize 25 it gets 2500 bytes.
      int bufferSize = GetDefaultBufferSize();
      if (GetBatchSize() > 0)
        bufferSize = GetBatchSize() * rowSize;

      Check(client.GetApi().OCIAttrSet(contextHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX, ref bufferSize, 0, OciAttributeTypes.OCI_ATTR_BUF_SIZE, errorHandle));

      // If preparation fails, the context is freed here because prepared is still false and
      // Abort would skip it.
      try
      {
        Check(client.GetApi().OCIDirPathPrepare(contextHandle, GetConnection().GetServiceContext(), errorHandle));
      }
      catch
      {
        Check(client.GetApi().OCIHandleFree(contextHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX));
        // The field is cleared so nothing later refers to the freed context.
        contextHandle = new HandleRef(null, IntPtr.Zero);
        throw;
      }

      IntPtr columnArrayPtr;
      // The column array and the stream can only be allocated from a prepared context; the array
      // is stored on the column collection so every SetColumnEntry call reaches it.
      Check(client.GetApi().OCIHandleAlloc(contextHandle, out columnArrayPtr, OciHandleTypes.OCI_HTYPE_DIRPATH_COLUMN_ARRAY, 0, new IntPtr()));
      GetColumns().ColumnArray = new HandleRef(this, columnArrayPtr);

      IntPtr streamPtr;
      Check(client.GetApi().OCIHandleAlloc(contextHandle, out streamPtr, OciHandleTypes.OCI_HTYPE_DIRPATH_STREAM, 0, new IntPtr()));
      streamHandle = new HandleRef(this, streamPtr);

      IntPtr rowsPtr;
      IntPtr rowsSize;
      Check(client.GetApi().OCIAttrGet(GetColumns().ColumnArray, OciHandleTypes.OCI_HTYPE_DIRPATH_COLUMN_ARRAY, out rowsPtr, out rowsSize, OciAttributeTypes.OCI_ATTR_NUM_ROWS, errorHandle));
      // OCI decides how many rows the column array holds; that count limits each batch in
      // FlushPending.
      rowCapacity = (int) rowsPtr;

      // Function column arrays for object columns are allocated here, after prepare, under the
      // function contexts set up while describing.
      for (int index = 0; index < GetColumns().Count; index++)
      {
        ColumnDefinition column = GetColumns().GetColumn(index);
        if (column.DbType == OracleDbType.Object)
          AllocateObjectArrays(column.ColumnMetadata, column.ColumnMetadata.GetTypeInfo(GetConnection()));
      }

      // The buffer is pinned for the whole load because OCI receives raw addresses into it. It is
      // unpinned in Abort.
      buffer = new byte[rowCapacity * rowSize];
      bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);

      AllocateRows(rowCapacity);
      ResetArrays();
      // Set last, so Abort and ResetArrays act only on a fully prepared load.
      prepared = true;
    }

    /// <summary>
    /// Describes one object type for direct-path loading: allocates a function context under
    /// parentHandle, names the type, sets one parameter per attribute with fixed sizes, rebuilds
    /// attributes with consecutive offsets starting at attributes.Offset, recurses into nested
    /// object attributes and stores the total in RowSize.
    /// </summary>
    private void DescribeObjectColumns(IntPtr parentHandle, LoaderColumnCollection attributes, OracleTypeInfo typeInfo)
    {
      IntPtr functionContextPtr;
      Check(client.GetApi().OCIHandleAlloc(parentHandle, out functionContextPtr, OciHandleTypes.OCI_HTYPE_DIRPATH_FN_CTX, 0, new IntPtr()));
      HandleRef functionContext = new HandleRef(this, functionContextPtr);

      // Saved on the collection so the caller can attach it to the column parameter and
      // AllocateObjectArrays can allocate under it.
      attributes.FunctionContext = functionContextPtr;
      string typeName = attributes.GetTypeName();
      // The type name and expression type 1 are only set when IntParser.IsEmpty does not report
      // the name as empty.
      if (!IntParser.IsEmpty(typeName))
      {
        byte[] typeNameBytes = DefaultEncodingProvider.GetEncoding().GetBytes(typeName);
        Check(client.GetApi().OCIAttrSet(functionContext, OciHandleTypes.OCI_HTYPE_DIRPATH_FN_CTX, typeNameBytes, typeNameBytes.Length, OciAttributeTypes.OCI_ATTR_NAME, errorHandle));

        int expressionType = 1;
        Check(client.GetApi().OCIAttrSet(functionContext, OciHandleTypes.OCI_HTYPE_DIRPATH_FN_CTX, ref expressionType, 0, OciAttributeTypes.OCI_ATTR_DIRPATH_EXPR_TYPE, errorHandle));
      }

      int attributeCount = typeInfo.GetAttributes().Count;
      Check(client.GetApi().OCIAttrSet(functionContext, OciHandleTypes.OCI_HTYPE_DIRPATH_FN_CTX, ref attributeCount, 0, OciAttributeTypes.OCI_ATTR_NUM_COLS, errorHandle));

      IntPtr listPtr;
      IntPtr listSize;
      Check(client.GetApi().OCIAttrGet(functionContext, OciHandleTypes.OCI_HTYPE_DIRPATH_FN_CTX, out listPtr, out listSize, OciAttributeTypes.OCI_ATTR_LIST_COLUMNS, errorHandle));
      HandleRef attributeList = new HandleRef(this, listPtr);

      int paramType;
      int paramTypeSize;
      Check(client.GetApi().OCIAttrGet(attributeList, OciHandleTypes.OCI_DTYPE_PARAM, out paramType, out paramTypeSize, OciAttributeTypes.OCI_ATTR_PTYPE, errorHandle));
      byte listType = (byte) paramType;
      // Any parameter type other than 11 ends the description with an exception.
      if (listType != 11)
        throw new Exception(String.Format("Expected parmtyp of OCI_PTYPE_LIST, got {0}", (int) listType));

      int totalSize = 0;
      // The starting offset is read before the collection is cleared and refilled from the type's
      // attributes.
      int offset = attributes.Offset;
      attributes.Clear();
      for (int index = 0; index < typeInfo.GetAttributes().Count; index++)
      {
        ObjectAttribute attribute = typeInfo.GetAttributes().GetItem(index);
        IntPtr paramPtr;
        Check(client.GetApi().OCIParamGet(attributeList, OciHandleTypes.OCI_DTYPE_PARAM, errorHandle, out paramPtr, (uint) (index + 1)));
        HandleRef param = new HandleRef(this, paramPtr);

        try
        {
          byte[] nameBytes = DefaultEncodingProvider.GetEncoding().GetBytes(attribute.GetName());
          Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, nameBytes, nameBytes.Length, OciAttributeTypes.OCI_ATTR_NAME, errorHandle));

          int dataSize = 0;
          int dataType = 0;
          switch (attribute.GetDbType())
          {
            case OracleDbType.Char:
            case OracleDbType.VarChar:
              dataType = 1;
              dataSize = 2000;
              break;
            case OracleDbType.Clob:
              dataType = 1;
              dataSize = 32767;
              break;
            case OracleDbType.Integer:
              dataType = 3;
              dataSize = 4;
              break;
            case OracleDbType.Double:
              dataType = 4;
              dataSize = 8;
              break;
            case OracleDbType.Date:
              dataType = 12;
              dataSize = 7;
              break;
            case OracleDbType.Number:
              dataType = 2;
              dataSize = 21;
              break;
            case OracleDbType.Object:
              dataType = 108;
              dataSize = IntPtr.Size;
              break;
            case OracleDbType.Raw:
              dataType = 23;
              dataSize = 2000;
              break;
            case OracleDbType.Blob:
              dataType = 23;
              dataSize = 32767;
              break;
            case OracleDbType.IntervalDS:
            case OracleDbType.IntervalYM:
            case OracleDbType.TimeStamp:
            case OracleDbType.TimeStampLTZ:
            case OracleDbType.TimeStampTZ:
              dataType = 1;
              dataSize = 100;
              break;
            default:
              throw new System.InvalidOperationException(ResourceLookup.GetString("DataTypeDoesNotSupportedByOracleLoader"));
          }

          // Each attribute is added again with its computed size, its precision and scale, and the
          // fixed string "dd.mm.yyyy".
          attributes.Add(attribute.GetName(), attribute.typeCode, dataSize, attribute.GetPrecision(), attribute.GetScale(), "dd.mm.yyyy");

          ColumnDefinition column = attributes.GetColumn(index);
          // Offsets accumulate from the starting offset: with Offset 21 and attributes Number then
          // Date, the offsets are 21 and 42, and RowSize ends as 28.
          column.scale = offset;
          offset += dataSize;
          totalSize += dataSize;

          Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, ref dataType, 0, OciAttributeTypes.OCI_ATTR_DATA_TYPE, errorHandle));
          Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, ref dataSize, 0, OciAttributeTypes.OCI_ATTR_DATA_SIZE, errorHandle));

          System.Text.Encoding encoding = client.GetMetadataEncoding();
          // Only Date attributes send a date format, taken from the SourceColumn of the column
          // just added.
          if (attribute.GetDbType() == OracleDbType.Date)
          {
            byte[] formatBytes = encoding.GetBytes(column.SourceColumn);
            Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, formatBytes, formatBytes.Length, OciAttributeTypes.OCI_ATTR_DATEFORMAT, errorHandle));
          }

          if (attribute.GetDbType() == OracleDbType.Object)
          {
            // A nested object attribute is described recursively under the same direct-path
            // context, and its function context is attached to this attribute's parameter.
            DescribeObjectColumns(parentHandle, attributes.GetColumn(index).ColumnMetadata, attribute.GetTypeInfo());
            Check(client.GetApi().OCIAttrSet(param, OciHandleTypes.OCI_DTYPE_PARAM, attributes.GetColumn(index).ColumnMetadata.FunctionContext, 0, OciAttributeTypes.OCI_ATTR_DIRPATH_FN_CTX, errorHandle));
          }
        }
        finally
        {
          Check(client.GetApi().OCIDescriptorFree(param, OciHandleTypes.OCI_DTYPE_PARAM));
        }
      }

      // The caller adds this total to its own rowSize.
      attributes.RowSize = totalSize;
    }

    /// <summary>
    /// Allocates a function column array under each object collection's function context and stores
    /// it on the collection; SetObjectValue fills it and passes its handle as the column entry.
    /// Nested object attributes are handled by recursion.
    /// </summary>
    private void AllocateObjectArrays(LoaderColumnCollection attributes, OracleTypeInfo typeInfo)
    {
      IntPtr functionContextPtr = attributes.FunctionContext;
      IntPtr columnArrayPtr;
      Check(client.GetApi().OCIHandleAlloc(functionContextPtr, out columnArrayPtr, OciHandleTypes.OCI_HTYPE_DIRPATH_FN_COL_ARRAY, 0, new IntPtr()));
      HandleRef columnArray = new HandleRef(this, columnArrayPtr);

      attributes.ColumnArray = columnArray;
      int rows = 0;
      int rowsSize;
      Check(client.GetApi().OCIAttrGet(columnArray, OciHandleTypes.OCI_HTYPE_DIRPATH_FN_COL_ARRAY, out rows, out rowsSize, OciAttributeTypes.OCI_ATTR_NUM_ROWS, errorHandle));

      int columns = 0;
      int columnsSize = 0;
      Check(client.GetApi().OCIAttrGet(columnArray, OciHandleTypes.OCI_HTYPE_DIRPATH_FN_COL_ARRAY, out columns, out columnsSize, OciAttributeTypes.OCI_ATTR_NUM_COLS, errorHandle));

      for (int index = 0; index < typeInfo.GetAttributes().Count; index++)
      {
        ObjectAttribute attribute = typeInfo.GetAttributes().GetItem(index);

        if (attribute.GetDbType() == OracleDbType.Object)
          AllocateObjectArrays(attributes.GetColumn(index).ColumnMetadata, attribute.GetTypeInfo());
      }
    }

    #endregion

    #region Override Methods

    /// <summary>
    /// Called after a row is filled. When the array holds rowCapacity rows the batch is streamed.
    /// An OracleException goes to the error handler: if the handler ignores it the method returns,
    /// otherwise constraints are re-enabled, loading stops and the exception is rethrown.
    /// </summary>
    protected override void FlushPending()
    {
      try
      {
        this.currentRow++;
        if (this.currentRow >= rowCapacity)
        {
          this.rowCount = this.currentRow;
          this.LoadRows();
        }
        // LoadRows returns at once when streamedRows equals rowCount, so this second call only
        // does work while an earlier pass left rows of the batch unstreamed.
        if (this.streamedRows != this.rowCount)
          this.LoadRows();
      }
      catch (OracleException exception)
      {
        if (GetErrorHandler() != null)
        {
          LoadErrorEventArgs args = new LoadErrorEventArgs(exception, errorColumn, errorRow);
          GetErrorHandler()(GetLoader(), args);
          if (args.IsIgnored())
            return;
        }

        EnableConstraints();
        StopLoading();

        throw;
      }
    }

    /// <summary>
    /// Streams rows rowCount of the column array: converts them to the stream from startRow, loads
    /// the stream, and repeats until loadedRows reaches currentRow, then resets the counters and
    /// arrays for the next batch. Conversion and load failures raise OracleException unless the
    /// error handler ignores them.
    /// </summary>
    private void LoadRows()
    {
      int convertedRows = 0;
      int loadedRows = 0;
      int conversionErrorColumn = 0;
      int loadErrorColumn = 0;
      int startRow = this.streamedRows;
      int status = 0;
      HandleRef columnArray = GetColumns().ColumnArray;

      do
      {
        if (this.streamedRows == this.rowCount)
          return;

        // The conversion status is examined below rather than passed to Check, because a non-zero
        // status still reports how many rows were converted.
        status = client.GetApi().OCIDirPathColArrayToStream(columnArray, contextHandle, streamHandle, errorHandle, (uint) this.rowCount, (uint) startRow);
        IntPtr convertedPtr;
        IntPtr convertedSize;
        Check(client.GetApi().OCIAttrGet(columnArray, OciHandleTypes.OCI_HTYPE_DIRPATH_COLUMN_ARRAY, out convertedPtr, out convertedSize, OciAttributeTypes.OCI_ATTR_ROW_COUNT, errorHandle));
        convertedRows = (int) convertedPtr;

        if (status != 0)
        {
          // The next pass resumes after the rows already converted.
          startRow = startRow + convertedRows;
          // A conversion error: startRow 0 with 5 rows converted gives startRow 5 and errorRow 4,
          // and errorColumn comes from OCI_ATTR_COL_COUNT.
          if (status == -1)
          {
            string errorText = client.GetErrorText();
            IntPtr columnPtr, columnSize;
            Check(client.GetApi().OCIAttrGet(columnArray, OciHandleTypes.OCI_HTYPE_DIRPATH_COLUMN_ARRAY, out columnPtr, out columnSize, OciAttributeTypes.OCI_ATTR_COL_COUNT, errorHandle));
            conversionErrorColumn = (int) columnPtr;

            // streamedRows equal to rowCount and currentRow equal to loadedRows mean that, when
            // the handler ignores the error, continue reaches a false loop test, so the batch ends
            // and the arrays are reset.
            this.streamedRows = this.rowCount;
            this.currentRow = loadedRows;
            this.errorRow = startRow - 1;
            this.errorColumn = conversionErrorColumn;
            string message = String.Format(ResourceLookup.GetString("loaderErr"), errorRow, errorColumn);
            OracleException exception = new OracleException(0, message + "\n" + errorText);
            if (GetErrorHandler() == null)
              throw exception;
            
            LoadErrorEventArgs args = new LoadErrorEventArgs(exception, errorColumn, errorRow);
            GetErrorHandler()(GetLoader(), args);
            if (!args.IsIgnored())
              throw exception;

            continue;
          }
        }

        // Any non-zero conversion status other than -1 still loads the stream holding the rows
        // converted so far.
        status = client.GetApi().OCIDirPathLoadStream(contextHandle, streamHandle, errorHandle);
        Check(status);
        IntPtr loadedPtr, loadedSize;
        Check(client.GetApi().OCIAttrGet(columnArray, OciHandleTypes.OCI_HTYPE_DIRPATH_COLUMN_ARRAY, out loadedPtr, out loadedSize, OciAttributeTypes.OCI_ATTR_ROW_COUNT, errorHandle));
        loadedRows = loadedRows + (int) loadedPtr;

        if (status == -1)
        {
          string errorText = client.GetErrorText();
          // A load error: with streamedRows 0 and 3 rows loaded, streamedRows becomes 4 and
          // errorRow 3.
          startRow = startRow + (convertedRows + 1);
          IntPtr columnPtr, columnSize;
          Check(client.GetApi().OCIAttrGet(columnArray, OciHandleTypes.OCI_HTYPE_DIRPATH_COLUMN_ARRAY, out columnPtr, out columnSize, OciAttributeTypes.OCI_ATTR_COL_COUNT, errorHandle));
          loadErrorColumn = (int) columnPtr;
          this.streamedRows = this.streamedRows + (loadedRows + 1);
          this.errorRow = this.streamedRows - 1;
          this.errorColumn = loadErrorColumn;
          string message = String.Format(ResourceLookup.GetString("loaderErr"), errorRow, errorColumn);
          OracleException exception = new OracleException(0, message + "\n" + errorText);
          if (GetErrorHandler() == null)
            throw exception;
          
          LoadErrorEventArgs args = new LoadErrorEventArgs(exception, errorColumn, errorRow);
          GetErrorHandler()(GetLoader(), args);
          if (!args.IsIgnored())
            throw exception;
          
        }
        else
          Check(client.GetApi().OCIDirPathStreamReset(streamHandle, errorHandle));
      }
      while (loadedRows != this.currentRow);

      this.currentRow = 0;
      ResetArrays();
    }

    /// <summary>
    /// A partly filled batch is streamed by setting rowCount to currentRow: 37 filled rows with
    /// capacity 100 give rowCount 37. LoadRows repeats until all rows are streamed, then Abort
    /// finishes the load.
    /// </summary>
    public override void Commit()
    {
      if (this.currentRow != 0 || this.streamedRows != this.rowCount)
      {
        if (this.currentRow != 0)
          this.rowCount = this.currentRow;
        while (this.streamedRows != this.rowCount)
          this.LoadRows();
      }
      Abort();
    }

    /// <summary>
    /// Runs only for a prepared load. Arrays are reset first, so rows not yet streamed are
    /// discarded; OCIDirPathFinish completes the load before the column array, stream and context
    /// are freed. The buffer is then unpinned, constraints re-enabled and loading stopped.
    /// </summary>
    protected override void Abort()
    {
      if (prepared)
      {
        ResetArrays();

        Check(client.GetApi().OCIDirPathFinish(contextHandle, errorHandle));
        Check(client.GetApi().OCIHandleFree(GetColumns().ColumnArray, OciHandleTypes.OCI_HTYPE_DIRPATH_COLUMN_ARRAY));
        Check(client.GetApi().OCIHandleFree(streamHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_STREAM));
        Check(client.GetApi().OCIHandleFree(contextHandle, OciHandleTypes.OCI_HTYPE_DIRPATH_CTX));

        // Handle fields are cleared so nothing later refers to freed handles.
        GetColumns().ColumnArray = new HandleRef(null, IntPtr.Zero);
        streamHandle = new HandleRef(null, IntPtr.Zero);
        contextHandle = new HandleRef(null, IntPtr.Zero);

        buffer = null;
        bufferHandle.Free();

        prepared = false;
        EnableConstraints();
        StopLoading();
        if (nativeBuffer != null)
        {
          nativeBuffer.Dispose();
          nativeBuffer = null;
        }
      }
    }

    /// <summary>
    /// Zeroes the row counters and resets the column array and stream so a new batch starts at row
    /// 0; oversized values pinned for the previous batch are released by Clear. Does nothing before
    /// PrepareLoad completes.
    /// </summary>
    private void ResetArrays()
    {
      if (prepared)
      {
        currentRow = 0;
        streamedRows = 0;
        rowCount = 0;

        Check(client.GetApi().OCIDirPathColArrayReset(GetColumns().ColumnArray, errorHandle));
        Check(client.GetApi().OCIDirPathStreamReset(streamHandle, errorHandle));
        if (nativeBuffer != null)
          nativeBuffer.Clear();
      }
    }

    /// <summary>
    /// Constraints are only touched when the loader names a table; the same test in PrepareLoad
    /// decides whether a sub-name is sent.
    /// </summary>
    protected override void DisableConstraints()
    {
      if (!string.IsNullOrEmpty(GetLoader().GetTableName()))
        base.DisableConstraints();
    }

    protected override void EnableConstraints()
    {
      if (!string.IsNullOrEmpty(GetLoader().GetTableName()))
        base.EnableConstraints();
    }

    /// <summary>
    /// Columns are accepted by type alone, through IsSupportedType.
    /// </summary>
    protected override bool IsSupportedColumn(ColumnDefinition column)
    {
      return IsSupportedType(column.DbType);
    }

    /// <summary>
    /// The list matches the types PrepareLoad can describe; every other type returns false.
    /// </summary>
    internal static bool IsSupportedType(OracleDbType dbType)
    {
      switch (dbType)
      {
        case OracleDbType.Blob:
        case OracleDbType.Char:
        case OracleDbType.Clob:
        case OracleDbType.Date:
        case OracleDbType.Double:
        case OracleDbType.Integer:
        case OracleDbType.IntervalDS:
        case OracleDbType.IntervalYM:
        case OracleDbType.Number:
        case OracleDbType.Object:
        case OracleDbType.Raw:
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
        case OracleDbType.VarChar:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Integer columns get the 4-byte form from EndianBitConverter at the column's offset in the
    /// current row; character, floating and Number columns convert the value and pass it on to
    /// their own setter.
    /// </summary>
    public override void SetInt32Value(int index, int value, LoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new System.IndexOutOfRangeException(String.Format(ResourceLookup.GetString("ColumnWithIndexDoesNotExist"), index));

      OracleDbType dbType = columns.GetColumn(index).DbType;
      switch (dbType)
      {
        case OracleDbType.Char:
        case OracleDbType.VarChar:
          SetStringValue(index, value.ToString(), columns);
          break;
        case OracleDbType.Integer:
          SetColumnEntry(index, EndianBitConverter.GetBytes(value), 4, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
          break;
        case OracleDbType.Double:
        case OracleDbType.Float:
          SetDoubleValue(index, Convert.ToDouble(value), columns);
          break;
        case OracleDbType.Number:
          OracleNumber number = new OracleNumber(value);
          SetNumberValue(index, number, columns);
          break;
        default:
          throw new System.InvalidOperationException(ResourceLookup.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    /// <summary>
    /// Integer columns go through Convert.ToInt32, which rounds to the nearest whole number with
    /// ties to even, so 2.5 is stored as 2.
    /// </summary>
    public override void SetDoubleValue(int index, double value, LoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new System.IndexOutOfRangeException(String.Format(ResourceLookup.GetString("ColumnWithIndexDoesNotExist"), index));

      OracleDbType dbType = columns.GetColumn(index).DbType;
      switch (dbType)
      {
        case OracleDbType.Char:
        case OracleDbType.VarChar:
          SetStringValue(index, value.ToString(), columns);
          break;
        case OracleDbType.Integer:
          SetInt32Value(index, Convert.ToInt32(value), columns);
          break;
        case OracleDbType.Double:
        case OracleDbType.Float:
          // Double and Float columns get the 8-byte form from EndianBitConverter in the current
          // row.
          SetColumnEntry(index, EndianBitConverter.GetBytes(value), 8, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
          break;
        case OracleDbType.Number:
          OracleNumber number = new OracleNumber(value);
          SetNumberValue(index, number, columns);
          break;
        default:
          throw new System.InvalidOperationException(ResourceLookup.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    /// <summary>
    /// Number columns take value.GetBytes(); its length is also passed as maxSize, so those bytes
    /// are copied into the row buffer rather than into nativeBuffer.
    /// </summary>
    public override void SetNumberValue(int index, OracleNumber value, LoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new System.IndexOutOfRangeException(String.Format(ResourceLookup.GetString("ColumnWithIndexDoesNotExist"), index));

      OracleDbType dbType = columns.GetColumn(index).DbType;
      switch (dbType)
      {
        case OracleDbType.Char:
        case OracleDbType.VarChar:
          SetStringValue(index, value.ToString(), columns);
          break;
        case OracleDbType.Integer:
          SetInt32Value(index, OracleNumber.ToInt32(value), columns);
          break;
        case OracleDbType.Double:
        case OracleDbType.Float:
          {
            double number = OracleNumber.ToDouble(value);
            SetDoubleValue(index, number, columns);
            break;
          }
        case OracleDbType.Number:
          byte[] bytes = value.GetBytes();
          SetColumnEntry(index, bytes, bytes.Length, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
          break;
        default:
          throw new System.InvalidOperationException(ResourceLookup.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    /// <summary>
    /// A null string becomes a null entry through SetNullValue. Character columns are encoded with
    /// the data encoding and use the column Size as maxSize, so a longer encoding is pinned in
    /// nativeBuffer instead of the row slot. Other supported types hand the string to SetValue for
    /// parsing.
    /// </summary>
    public override void SetStringValue(int index, string value, LoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new System.IndexOutOfRangeException(String.Format(ResourceLookup.GetString("ColumnWithIndexDoesNotExist"), index));

      if (value == null)
      {
        SetNullValue(index, columns);
        return;
      }

      OracleDbType dbType = columns.GetColumn(index).DbType;
      switch (dbType)
      {
        case OracleDbType.Char:
        case OracleDbType.Clob:
        case OracleDbType.VarChar:
          byte[] bytes = client.GetDataEncoding().GetBytes(value);
          SetColumnEntry(index, bytes, columns.GetColumn(index).Size, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
          break;
        case OracleDbType.Date:
        case OracleDbType.Double:
        case OracleDbType.Integer:
        case OracleDbType.IntervalDS:
        case OracleDbType.IntervalYM:
        case OracleDbType.Number:
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
          SetValue(index, value, columns);
          break;
        default:
          throw new System.InvalidOperationException(ResourceLookup.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    /// <summary>
    /// Date columns are written in the byte form of OracleDateValue; character and timestamp
    /// columns go through SetValue, which converts them to their own form.
    /// </summary>
    public override void SetDateTimeValue(int index, System.DateTime value, LoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new System.IndexOutOfRangeException(String.Format(ResourceLookup.GetString("ColumnWithIndexDoesNotExist"), index));

      OracleDbType dbType = columns.GetColumn(index).DbType;
      switch (dbType)
      {
        case OracleDbType.Char:
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
        case OracleDbType.VarChar:
          SetValue(index, value, columns);
          break;
        case OracleDbType.Date:
          OracleDateValue date = new OracleDateValue(value);
          byte[] bytes = date.GetBytes();
          SetColumnEntry(index, bytes, bytes.Length, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
          break;
        default:
          throw new System.InvalidOperationException(ResourceLookup.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    /// <summary>
    /// Null timestamps become null entries. Timestamp columns are formatted as text with the
    /// column's SourceColumn as format and encoded with the data encoding, fitting the 100-byte
    /// slot given to them in PrepareLoad.
    /// </summary>
    public override void SetTimeStampValue(int index, OracleTimeStampValue value, LoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new System.IndexOutOfRangeException(String.Format(ResourceLookup.GetString("ColumnWithIndexDoesNotExist"), index));

      if (value.IsNull)
      {
        SetNullValue(index, columns);
        return;
      }

      OracleDbType dbType = columns.GetColumn(index).DbType;
      switch (dbType)
      {
        case OracleDbType.Char:
        case OracleDbType.Date:
        case OracleDbType.VarChar:
          SetValue(index, value, columns);
          break;
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
          byte[] bytes = client.GetDataEncoding().GetBytes(value.Format(columns.GetColumn(index).SourceColumn));
          SetColumnEntry(index, bytes, bytes.Length, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
          break;
        default:
          throw new System.InvalidOperationException(ResourceLookup.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    /// <summary>
    /// The interval's text form is written with its own length as maxSize, so it is copied into the
    /// row slot.
    /// </summary>
    public override void SetIntervalValue(int index, object value, LoaderColumnCollection columns)
    {
      byte[] bytes = client.GetDataEncoding().GetBytes(value.ToString());
      SetColumnEntry(index, bytes, bytes.Length, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
    }

    /// <summary>
    /// For a non-null object, each attribute value is written through SetValue into the attribute
    /// collection, which writes into the same row buffer at the attribute offsets and into the
    /// function column array. That array's handle is then set as the entry for this column, with a
    /// pointer-sized length.
    /// </summary>
    public override void SetObjectValue(int index, LoaderStringValue value, LoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new System.IndexOutOfRangeException(String.Format(ResourceLookup.GetString("ColumnWithIndexDoesNotExist"), index));

      ColumnDefinition column = columns.GetColumn(index);
      OracleDbType dbType = column.DbType;
      if (dbType == OracleDbType.Object)
      {
        if (value == null || value.IsNull)
          SetColumnEntry(index, null, 0, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
        else
        {
          for (int attributeIndex = 0; attributeIndex < column.ColumnMetadata.Count; attributeIndex++)
          {
            SetValue(attributeIndex, value.GetAttributeValue(value.typeInfo.GetAttributes().GetItem(attributeIndex)), column.ColumnMetadata);
          }
          Check(client.GetApi().OCIDirPathColArrayEntrySet(columns.ColumnArray, errorHandle, (uint) currentRow, (ushort) index, column.ColumnMetadata.ColumnArray.Handle, (uint) IntPtr.Size, 0));
        }
      }
      else
        throw new InvalidOperationException(ResourceLookup.GetString("CanNotConvertValueToColumnDataType"));
    }

    /// <summary>
    /// Main dispatch used by the other setters. IntParser.IsNull values become null entries;
    /// otherwise the value is converted to the column's type and passed to the matching setter.
    /// </summary>
    public override void SetValue(int index, object value, LoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new System.IndexOutOfRangeException(String.Format(ResourceLookup.GetString("ColumnWithIndexDoesNotExist"), index));

      if (IntParser.IsNull(value))
      {
        SetColumnEntry(index, null, 0, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
        return;
      }

      OracleDbType dbType = columns.GetColumn(index).DbType;
      switch (dbType)
      {
        case OracleDbType.Char:
        case OracleDbType.VarChar:
          SetStringValue(index, Convert.ToString(value), columns);
          break;
        case OracleDbType.Integer:
          SetInt32Value(index, Convert.ToInt32(value), columns);
          break;
        case OracleDbType.Double:
          SetDoubleValue(index, Convert.ToDouble(value), columns);
          break;
        case OracleDbType.Date:
          OracleDateValue date;
          DateTime dateTime;
          // Strings are parsed with the SourceColumn format when one is set; otherwise
          // Convert.ToDateTime does the conversion.
          if ((value is string) && (columns.GetColumn(index).SourceColumn != String.Empty))
          {
            date = OracleDateValue.Parse((string) value, columns.GetColumn(index).SourceColumn);
            dateTime = date.GetValue();
          }
          else
            dateTime = Convert.ToDateTime(value);
          
          SetDateTimeValue(index, dateTime, columns);
          break;
        case OracleDbType.Number:
          OracleNumber number = (OracleNumber) OracleIdentifierUtils.ConvertValue(value, OracleDbType.Number, false);
          SetNumberValue(index, number, columns);
          break;
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
          OracleTimeStampValue timeStamp = (OracleTimeStampValue) OracleIdentifierUtils.ConvertValue(value, columns.GetColumn(index).DbType, false);
          SetTimeStampValue(index, timeStamp, columns);
          break;
        case OracleDbType.IntervalDS:
          DecimalValue intervalDS = (DecimalValue) OracleIdentifierUtils.ConvertValue(value, OracleDbType.IntervalDS, false);
          SetIntervalValue(index, intervalDS, columns);
          break;
        case OracleDbType.IntervalYM:
          DateTimeValue intervalYM = (DateTimeValue) OracleIdentifierUtils.ConvertValue(value, OracleDbType.IntervalYM, false);
          SetIntervalValue(index, intervalYM, columns);
          break;
        case OracleDbType.Clob:
          string text;
          // A LOB value gives its content as a string; any other value uses ToString.
          if (value is OracleLobValue)
            text = ((OracleLobValue) value).GetValue() as string;
          else
            text = value.ToString();
          
          SetStringValue(index, text, columns);
          break;
        case OracleDbType.Object:
          if (value is LoaderStringValue)
            SetObjectValue(index, (LoaderStringValue) value, columns);
          else
            throw new InvalidOperationException(ResourceLookup.GetString("CanNotConvertValueToColumnDataType"));
          break;
        case OracleDbType.Blob:
        case OracleDbType.Raw:
          byte[] bytes;
          // Binary data comes from a LOB value, a binary value, or a direct byte[] cast, which
          // throws InvalidCastException for any other type. The column Size is maxSize, so longer
          // data is pinned in nativeBuffer.
          if (value is OracleLobValue)
            bytes = ((OracleLobValue) value).GetValue() as byte[];
          else if (value is OracleBinaryValue)
            bytes = ((OracleBinaryValue) value).GetValue();
          else
            bytes = (byte[]) value;
          
          SetColumnEntry(index, bytes, columns.GetColumn(index).Size, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
          break;
        default:
          // Types without a case are written as null.
          SetColumnEntry(index, null, 0, currentRow, columns.GetColumn(index).scale, columns.ColumnArray);
          break;
      }
    }

    /// <summary>
    /// Writes one column entry for one row. The slot is at row * rowSize + offset: with rowSize 25,
    /// row 2 and offset 21, position is 71. Null values set the null flag with length 0; values
    /// longer than maxSize are pinned in nativeBuffer; all others are copied into the pinned buffer
    /// and its element address is passed to OCI.
    /// </summary>
    private void SetColumnEntry(int column, byte[] value, int maxSize, int row, int offset, HandleRef columnArray)
    {
      int position = row * this.rowSize + offset;
      byte isNull = 0;
      int length = 0;
      IntPtr data = IntPtr.Zero;
      if (value == null)
        isNull = 1;
      else
      {
        length = value.Length;
        if (value.Length > maxSize)
        {
          if (nativeBuffer == null)
            nativeBuffer = new NativeBuffer();

          data = nativeBuffer.Pin(value);
        }
        else
        {
          Buffer.BlockCopy(value, 0, buffer, position, length);
          // UnsafeAddrOfPinnedArrayElement is only valid because bufferHandle keeps buffer pinned.
          data = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, position);
        }
        isNull = 0;
      }
      Check(client.GetApi().OCIDirPathColArrayEntrySet(columnArray, errorHandle, (uint) row, (ushort) column, data, (uint) length, isNull));
    }

    public override void BindConnection()
    {
      OracleConnectionInfo connectionInfo = GetConnection().GetConnectionInfo();
      if (GetConnection().IsUnicode() && ((string.Compare(GetConnection().GetClientVersion(), "10.2.0.1") < 0) || (string.Compare(connectionInfo.GetServerVersion(), "10.02") < 0)))
        throw new NotSupportedException("OracleLoader with Unicode=true connection is supported starting from Oracle client 10.2 and Oracle server 10.2.");
      
      client = connectionInfo.GetClient() as OciClient;
      if (this.client == null)
        throw new NotSupportedException();
      
      environmentHandle = client.GetEnvironmentHandle();
      errorHandle = client.GetErrorHandle();
    }

    /// <summary>
    /// Every OCI status in this class goes through the client's CheckStatus.
    /// </summary>
    private void Check(int status)
    {
      client.CheckStatus(status);
    }
    #endregion
  }
}
