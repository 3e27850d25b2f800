/*
 * Declares shared contracts and no logic: interfaces, enums, delegates, constants and two data
 * structs for a data-access stack with a Bigcommerce connection, an SQLite native binding, JSON
 * building, a token/tree parser runtime, monitoring and licensing. Queries travel as
 * Expressions.SqlNode trees: IDataCommand.Execute or IDataLoader.Load accepts one and returns an
 * IDataReaderCore. Its Read, ReadAll, Skip and ReadRow then give IDataRecordReader rows, with
 * values supplied through IParameterCollection. No member here has a body, so every behavior comes
 * from implementers. LookupCache holds the only static mutable state, open to any code in the
 * assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

/// <summary>
/// Holds process-wide lookup tables keyed by string. Neither field has an initializer, so both stay
/// null until some code assigns them. Being static, they are shared by every caller in the
/// AppDomain and carry no locking of their own.
/// </summary>
internal class LookupCache
{
    internal static Dictionary<string, int> ColumnPositions;

    internal static Dictionary<string, int> GroupCounts;
}
namespace Devart.Data
{
    /// <summary>
    /// Turns a parsed SQL node into a reader; schemas is optional and defaults to null, so
    /// implementers must handle its absence.
    /// </summary>
    internal interface IDataLoader : IDisposable
    {
        IDataReaderCore Load(Expressions.SqlNode node, Dictionary<string, ISchemaProvider> schemas = null);
    }

    /// <summary>
    /// Disposable source of result rows; each read method defaults to no parameters and
    /// FetchMode.Buffered.
    /// </summary>
    internal interface IDataReaderCore : IDisposable
    {
        /// <summary>
        /// Both optional arguments can be omitted, so a bare Read() means null parameters with
        /// buffered fetching.
        /// </summary>
        IDataRecordReader Read(IParameterCollection parameters = null, FetchMode mode = FetchMode.Buffered);

        IResultSet<IDataRecordReader> ReadAll(IParameterCollection parameters = null, FetchMode mode = FetchMode.Buffered);

        /// <summary>
        /// Takes the same optional arguments as Read but returns nothing, so any rows it moves past
        /// are not handed back.
        /// </summary>
        void Skip(IParameterCollection parameters = null, FetchMode mode = FetchMode.Buffered);

        /// <summary>
        /// Unlike the other read methods, this takes a read-only collection and has no default, so
        /// a caller must always pass one.
        /// </summary>
        IDataRecordReader ReadRow(IReadOnlyParameterCollection parameters);
    }

    /// <summary>
    /// Generic wrapper exposing one Current item and a Close call; it has no move-next member, so
    /// advancing is left to the type that supplies it.
    /// </summary>
    internal interface IResultSet<T>
    {
        T Current { get; }

        void Close();
    }

    /// <summary>
    /// Produces a value from a parameter collection, so the same provider can give different
    /// results for different parameter sets.
    /// </summary>
    internal interface IValueProvider
    {
        object GetValue(IParameterCollection parameters);
    }

    /// <summary>
    /// Command contract that joins preparation, timeout and fetch-size settings with execution of a
    /// SqlNode tree.
    /// </summary>
    internal interface IDataCommand : IDisposable
    {
        IColumnCollection Parameters { get; }

        /// <summary>
        /// Connection is typed as an IColumnCollection and Transaction as an IDataLoader, so
        /// callers reach them only through those interfaces' members.
        /// </summary>
        IColumnCollection Connection { get; }

        IDataLoader Transaction { get; }

        int CommandTimeout { get; set; }

        int FetchSize { get; set; }

        bool IsPrepared { get; }

        void Prepare();

        void Unprepare();

        /// <summary>
        /// schemaOnly defaults to false; passing true asks for a reader without the usual row
        /// fetch, going by the parameter's own name only as a flag the implementer reads.
        /// </summary>
        IDataReaderCore Execute(Expressions.SqlNode node, bool schemaOnly = false);
    }

    /// <summary>
    /// Name-keyed collection of schema providers; GetNames returns the providers themselves, not
    /// strings.
    /// </summary>
    internal interface IColumnCollection
    {
        ICollection<ISchemaProvider> GetNames();
        ISchemaProvider GetColumn(string name);
        bool Contains(string name);
        void Clear();
    }

    /// <summary>
    /// Pairs a lookup with a registration call, so a name mapped by AddMapping can later be
    /// resolved by MapName.
    /// </summary>
    internal interface INameMapper
    {
        string MapName(string name);

        void AddMapping(string name, string mappedName);
    }

    /// <summary>
    /// Declares its own ISerializable with explicit BinaryReader/BinaryWriter methods; it is a
    /// different type from System.Runtime.Serialization.ISerializable, so implementing one does not
    /// satisfy the other.
    /// </summary>
    internal interface ISerializable
    {
        void Read(BinaryReader binaryReader);

        void Write(BinaryWriter binaryWriter);
    }

    internal partial interface ISchemaProvider : ISerializable
    {
        bool HasTable(string name);

        ColumnMetadata GetTable(string name);
    }

    /// <summary>
    /// Name and SqlDataType are read-only, while DbType and Value can be changed after the
    /// parameter exists.
    /// </summary>
    internal interface IParameter
    {
        string Name { get; }

        DbType DbType { get; set; }

        Expressions.SqlDataType SqlDataType { get; }

        object Value { get; set; }
    }

    /// <summary>
    /// Indexable both by position and by name; IndexOf gives the bridge between the two.
    /// </summary>
    internal interface IParameterCollection : IEnumerable<IParameter>, IEnumerable
    {
        int Count { get; }

        IParameter this[int index] { get; }

        IParameter this[string name] { get; }

        /// <summary>
        /// value defaults to null, so Add(name, type) registers a parameter without a value.
        /// </summary>
        void Add(string name, DbType dbType, object value = null);

        bool Contains(string name);

        void AddRange(IParameterCollection parameters);

        int IndexOf(string name);
    }

    /// <summary>
    /// Adds only an IsReadOnly query; the inherited Add and AddRange are still declared, so callers
    /// must check IsReadOnly before mutating.
    /// </summary>
    internal interface IReadOnlyParameterCollection : IParameterCollection, IEnumerable<IParameter>, IEnumerable
    {
        bool IsReadOnly();
    }

    /// <summary>
    /// Extends System.Data.IDataRecord with schema, row and lifetime members; FieldCount2 sits
    /// beside the inherited FieldCount as a separate property.
    /// </summary>
    internal interface IDataRecordReader : IDataRecord, IDisposable
    {
        int FieldCount2 { get; }

        ColumnInfoCollection Schema { get; }

        bool HasRows { get; }

        bool IsClosed { get; }

        bool NextResult();

        /// <summary>
        /// Raised through a plain EventHandler, so subscribers get EventArgs with no extra data
        /// about the close.
        /// </summary>
        event EventHandler Closed;

        /// <summary>
        /// Try-pattern lookup: returns false instead of throwing when the name is absent, with the
        /// column index in ordinal on success.
        /// </summary>
        bool TryGetOrdinal(string name, out int ordinal);
    }

    /// <summary>
    /// Values run 0 to 3 in the order Insert, Delete, Update, Upsert.
    /// </summary>
    internal enum LoaderMode
    {
        Insert = 0,
        Delete = 1,
        Update = 2,
        Upsert = 3
    }

    /// <summary>
    /// Each member from Input to Hidden is a distinct single bit, so they combine freely; for
    /// example Input | Nullable | Sized is 0x1 + 0x10 + 0x200 = 0x211. None is 0, so HasFlag(None)
    /// is true for any value.
    /// </summary>
    [Flags]
    internal enum ParameterFlags
    {
        None = 0,
        Input = 1,
        Output = 2,
        InputOutput = 4,
        ReturnValue = 8,
        Nullable = 0x10,
        Unsigned = 0x20,
        Fixed = 0x40,
        Variable = 0x80,
        Indexed = 0x100,
        Sized = 0x200,
        Scaled = 0x400,
        Precise = 0x800,
        Encoded = 0x1000,
        Compressed = 0x2000,
        Encrypted = 0x4000,
        Cached = 0x8000,
        Temporary = 0x10000,
        Readonly = 0x20000,
        Hidden = 0x40000
    }

    /// <summary>
    /// Seven single-bit options from 0x1 to 0x40; all of them together give 0x7F.
    /// </summary>
    [Flags]
    internal enum ConnectionFlags
    {
        None = 0,
        Pooled = 1,
        Secure = 2,
        Compressed = 4,
        Cached = 8,
        Logged = 0x10,
        Traced = 0x20,
        Async = 0x40
    }

    /// <summary>
    /// Value-type record of a name, a value and a nullability flag. As a struct it is copied on
    /// assignment, so changing a copy's fields leaves the original unchanged; Value is object, so a
    /// value type stored in it is boxed.
    /// </summary>
    [Serializable]
    internal struct ParameterValue
    {
        public object Value;

        public bool IsNullable;

        public string Name;
    }

    /// <summary>
    /// Buffered is 0, so default(FetchMode) and every omitted fetch argument above mean Buffered.
    /// </summary>
    internal enum FetchMode
    {
        Buffered,
        Streaming
    }
}
namespace Devart.Data.Bigcommerce
{
    /// <summary>
    /// Builds on IDataCommand with REST-style calls that take a resource string; Timeout is
    /// nullable, so null stands for no value set.
    /// </summary>
    internal interface IBigcommerceConnection : IDataCommand, IDisposable
    {
        TimeSpan? Timeout { get; set; }

        /// <summary>
        /// Returns Newtonsoft's JToken; throwOnError defaults to true, so a caller must pass false
        /// to get a non-throwing call.
        /// </summary>
        Newtonsoft.Json.Linq.JToken GetJson(string resource, bool throwOnError = true);

        object GetValue(string resource, string name);

        object SetValue(string resource, string name);

        int GetCount(string resource);
    }

    /// <summary>
    /// Reuses ADO.NET's RowUpdatingEventArgs and RowUpdatedEventArgs as the payloads for the two
    /// handler types.
    /// </summary>
    internal delegate void RequestEventHandler(object sender, System.Data.Common.RowUpdatingEventArgs e);

    internal delegate void ResponseEventHandler(object sender, System.Data.Common.RowUpdatedEventArgs e);

    /// <summary>
    /// Numbering starts at 1, so default(NativeType), which is 0, matches no named member.
    /// </summary>
    internal enum NativeType
    {
        String = 1,
        Text,
        Boolean,
        Integer,
        Decimal,
        Date,
        DateTime,
        Enum,
        Array
    }

    /// <summary>
    /// Also starts at 1, so an uninitialized ResourceKind field holds 0 and matches none of the
    /// five kinds.
    /// </summary>
    internal enum ResourceKind
    {
        Products = 1,
        Orders,
        Customers,
        Categories,
        Options
    }

    internal static class BigcommerceConstants
    {
        /// <summary>
        /// In .NET custom formats the characters +0000 are not specifiers and are copied as
        /// written, so the offset is always shown as zero whatever the DateTime's actual zone.
        /// </summary>
        internal const string RfcDateFormat = "ddd, dd MMM yyyy HH:mm:ss +0000";

        /// <summary>
        /// The trailing Z is a literal here, not the zone specifier, so the output is marked as UTC
        /// whatever the value's Kind.
        /// </summary>
        internal const string IsoDateFormat = "yyyy-MM-ddTHH:mm:ssZ";

        /// <summary>
        /// A page holds at most 250 items and 25 by default, so the maximum is ten default pages.
        /// </summary>
        internal const int MaxPageSize = 250;

        internal const int DefaultPageSize = 25;

        /// <summary>
        /// These four parameter names all start with a colon, which keeps them apart from plain
        /// column names in a parameter collection.
        /// </summary>
        internal const string PageParameter = ":page";

        internal const string LimitParameter = ":limit";

        internal const string CustomLimitParameter = ":customlimit";

        internal const string CustomOffsetParameter = ":customoffset";
    }

    /// <summary>
    /// Public, unlike most types in this assembly; Basic is 0 and is the default value.
    /// </summary>
    public enum AuthenticationType
    {
        Basic,
        OAuth
    }
}
namespace Devart.Data.Expressions
{
    /// <summary>
    /// The six comparison operations come first, then logical, arithmetic and string operations;
    /// code that tests ranges of the numeric values depends on this order.
    /// </summary>
    internal enum BinaryOperation
    {
        LessThan,
        LessThanOrEquals,
        NotEquals,
        GreaterThan,
        GreaterThanOrEquals,
        Equals,
        And,
        Or,
        Plus,
        Minus,
        Multiply,
        Divide,
        Concat,
        Modulus
    }

    internal enum SqlAggregationType
    {
        Avg,
        Count,
        Min,
        Max,
        Sum
    }

    /// <summary>
    /// Unknown is 0, so default(SqlDataType) means no type has been resolved yet.
    /// </summary>
    internal enum SqlDataType
    {
        Unknown,
        Binary,
        Boolean,
        Byte,
        DateTime,
        Decimal,
        Double,
        Guid,
        Single,
        Int16,
        Int32,
        Int64,
        String,
        Time,
        Date
    }

    internal enum SqlJoinType
    {
        Left,
        Right,
        Inner,
        Cross,
        Full
    }

    /// <summary>
    /// Names every kind of expression and statement node; Column is 0, so a defaulted SqlNodeType
    /// reads as Column, not as an empty value.
    /// </summary>
    internal enum SqlNodeType
    {
        Column,
        Binary,
        Unary,
        Constant,
        Case,
        Exists,
        Limit,
        AggregateFunction,
        Parameter,
        OrderItem,
        Null,
        Like,
        Between,
        In,
        Table,
        Join,
        Union,
        Select,
        Insert,
        Delete,
        Update,
        TableDeclaration,
        ColumnDeclaration,
        RefreshTable,
        DropTable,
        Custom,
        StoredProcedure,
        InformationSchema,
        CoreFunction,
        Cast
    }

    internal enum SqlUnionType
    {
        Union,
        UnionAll,
        Except,
        Intersect
    }

    internal enum UnaryOperation
    {
        Not,
        IsNull,
        IsNotNull,
        Minus,
        Plus
    }
}
namespace Devart.Data.Internal.Parser
{
    /// <summary>
    /// Explicit values 0 to 4 follow the order of the names, from Start to Done.
    /// </summary>
    internal enum ParseState
    {
        Start = 0,
        InClause = 1,
        InExpression = 2,
        InAlias = 3,
        Done = 4
    }

    /// <summary>
    /// Default is the only member, so any other value comes from an explicit cast.
    /// </summary>
    internal enum ParseFlag
    {
        Default = 0
    }

    internal delegate int ParseCallback();

    /// <summary>
    /// Strict is 0, so a defaulted ParseMode is strict.
    /// </summary>
    internal enum ParseMode
    {
        Strict = 0,
        Lenient = 1,
        Recovery = 2
    }

    /// <summary>
    /// Explicit values 0 to 14; None is 0 for a statement that has not entered any clause.
    /// </summary>
    internal enum StmtClauseType
    {
        None = 0,
        SelectClause = 1,
        FromClause = 2,
        WhereClause = 3,
        HavingClause = 4,
        GroupByClause = 5,
        OrderByClause = 6,
        JoinClause = 7,
        LimitOffset = 8,
        DmlTargetClause = 9,
        SetFieldClause = 10,
        SetValueClause = 11,
        Returning = 12,
        ProcArgsClause = 13,
        UnionClause = 14
    }

    /// <summary>
    /// Unnumbered, so values run 0 to 8 from None to Call.
    /// </summary>
    internal enum StmtType
    {
        None,
        Select,
        Insert,
        Update,
        Delete,
        Create,
        Alter,
        Drop,
        Call
    }
}
namespace Devart.Data.Rest
{
    /// <summary>
    /// Takes a System.Net.WebRequest, so a filter can change headers or other settings before a
    /// request is sent.
    /// </summary>
    internal interface IRestRequestFilter
    {
        void Apply(WebRequest request);
    }
}
namespace Devart.Data.SQLite
{
    /// <summary>
    /// None is 0, so a defaulted mode is None.
    /// </summary>
    internal enum AutoVacuumMode
    {
        None,
        Full,
        Incremental
    }

    /// <summary>
    /// None is 0, so an unset value means no encryption mode is selected.
    /// </summary>
    internal enum EncryptionMode
    {
        None,
        SEE,
        CEROD,
        SQLiteCrypt,
        SQLCipher
    }

    /// <summary>
    /// Default is 0, kept apart from Delete and the other explicit modes.
    /// </summary>
    internal enum JournalMode
    {
        Default,
        Delete,
        Truncate,
        Persist,
        Memory,
        Off,
        WAL
    }

    internal enum LockingMode
    {
        Normal,
        Exclusive
    }

    internal enum SQLiteDateFormats
    {
        Ticks,
        ISO8601
    }

    /// <summary>
    /// Default is 0 in this enum and the next, so an unset setting stays apart from an explicit On
    /// or Off.
    /// </summary>
    internal enum SQLiteForeignKeyConstraints
    {
        Default = 0,
        On = 1,
        Off = 2
    }

    internal enum SQLiteSecureDelete
    {
        Default = 0,
        On = 1,
        Off = 2
    }

    /// <summary>
    /// Values are not contiguous: 1 to 5, then 10, 11, 20, 30 and 40. Loops that step by one will
    /// hit unnamed values, so use Enum.GetValues to list members.
    /// </summary>
    internal enum SQLiteType
    {
        /// <summary>
        /// Uninitialized is hidden from IntelliSense and property grids but still holds 0, so it is
        /// the value of default(SQLiteType).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        Uninitialized = 0,
        Int64 = 1,
        Double = 2,
        Text = 3,
        Blob = 4,
        Null = 5,
        DateTime = 10,
        Time = 11,
        Int32 = 20,
        Int16 = 30,
        Guid = 40
    }

    internal enum SynchronizationMode
    {
        Off,
        Normal,
        Full,
        Extra
    }

    internal enum TempStoreMode
    {
        Default,
        File,
        Memory
    }

    /// <summary>
    /// Source and Destination are separate bits, so Source | Destination is 3 and means both.
    /// </summary>
    [Flags]
    internal enum BackupFlags
    {
        None = 0,
        Source = 1,
        Destination = 2
    }

    /// <summary>
    /// ReadOnly through Uri are single bits 0x2 to 0x10; All is 0x1F, a mask that contains each of
    /// them.
    /// </summary>
    [Flags]
    internal enum OpenFlags
    {
        None = 0,
        ReadOnly = 2,
        ReadWrite = 4,
        Create = 8,
        Uri = 0x10,
        All = 0x1F
    }

    /// <summary>
    /// Off is 0, so a defaulted level turns logging off.
    /// </summary>
    internal enum SqliteLogLevel
    {
        Off = 0,
        Error = 1,
        Warning = 2
    }

    /// <summary>
    /// The Cdecl attribute sets the calling convention of the native function pointer that
    /// marshaling makes from this delegate. The delegate instance must stay referenced for as long
    /// as native code can call the pointer, or it can be collected.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NativeFinalizer();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NativeResetCallback();

    /// <summary>
    /// nint parameters are pointer-sized, 4 bytes in a 32-bit process and 8 in a 64-bit one, so the
    /// same delegate matches either native word size.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void NativeStepCallback(int code, nint context, int argumentCount, nint arguments, int flags, long rowId);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void NativeVoidCallback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void NativeCollationCallback(nint userData, int encoding, nint name);

    /// <summary>
    /// Cdecl comparison callback taking two length and pointer pairs and returning an int result.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NativeCompareCallback(nint userData, int length1, nint data1, int length2, nint data2);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void NativeFreeCallback(nint pointer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void NativeTraceCallback(nint userData, nint statement, int code, nint message);

    /// <summary>
    /// These three handlers take SQLite-specific argument types but follow the standard sender and
    /// args event pattern.
    /// </summary>
    internal delegate void SqliteEventHandler(object sender, SQLiteRowUpdatingEventArgs e);

    internal delegate void SqliteProgressHandler(object sender, SQLiteRowUpdatedEventArgs e);

    internal delegate void SqliteStatementHandler(object sender, ExceptionEventArgs e);

    /// <summary>
    /// Structs get sequential layout by default, so field order fixes the memory image when
    /// marshaled. On 64-bit: three nint give 24 bytes, two int bring it to 32, an nint to 40, two
    /// int to 48, four nint to 80, and Tag ends at 88. On 32-bit the same sum is 52. Reordering or
    /// removing the private fields moves Tag.
    /// </summary>
    internal struct SqliteNativeState
    {
        private nint reserved1;

        private nint reserved2;

        private nint reserved3;

        private int reserved4;

        private int reserved5;

        private nint reserved6;

        private int reserved7;

        private int reserved8;

        private nint reserved9;

        private nint reserved10;

        private nint reserved11;

        private nint reserved12;

        /// <summary>
        /// The only public field; it lies after all reserved fields, at byte offset 80 on 64-bit
        /// and 48 on 32-bit.
        /// </summary>
        public nint Tag;
    }
}
namespace Devart.SSIS.Common.Design
{
    internal delegate void ComponentEventHandler(object sender, ConnectionChangedArgs e);

    /// <summary>
    /// Unloaded is 0, so a defaulted state is Unloaded.
    /// </summary>
    internal enum DesignState
    {
        Unloaded,
        Loaded,
        Editing,
        Validated
    }
}
namespace Newtonsoft.Json
{
    internal enum JsonToken1
    {
        First = 0,
        Second = 1,
        Third = 2
    }

    internal enum JsonToken2
    {
        First = 0,
        Second = 1,
        Third = 2
    }

    internal enum JsonKind
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6
    }

    internal enum JsonFlag1
    {
        Off = 0,
        On = 1
    }

    internal enum JsonFlag2
    {
        Off = 0,
        On = 1
    }

    internal enum JsonMode
    {
        None = 0,
        Partial = 1,
        Full = 2
    }

    /// <summary>
    /// Compact is 3, the same bits as Indent | Sorted, so HasFlag(Compact) is true for any value
    /// holding both of those bits.
    /// </summary>
    [Flags]
    internal enum JsonOptions
    {
        None = 0,
        Indent = 1,
        Sorted = 2,
        Compact = 3,
        Strict = 4
    }

    internal enum JsonFlag3
    {
        Off = 0,
        On = 1
    }

    internal enum JsonFlag4
    {
        Off = 0,
        On = 1
    }

    internal enum JsonLevel
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    internal enum JsonPriority
    {
        None = 0,
        Low = 1,
        Normal = 2,
        High = 3
    }

    internal enum JsonSeverity
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }

    internal enum JsonFlag5
    {
        Off = 0,
        On = 1
    }

    internal enum JsonFlag6
    {
        Off = 0,
        On = 1
    }

    internal enum JsonKind2
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3
    }

    internal enum JsonKind3
    {
        First = 0,
        Second = 1,
        Third = 2
    }

    /// <summary>
    /// Gives a yes or no via CanSerialize plus two int keys, Priority and Order, that implementers
    /// supply.
    /// </summary>
    internal interface IJsonSerializable
    {
        bool CanSerialize();

        int Priority { get; }

        int Order { get; }
    }

    /// <summary>
    /// Off, On and Auto are 0, 1 and 2; Auto is a separate value, not a mix of Off and On.
    /// </summary>
    internal enum JsonFlag7
    {
        Off = 0,
        On = 1,
        Auto = 2
    }

    internal enum JsonFlag8
    {
        Off = 0,
        On = 1,
        Auto = 2
    }

    /// <summary>
    /// Pretty is 3, the bitwise OR of Indented and Compact, so a Pretty value tests true for both
    /// flags.
    /// </summary>
    [Flags]
    internal enum JsonFormatting
    {
        None = 0,
        Indented = 1,
        Compact = 2,
        Pretty = 3
    }

    /// <summary>
    /// Start is 0 and Closed is 6, so a defaulted state is Start.
    /// </summary>
    internal enum JsonState
    {
        Start = 0,
        Object = 1,
        Array = 2,
        Property = 3,
        Value = 4,
        Constructor = 5,
        Closed = 6
    }

    /// <summary>
    /// Reference is 3, so a value with both Type and Id set is equal to Reference.
    /// </summary>
    [Flags]
    internal enum JsonMetadata
    {
        None = 0,
        Type = 1,
        Id = 2,
        Reference = 3
    }
}
namespace Newtonsoft.Json.Converters
{
    internal interface IJsonNode
    {
        /// <summary>
        /// Takes a node and returns a node, so implementations can be chained.
        /// </summary>
        IJsonNode Wrap(IJsonNode node);
    }

    /// <summary>
    /// Write methods return IJsonNode while StartObject and StartArray return IJsonWriter, so
    /// opening a container gives a handle with Attach and Escape.
    /// </summary>
    internal interface IJsonBuilder : IJsonNode
    {
        IJsonNode WriteName(string text);
        IJsonNode WriteValue(string text);
        IJsonNode WriteNull(string text);
        IJsonNode WriteRaw(string text);
        IJsonNode WriteComment(string text);
        IJsonNode WriteObject(string name, string value, string format);
        IJsonNode WriteArray(string name, string value, string format, string separator);
        IJsonNode WriteProperty(string name, string value);
        IJsonWriter StartObject(string name);
        IJsonWriter StartArray(string name, string value);
        IJsonNode EndObject(string name, string value);
        IJsonNode EndArray(string name, string value, string format);

        IJsonWriter Root { get; }
    }

    internal interface IJsonWriter : IJsonNode
    {
        void Attach(IJsonNode node);
        string Escape(string text);
    }

    internal interface IJsonNamed : IJsonNode
    {
        string Name { get; }

        string Value { get; set; }

        string Format { get; set; }
    }

    internal interface IJsonDescribed : IJsonNode
    {
        string Description { get; }

        string Title { get; }

        string Category { get; }

        string Summary { get; }
    }
}
namespace Newtonsoft.Json.Bson
{
    /// <summary>
    /// The underlying type is byte, so every value must fit in 0 to 255; Boolean at 0x80 sets the
    /// high bit.
    /// </summary>
    internal enum BsonType : byte
    {
        Number2 = 0x0,
        String = 0x1,
        /// <summary>
        /// Both Obsolete members stay in the enum with their values, so older data that uses 0x2 or
        /// 0x3 still casts to a name.
        /// </summary>
        [Obsolete("This type has been deprecated in the BSON specification. Use Binary instead.")]
        Object = 0x2,
        [Obsolete("This type has been deprecated in the BSON specification. Use Uuid instead.")]
        Array = 0x3,
        Binary = 0x4,
        Undefined = 0x5,
        Boolean = 0x80
    }
}
namespace Antlr.Runtime
{
    internal interface ITokenHolder
    {
        IToken CurrentToken();
    }

    /// <summary>
    /// Position-based int stream; Rewind and Release take an int named marker, the same type Mark
    /// returns, and Seek2 jumps to an absolute index.
    /// </summary>
    internal interface IIntStream
    {
        void Consume();
        int Mark();
        int LA(int offset);
        int Index();
        void Rewind(int marker);
        void Reset();
        void Seek2(int index);
        void Release(int marker);
        int Count();
    }

    internal interface IToken
    {
        int Type { get; set; }

        int Line { get; set; }

        int CharPositionInLine { get; set; }

        string Text { get; set; }

        int Channel { get; set; }

        int TokenIndex { get; set; }
    }

    /// <summary>
    /// Eof is -1, below any char code, so it can share an int return with real characters, for
    /// example from LA.
    /// </summary>
    internal enum CharStreamConstants
    {
        Eof = -1
    }

    /// <summary>
    /// Adds code-point peeking, substring by start and stop index, and a writable line and column
    /// position.
    /// </summary>
    internal interface ICharStream : IIntStream
    {
        int PeekCodePoint(int offset);
        string Substring(int start, int stop);

        int Line { get; set; }

        int CharPositionInLine { get; set; }
    }

    /// <summary>
    /// Token-level stream over the same int positions; LT takes an offset and Get an absolute
    /// index.
    /// </summary>
    internal interface ITokenStream : IIntStream
    {
        IToken Get(int index);
        IToken LT(int offset);
        string ToTokenString(IToken start, IToken stop);
        string ToStringBetween(int start, int stop);

        IToken LastToken { get; }

        ITokenHolder TokenSource { get; }
    }

    internal delegate void ErrorHandler();
}
namespace Antlr.Runtime.Debug
{
    /// <summary>
    /// Listener for parse events: each member is void, so a listener can only observe and cannot
    /// steer the parse.
    /// </summary>
    internal interface IDebugEventListener
    {
        void EnterDecision(int decisionNumber, int position);
        void ExitDecision(int decisionNumber, int position);
        void EnterSubRule(int decisionNumber);
        void Commence();
        void Terminate();
        void ConsumeToken(IToken token);
        void EnterRule(int ruleIndex, string ruleName, int position);
        void ConsumeHiddenToken(IToken token);
        void LT(int index, int position);
        void ExitRule(int ruleIndex, string ruleName, int position);
        void SemanticPredicate(int predicateIndex, bool result);
        void BeginBacktrack();
        void ExitSubRule(int decisionNumber);
        void EnterAlternative(int alternative);
        void ReportError(string message);
        void Rewind(int marker);
        void Mark(int marker);
        void Message(string message);
        void Seek(int index);
        void Index(int index);
        void RuleMemo(int ruleIndex, int position);
        void TokenMatch(int tokenType, IToken token);
        void RuleFailure(int ruleIndex, int position, string reason, int level);
        void ExitBacktrack(int level);
        void TreeNode(RecognitionError error);
        void Terminated();
        void EnterTree(int level);
        void Syntactic(bool result, string text);
        void Mismatch(int expected, int actual, int position);
        void Done();
    }
}
namespace Antlr.Runtime.Misc
{
    /// <summary>
    /// Set of ints with set algebra. Union, Complement, Subtract and Intersect return an
    /// IIntervalSet, while Add, AddAll and Remove return nothing.
    /// </summary>
    internal interface IIntervalSet
    {
        void Add(int element);

        void AddAll(IIntervalSet set);
        IIntervalSet Union(IIntervalSet set);
        IIntervalSet Complement(IIntervalSet set);
        bool Equals(object other);
        int Size();

        bool IsEmpty();

        bool Member(int element);
        IIntervalSet Subtract(IIntervalSet set);

        void Remove(int element);

        int MinElement();
        IIntervalSet Intersect(IIntervalSet set);
        IList ToList();
        string ToString();
    }
}
namespace Antlr.Runtime.Tree
{
    /// <summary>
    /// Extends IIntStream, so an adaptor also carries the stream's position calls; Nil is set-only.
    /// </summary>
    internal interface ITreeAdaptor : IIntStream
    {
        object Create(int index);
        object DupNode(int index);
        string ToStringTree(object start, object stop);

        bool Nil { set; }

        ITokenStream TokenStream { get; }

        ITreeVisitor TreeSource { get; }

        object Root { get; }
    }

    /// <summary>
    /// GetChild takes no index while GetChildAt takes one; CharPositionInLine and TokenStartIndex
    /// are writable, TokenStopIndex is not.
    /// </summary>
    internal interface ITree
    {
        void AddChild(ITree child);
        ITree DupNode();
        ITree GetChild();
        ITree GetChildAt(int index);

        string ToString();

        string ToStringTree();

        int ChildCount { get; }

        int Line { get; }

        bool IsNil { get; }

        int TokenType { get; }

        string Text { get; }

        int CharPositionInLine { get; set; }

        int TokenStartIndex { get; set; }

        int TokenStopIndex { get; }
    }

    /// <summary>
    /// Works on untyped object nodes, so one visitor can serve any tree node type, with creation,
    /// navigation and editing each done through the visitor.
    /// </summary>
    internal interface ITreeVisitor
    {
        void SetChild(object parent, object child);

        object CreateToken(IToken token, object node);

        object AddChild(object parent, object child);

        object CreateNode(IToken token);
        object CreateNodeFromToken(int tokenType, IToken token);
        object CreateNodeText(int tokenType, string text);
        object CreateNodeTokenText(int tokenType, IToken token, string text);

        object GetParent(object node);

        object GetChildren(object node);

        object GetChildAt(object node, int index);

        int GetChildCount(object node);

        object Nil();

        string GetText(object node);
        int GetType(object node);
        IToken GetToken(object node);
        int GetTokenStartIndex(object node);
        int GetTokenStopIndex(object node);
        int GetChildIndex(object node);
        bool IsNil(object node);
        object DeleteChild(object node);
        void SetText(object node, string text);
        void SetType(object node, int tokenType);
        void ReplaceChildren(object parent, IToken start, IToken stop);
    }
}
namespace Devart.SSIS.SqlShim
{
    /// <summary>
    /// Public and ordered Insert, Update, Delete, Upsert, HardDelete. LoaderMode orders Delete and
    /// Update the other way, so a numeric cast between them swaps those two:
    /// (LoaderMode)DestinationAction.Update gives LoaderMode.Delete.
    /// </summary>
    public enum DestinationAction
    {
        Insert,
        Update,
        Delete,
        Upsert,
        HardDelete
    }
}
namespace Devart.Common
{
    /// <summary>
    /// Unnumbered, so values run 0 for OpenConnection through 15 for CreateObject.
    /// </summary>
    internal enum MonitorEventTypeInternal
    {
        OpenConnection,
        Disconnect,
        Prepare,
        Execute,
        BeginTransaction,
        Commit,
        Rollback,
        Error,
        Custom,
        CreatePoolManager,
        CreatePoolGroup,
        ConnectPooled,
        ConnectNonPooled,
        ActivateInPool,
        ReturnToPool,
        CreateObject
    }

    internal enum MonitorTracePoint
    {
        BeforeEvent,
        AfterEvent
    }

    /// <summary>
    /// Unknown is 0, so an unset result reads as Unknown, not Success.
    /// </summary>
    internal enum ResultKind
    {
        Unknown = 0,
        Success = 1,
        Partial = 2,
        Failure = 3
    }

    internal enum ConnectionState2
    {
        Closed = 0,
        Open = 1,
        Broken = 2
    }

    internal enum CommandState
    {
        Idle = 0,
        Preparing = 1,
        Executing = 2,
        Completed = 3
    }

    internal enum ReadState
    {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// None is 0; Active and the three end states use 1 to 4.
    /// </summary>
    internal enum TransactionState
    {
        None = 0,
        Active = 1,
        Committed = 2,
        RolledBack = 3,
        Failed = 4
    }

    internal enum PoolState
    {
        Free = 0,
        InUse = 1,
        Idle = 2,
        Closed = 3
    }

    /// <summary>
    /// All is 3, the OR of Read (1) and Write (2), so HasFlag(Read) and HasFlag(Write) are both
    /// true for All.
    /// </summary>
    [Flags]
    internal enum FlagsState
    {
        All = 3,
        Read = 1,
        Write = 2
    }

    internal enum TraceLevel
    {
        Error = 1,
        Warning = 2,
        Info = 3,
        Verbose = 4,
        Debug = 5,
        Trace = 6
    }

    /// <summary>
    /// Six single-bit options; All is 0x3F, the sum 0x1 + 0x2 + 0x4 + 0x8 + 0x10 + 0x20.
    /// </summary>
    [Flags]
    internal enum ConnectionOptions
    {
        None = 0,
        Pooling = 1,
        Logging = 2,
        Tracing = 4,
        Encryption = 8,
        Compression = 0x10,
        Timeouts = 0x20,
        All = 0x3F
    }

    /// <summary>
    /// Hidden from property grids and IntelliSense. Clone and Reset both return an IPoolManager,
    /// and Handle takes transaction and read states plus an exception and returns a ReadState.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IPoolManager : IDisposable
    {
        IPoolManager Clone();
        IPoolManager Reset(bool force);
        ReadState Handle(object owner, TransactionState transactionState, ReadState readState, Exception exception);
    }

    internal delegate void IntEventHandler(object sender, int value);

    internal delegate void ComponentCreatedHandler(IComponent component);

    internal delegate void ComponentDisposedHandler(IComponent component);

    /// <summary>
    /// Builds an object from a name on demand.
    /// </summary>
    internal delegate object ValueFactory(string name);

    internal delegate void ParserEventHandler(object sender, StatementExecutedEventArgs e);

    internal delegate void ClientEventHandler(object sender, StatementErrorEventArgs e);

    internal delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    internal delegate void TraceEventHandler(object sender, TraceEventArgs e);

    internal delegate void ConnectionEventHandler(object sender, TransactionClosedEventArgs e);

    internal delegate void MessageEventHandler(string message, object state);

    internal delegate void ValueEventHandler(object sender, n e);
}
namespace Devart.DbMonitor
{
    internal interface IMonitorSink
    {
        void WriteByte(byte value);
        void WriteInt(int value);
        void WriteString(string value);
    }

    internal interface IMonitorSource
    {
        byte Kind { get; }
        int Id { get; }
        string Name { get; }
    }

    /// <summary>
    /// Unnumbered, so values run 0 for AppStarted to 16 for Misc.
    /// </summary>
    internal enum MonitorClientEventType
    {
        AppStarted,
        AppFinished,
        Connect,
        Disconnect,
        BeginTransaction,
        Commit,
        Rollback,
        Savepoint,
        Prepare,
        Unprepare,
        Execute,
        Fetch,
        Blob,
        ObjectCreate,
        ObjectDestroy,
        ConnectionPool,
        Misc
    }

    /// <summary>
    /// Not marked Flags; values are 1, 2, 4, 5 and 6, so no member has the value 3.
    /// </summary>
    internal enum MonitorLevel
    {
        Low = 1,
        Medium = 2,
        High = 4,
        Verbose = 5,
        Debug = 6
    }

    internal enum MonitorSeverity
    {
        None = 0,
        Info2 = 1,
        Warning = 2,
        Error = 3,
        Critical = 4,
        Fatal = 5
    }
}
namespace Devart.Licensing
{
    internal enum ProductState
    {
        NotInstalled,
        Activated,
        Expired,
        Trial,
        TrialExpired,
        Incompatible
    }

    /// <summary>
    /// Description attributes supply the display text, so the member named Trial2 is shown as Trial
    /// when read through DescriptionAttribute.
    /// </summary>
    internal enum TrialKind
    {
        [Description("Trial")]
        Trial2,
        [Description("Free")]
        Free,
        [Description("Professional")]
        Professional
    }

    /// <summary>
    /// Consecutive int constants 0 to 7. Being const, their values are copied into referencing code
    /// at build time, so changing one here needs every user rebuilt.
    /// </summary>
    internal static class LicenseConstants
    {
        internal const int FreeDays = 0;

        internal const int TrialDays = 1;

        internal const int ProfessionalDays = 2;

        internal const int GracePeriod = 3;

        internal const int MaxActivations = 4;

        internal const int MaxMachines = 5;

        internal const int MaxUsers = 6;

        internal const int MaxSeats = 7;
    }

    /// <summary>
    /// Unknown is 0, so an unset status is neither Valid nor Invalid.
    /// </summary>
    internal enum LicenseStatus
    {
        Unknown = 0,
        Valid = 1,
        Invalid = 2
    }
}
