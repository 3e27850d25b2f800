/*
 * Holds the rows a command returns over a ProtocolHandler and serves field bytes, NULL checks and
 * streamed binary or text reads to callers. Rows live in rowValues either as one byte array per
 * field or, when UsesColumnPairs holds, as two entries per row built by SplitBinaryRow: an int
 * array of starts and lengths, then the packed values. Each call to SetColumns, SetLastColumns,
 * SetRowValues or SetColumnCount also appends to a parallel list, so one command can hold several
 * result sets that MoveNextResultSet steps through by currentIndex. A result made only of columns
 * with type OID 1790 can be turned by BuildCursorNames into FETCH ALL commands, which
 * MoveNextResultSet then runs one by one.
 */
using System;
using System.Collections;
using System.Text;
namespace Devart.Data.PostgreSql
{
    internal class PgSqlResultReader : IDisposable
    {
        /// <summary>
        /// Current result set's rows, in one of the two layouts chosen by UsesColumnPairs; replaced
        /// from rowValuesList whenever the current result set changes.
        /// </summary>
        private ArrayList rowValues;
        private int columnCount;
        private int dataIndex;
        private ColumnDescriptor[] columns;
        private ColumnDescriptor[] lastColumns;
        /// <summary>
        /// -1 means no row is positioned; ClearRows and Reset both return it to -1.
        /// </summary>
        private int rowIndex = -1;
        private byte[] buffer;
        private bool bufferResults = true;
        private int recordTotal;
        private long offset;
        private bool useExtended;
        private bool usesHexBinary;
        /// <summary>
        /// Index of the current entry in the parallel lists below; BuildCursorNames sets it to -1
        /// so that the first MoveNextResultSet fetches cursor 0.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// columnsList, lastColumnsList, rowValuesList and columnCountList are kept index-aligned
        /// by the Set methods and FetchCursor, and MoveNextResultSet reads all four at
        /// currentIndex.
        /// </summary>
        private ArrayList columnsList = new ArrayList();
        private ArrayList lastColumnsList = new ArrayList();
        private ArrayList rowValuesList = new ArrayList();
        private ArrayList columnCountList = new ArrayList();
        private string cursorName;
        private byte[][] rawValues;
        /// <summary>
        /// Non-null once BuildCursorNames has run. From then on MoveNextResultSet fetches from
        /// these names instead of stepping through the stored lists, and Execute and LoadResult
        /// skip ClearRows.
        /// </summary>
        private string[] cursorNames;
        private bool isConnected = true;
        private string commandText;
        private ProtocolHandler protocol;
        /// <summary>
        /// Holds the same value as the literal 2 in UsesColumnPairs: the pair layout applies only
        /// with more than two columns.
        /// </summary>
        private const int ColumnPairThreshold = 2;
        /// <summary>
        /// Set by Execute. The next Close call only clears it and returns, so that one call leaves
        /// the reader open.
        /// </summary>
        private bool skipClose;
        private bool closed;
        private bool hasPendingRows;
        private bool usesCursor;
        private Devart.Common.PgSqlByteSource byteSource;
        /// <summary>
        /// Same values as the literals 8192 and 5 passed to the byte source in Execute and in the
        /// read loops.
        /// </summary>
        private const int ByteSourceSize = 8192;
        private const int ByteSourceReserve = 5;
        private bool ignoreCancel;
        private bool hasMoreResults;
        public PgSqlResultReader  ( ProtocolHandler protocol ) : this ( protocol , ( string ) null , true ,  false ) {}
        public PgSqlResultReader  ( ProtocolHandler protocol ,  string commandText  ) : this ( protocol ,  commandText ,  true ,  false ) {}

        public  PgSqlResultReader  ( ProtocolHandler protocol , string commandText , bool bufferResults ) : this ( protocol , commandText , bufferResults ,  false ) {}

        /// <summary>
        /// Registers the reader as the protocol's CurrentCommand. A null protocol throws
        /// ArgumentNullException before any field is set.
        /// </summary>
        public PgSqlResultReader  ( ProtocolHandler protocol ,  string commandText ,  bool bufferResults ,  bool useExtended ) { if ( protocol == null ) throw new ArgumentNullException ( "protocol" );
            this.protocol = protocol;
            this.bufferResults = bufferResults;
            this.useExtended = useExtended;
            this.Protocol (  ) . CurrentCommand = this;
            // The finalizer closes with disposing false, which skips draining and only hands a
            // non-empty cursor name to AddNotification.
            this.commandText = commandText; } ~PgSqlResultReader (  ) { this.Close ( false ); }

        public void Dispose (  )
        {
            this.Close ( true );
        }

        /// <summary>
        /// Closing takes effect only once, because closed blocks repeats. With disposing true, a
        /// cursor reader calls FetchMore until it returns false and then calls ResetCommand. A
        /// PgSqlException with error code 57014 is swallowed only when IgnoreCancel is set; any
        /// other error propagates and leaves closed false.
        /// </summary>
        public void Close ( bool disposing )
        {
            // A disconnected reader, or one whose Close was armed by Execute, returns here.
            // skipClose is cleared, so it suppresses only a single call.
            if ( skipClose || ! this.IsConnected (  ) ) { skipClose = false; return; }

            if ( ! closed ) { if ( disposing ) { if ( this.UsesCursor (  ) ) { try { do { } while ( this.FetchMore (  ) ); }
                            catch ( PgSqlException ex ) {
                                if ( ! ( this.IgnoreCancel (  ) && ( ex.ErrorCode == "57014" ) ) ) throw;
                            } }

                        this.Protocol (  ) . ResetCommand ( this.Self (  ) ); } else if ( ! string.IsNullOrEmpty ( this.CursorName (  ) ) ) this.Protocol (  ) . AddNotification ( this.CursorName (  ) );

                closed = true; }
        }

        public int RowIndex (  ) { return rowIndex; }
        public void SetRowIndex ( int value ) { rowIndex = value; }

        /// <summary>
        /// Each row takes two entries in the pair layout and columnCount entries otherwise. With 3
        /// columns, 8 pair entries give 4 rows and 12 plain entries also give 4 rows. Zero columns
        /// or no row list give 0.
        /// </summary>
        public int RowCount (  ) { if ( this.UsesColumnPairs (  ) ) {
                    if ( columnCount != 0 && rowValues != null ) return rowValues . Count / 2; return 0; } if ( columnCount != 0 && rowValues != null ) return rowValues . Count / columnCount; return 0; }
        public int ColumnCount (  ) { return columnCount; }
        /// <summary>
        /// Besides setting the current value, this appends it as a new result-set entry.
        /// SetColumns, SetLastColumns and SetRowValues do the same for their own lists.
        /// </summary>
        public void SetColumnCount ( int value ) { columnCount = value; columnCountList . Add ( columnCount ); }
        public ColumnDescriptor[] Columns (  ) { return columns; }
        public void SetColumns ( ColumnDescriptor[] value ) { columns = value; columnsList . Add ( columns ); }
        public string CommandText (  ) { return commandText; }
        public void SetCommandText ( string value ) { commandText = value; }
        public int CurrentIndex (  ) { return currentIndex; }
        public long Offset (  ) { return offset; }
        public void SetOffset ( long value ) { offset = value; }
        public byte[][] RawValues () { return rawValues; }
        public void SetRawValues ( byte[][] value ) { rawValues = value; }
        public ProtocolHandler Protocol () { return protocol; }
        public bool BufferResults () { return bufferResults; }
        public void SetBufferResults ( bool value ) { bufferResults = value; }
        public int RecordTotal () { return recordTotal; }
        public void SetRecordTotal ( int value ) { recordTotal = value; }
        public bool UseExtended () { return useExtended; }
        public void SetUseExtended ( bool value ) { useExtended = value; }
        public bool IgnoreCancel () { return ignoreCancel; }
        public void SetIgnoreCancel ( bool value ) { ignoreCancel = value; }
        public bool IsConnected () { return isConnected; }
        public void SetConnected ( bool value ) { isConnected = value; }
        /// <summary>
        /// True when useExtended is set; otherwise true only when the protocol is at
        /// ProtocolVersion.Ver20.
        /// </summary>
        public bool UsesExtendedQuery () { if ( ! useExtended ) return this.Protocol (  ) .Version == ProtocolVersion.Ver20; return true; }
        /// <summary>
        /// For a cursor reader the answer depends on protocol state: states i and j return
        /// hasMoreResults, and any other state returns true. Without a cursor the result is true
        /// unless rowValues holds entries.
        /// </summary>
        public bool HasNoRows () { if ( this.UsesCursor (  ) ) {
                    if ( this.Protocol (  ) .State == ProtocolState.i || this.Protocol (  ) .State == ProtocolState.j ) return hasMoreResults; return true; } if ( rowValues != null ) return rowValues . Count == 0; return true; }
        public bool UsesCursor () { return usesCursor; }
        public void SetUsesCursor ( bool value ) { usesCursor = value; }
        public bool UsesHexBinary () { return usesHexBinary; }
        public void SetUsesHexBinary ( bool value ) { usesHexBinary = value; }
        /// <summary>
        /// Selects the SplitBinaryRow layout, which needs more than two columns and
        /// UsesExtendedQuery false. RowCount, GetFieldBytes and IsNullField all branch on this
        /// result.
        /// </summary>
        internal bool UsesColumnPairs () { if ( this.ColumnCount (  ) > 2 ) return ! this.UsesExtendedQuery (  ); return false; }
        internal string CursorName () { return cursorName; }
        internal void SetCursorName ( string value ) { cursorName = value; }
        internal int DataIndex () { return dataIndex; }
        internal void SetDataIndex ( int value ) { dataIndex = value; }
        internal ColumnDescriptor[] LastColumns () { return lastColumns; }
        internal void SetLastColumns ( ColumnDescriptor[] value ) { lastColumns = value; lastColumnsList . Add ( lastColumns ); }
        internal ArrayList RowValues () { return rowValues; }
        internal void SetRowValues ( ArrayList value ) { rowValues = value; rowValuesList . Add ( rowValues ); }
        internal byte[] Buffer () { return buffer; }
        internal void SetBuffer ( byte[] value ) { buffer = value; }
        private PgSqlResultReader Self () { return this; }

        /// <summary>
        /// Clears stored rows unless cursor names are in use, then hands the reader to the
        /// protocol: FinishCommand after dropping result sets on the extended path, OnCommandCancel
        /// otherwise. The first result set is then made current. In cursor mode a new byte source
        /// is created, and hasMoreResults records whether more than one result set was collected.
        /// </summary>
        public void Execute (  ) { skipClose = true; if ( cursorNames == null ) this.ClearRows (  ); if ( this.UsesExtendedQuery (  ) ) { this.ClearResultSets (  ); this.Protocol (  ) . FinishCommand ( this.Self (  ) , true ); } else this.Protocol (  ) . OnCommandCancel ( this.Self (  ) ); this.RestoreFirstResultSet (  ); if ( this.UsesCursor (  ) ) { byteSource = new Devart.Common.PgSqlByteSource ( 8192 , this.Protocol (  ) .ClientEncoding ); hasMoreResults = columnsList . Count > 1; } }

        /// <summary>
        /// The name is the sum of the absolute hash of the command text and this object's hash,
        /// written as a number and followed by the current tick count. For example, hashes 100 and
        /// 5 with tick count 777 give "105777". StartCommand is then called with this reader.
        /// </summary>
        public void AssignCursorName (  ) { cursorName = ( Math.Abs ( this . CommandText (  ) . GetHashCode (  ) ) + GetHashCode (  ) ) + Environment . TickCount . ToString (  ); this.Protocol (  ) . StartCommand ( this.Self (  ) ); }

        /// <summary>
        /// Acts only off the extended path while the reader is marked disconnected: it ends the
        /// command on the protocol and marks the reader connected again.
        /// </summary>
        public void PgSqlWireReader (  ) { if ( ! this.UsesExtendedQuery (  ) && ! this.IsConnected (  ) ) { this.Protocol (  ) . EndCommand ( this.Self (  ) ); this.SetConnected ( true ); } }

        /// <summary>
        /// Returns the array holding the field and where the field lies in it. In the pair layout
        /// the row's packed values array is returned with start and length read from its positions
        /// array; with 3 columns, column 1 uses positions[1] and positions[4], and the length may
        /// be negative. In the plain layout the field's own array comes back with start 0, or null
        /// with length 0. With no rows the result is null.
        /// </summary>
        public byte[] GetFieldBytes ( int row , int column , out int start , out int length ) { start = 0;
            length = 0; if ( rowValues == null ) return null; if ( this.UsesColumnPairs (  ) ) { int pairIndex = row * 2;

                int[] positions = ( int[] ) rowValues[ pairIndex ]; byte[] data = ( byte[] ) rowValues[ pairIndex + 1 ];
                start = positions[ column ]; length = positions[ column + columnCount ]; return data; } byte[] value = ( byte[] ) rowValues[ row * columnCount + column ];

            if ( value == null ) { length = 0; return null; }

            length = value . Length;
            return value; }

        /// <summary>
        /// Returns false at once for extended or buffered readers. Otherwise it empties the current
        /// rows (only the current list once cursor names exist), lets the protocol handle pending
        /// rows through OnCommandError and re-selects the first result set. It then reports state i
        /// for a cursor reader, or at least one row otherwise.
        /// </summary>
        public bool LoadResult (  ) { if ( this.UsesExtendedQuery (  ) || this.BufferResults (  ) ) return false; if ( cursorNames == null ) this.ClearRows (  ); else this.RowValues (  ) . Clear (  ); if ( this.HasPendingRows (  ) ) { this.Protocol (  ) . OnCommandError ( this.Self (  ) );
                this.RestoreFirstResultSet (  ); } if ( this.UsesCursor (  ) ) return this.Protocol (  ) .State == ProtocolState.i; return this.RowCount (  ) > 0; }

        public ColumnDescriptor[] GetColumns (  ) { return columns; }

        public ColumnDescriptor GetColumn ( int index ) { return columns[ index ]; }

        public ColumnDescriptor[] GetLastColumns (  ) { return lastColumns; }

        public ColumnDescriptor GetLastColumn ( int index ) { return lastColumns[ index ]; }

        public int ResultSetCount (  ) { return columnsList . Count; }

        /// <summary>
        /// Only unbuffered readers report pending rows; a buffered reader always answers false.
        /// </summary>
        public bool HasPendingRows (  ) { if ( ! this.BufferResults (  ) ) return hasPendingRows; return false; }

        public void SetHasPendingRows ( bool value ) { hasPendingRows = value; }

        /// <summary>
        /// In cursor-name mode the next cursor is fetched first, and a false result ends the
        /// sequence. Otherwise false comes at the last stored entry of columnsList or
        /// rowValuesList, or when there are no entries. On success every current field is reloaded
        /// from the lists at the new index, and lastColumns becomes null when its list is shorter.
        /// </summary>
        public bool MoveNextResultSet (  ) { if ( cursorNames != null ) { if ( ! this.FetchCursor ( currentIndex + 1 ) ) return false; } else if ( columnsList . Count == 0 || currentIndex == columnsList . Count - 1 ||
                currentIndex == rowValuesList . Count - 1 ) return false;
            currentIndex++; columns = ( ColumnDescriptor[] ) columnsList[ currentIndex ];
            rowValues = ( ArrayList ) rowValuesList[ currentIndex ];
            columnCount = ( int ) columnCountList[ currentIndex ];
            if ( lastColumnsList . Count > currentIndex ) lastColumns = ( ColumnDescriptor[] ) lastColumnsList[ currentIndex ]; else lastColumns = null;

            // Cursor readers keep hasMoreResults true until the last collected result set is
            // current.
            if ( this.UsesCursor (  ) ) hasMoreResults = currentIndex < columnsList . Count - 1; return true; }

        /// <summary>
        /// Indexes rowValues directly with a flat entry index, which matches only the plain layout.
        /// </summary>
        public bool IsNullValue ( int index ) { return rowValues[ index ] == null; }

        public bool IsNullField ( int row ,  int column ) { if ( this.UsesColumnPairs (  ) ) {
                    int pairIndex = row * 2;
                    // A negative length in the pair layout means NULL, so empty non-null values can
                    // be told apart from NULL in this mode.
                    return ( ( int[] ) rowValues[ pairIndex ] )[ column + columnCount ] < 0; } return rowValues[ row * columnCount + column ] == null; }

        /// <summary>
        /// Runs once, and only for a buffered single result set in which every column has type OID
        /// 1790. Each field is decoded as client-encoded text into a row-major array; fields for
        /// which GetFieldBytes returns null leave null slots. For example, 2 rows of 2 columns give
        /// 4 slots, with row 1 column 0 at index 2. Reset then drops the rows, and currentIndex
        /// becomes -1.
        /// </summary>
        public bool BuildCursorNames (  ) { if ( ! this.ContainsOnlyCursors (  ) || cursorNames != null ) return false;
            int start = 0;
            int length = 0;
            byte[] data = null;
            cursorNames = new string[ this.ColumnCount (  ) * this.RowCount (  ) ]; for ( int row = 0; row < this.RowCount (  ); row++ ) { for ( int column = 0; column < this.ColumnCount (  ); column++ ) {
                        data = this.GetFieldBytes ( row , column , out start , out length ); if ( data != null )
                            cursorNames[ row * this.ColumnCount (  ) + column ] = Devart.Common.EncodedText.a ( data , start , length , this.Protocol (  ) .ClientEncoding ); }
                }
            this.Reset (  );
            currentIndex = -1;
            return true; }

        /// <summary>
        /// Builds one FETCH ALL statement per stored name with the name in double quotes. Null
        /// names stay null, so indexes still line up with cursorNames.
        /// </summary>
        public string[] GetFetchCommands (  ) { if ( cursorNames == null || cursorNames.Length == 0 ) return new string[ 0 ];
            string[] commands = new string[ cursorNames.Length ]; for ( int i = 0;
                i < cursorNames.Length; i++ ) if ( cursorNames[ i ] != null ) commands[ i ] = string . Format ( "FETCH ALL FROM \"{0}\";" , cursorNames[ i ] ); else commands[ i ] = null; return commands; }

        /// <summary>
        /// A length of -1 returns null without reading. Lengths up to byteSource.g() reuse
        /// byteSource.d(), and larger ones get a new array; either way ReadBuffered fills the array
        /// from offset 0.
        /// </summary>
        public byte[] ReadBytes ( int length , out int read )
        { read = 0;

            if ( length == -1 ) return null;
            byte[] data = null; if ( length > byteSource.g (  ) ) data = new byte[ length ]; else data = byteSource.d (  );
            int received;
            this . Protocol (  )
                . ReadBuffered ( data , 0 , length , out received );

            return data; }

        /// <summary>
        /// A FillBuffer result of -2 is reported as -1, so callers never see -2. byteSource.l() is
        /// called on every path.
        /// </summary>
        public int ReadCount (  ) { int count = this.Protocol (  ) . FillBuffer (  ); if ( count == -2 ) count = -1;
            byteSource.l (  ); return count; }

        /// <summary>
        /// Calls ReadCount once per row to skip; a count of zero or less does nothing.
        /// </summary>
        public void SkipRows ( int count ) { while ( count-- > 0 ) this.ReadCount (  ); }

        /// <summary>
        /// Off the extended path, bytes are copied straight from the protocol into target. On the
        /// extended path each pass calls byteSource.c(5), reads from the protocol into
        /// byteSource.d() from f() up to g(), and then decodes that text as hex or escaped binary
        /// into target, moving index and count by the bytes produced. Passes stop once count
        /// reaches 0 or the protocol returns nothing.
        /// </summary>
        public int ReadBinary ( byte[] target ,  int index ,  int count ) { int received;
            if ( ! this.UsesExtendedQuery (  ) ) return this.Protocol (  ) . ReadBuffered ( target , index , count , out received ); int total = 0;

            bool more = true;
            int start = 0;
            int copied = 0; received = 0;
            bool next;
            for ( ;
                more ;
                more = next ){ byteSource.c ( 5 );
                start = byteSource.f (  );
                copied = this . Protocol (  )
                        . ReadBuffered ( byteSource.d (  ) , start , byteSource.g (  ) - start , out received );

                byteSource.a ( byteSource.e (  ) , start + copied ); if ( this.UsesHexBinary (  ) ) copied = PgSqlUtils.HexBinaryStringToBytes ( byteSource , target , index , count ); else copied = PgSqlUtils.EscapedBinaryStringToBytes ( byteSource , target , index , count ); index += copied;
                count -= copied;
                total += copied; next =  0 < count && received > 0; } return total; }

        /// <summary>
        /// The byte source is refilled from the protocol only when cdd() has reached h(), and e()
        /// is saved in position beforehand. An empty read with h() at 0 ends the loop. With a
        /// target, characters are copied in; with a null target they are only counted through
        /// d(count), which is how GetCharCount measures. The loop continues while count remains and
        /// h() is above 0.
        /// </summary>
        public int ReadChars ( char[] target ,  int index ,  int count ,
            out int position ) { int total = 0;

            bool more = true;
            int start = 0;
            int read = 0; position = 0;
            bool next;
            for ( ;
                more ;
                more = next ){ if ( byteSource.cdd (  ) >= byteSource.h (  ) ) { position = byteSource.e (  ); byteSource.c ( 5 );
                        start = byteSource.f (  );
                        int received;
                        read = this . Protocol ()
                                    . ReadBuffered ( byteSource.d (  ) , start , byteSource.g (  ) - start , out received ); byteSource.a ( 0 , start + read ); byteSource.k (  ); if ( received == 0 && byteSource.h (  ) == 0 ) { break; } }

                if ( target != null ) { read = byteSource.a ( target , index , count );
                    count -= read;
                    index += read;
                    total += read; } else { read = byteSource.d ( count ); count -= read; total += read; }

                next =  count > 0 && byteSource.h (  ) > 0; } return total; }

        /// <summary>
        /// Returns the decoded byte count for count bytes and sets skipped to the raw input
        /// consumed; off the extended path both are the SkipBuffered result. Hex text takes two
        /// characters per byte. Without a byte source an extra 2 are included, so count 10 skips 22
        /// and returns (22-2)/2 = 10; with a byte source 20 are skipped. Escaped text is decoded
        /// with a null target, and each pass adds f() minus b() to skipped.
        /// </summary>
        public int GetBinaryLength ( int count , out int skipped )
        {
            if ( ! this.UsesExtendedQuery (  ) ) { skipped = this.Protocol (  ) . SkipBuffered ( count ); return skipped; } if ( this.UsesHexBinary (  ) ) { if ( byteSource == null ) { skipped = this.Protocol (  ) . SkipBuffered ( count * 2 + 2 ); return ( skipped - 2 ) / 2; } skipped = this.Protocol (  ) . SkipBuffered ( count * 2 ); return skipped / 2; } skipped = 0;

            int total = 0;
            int received = 0; int start = 0; int read = 0;
            {
                bool more = true; bool next; for (  ; more ; more = next ) {
                    byteSource.c ( 5 );
                    start = byteSource.f (  ); read = this.Protocol (  ) . ReadBuffered ( byteSource.d (  ) , start , byteSource.g (  ) - start , out received );
                    byteSource.a ( 0 , start + read ); total += PgSqlUtils.EscapedBinaryStringToBytes ( byteSource , null , 0 , count - total ); skipped = skipped + ( byteSource.f (  ) - byteSource.b (  ) ); next =
                        total < count && received > 0; }
            } return total; }

        /// <summary>
        /// Outside UTF-8 the count goes to SkipBuffered as is. For UTF-8, ReadChars counts
        /// characters with a null target.
        /// </summary>
        public int GetCharCount ( int count ) { if ( this.Protocol (  ) .ClientEncoding != Encoding.UTF8 ) return this.Protocol (  ) . SkipBuffered ( count ); int position = 0; return this.ReadChars ( null , 0 , count , out position ); }

        /// <summary>
        /// Acts only in protocol state i, draining and then receiving until ready. If that added a
        /// result set, false is returned, so the drain loop in Close stops at a new result set;
        /// otherwise the result is true while the state is still i.
        /// </summary>
        public bool FetchMore (  ) { if ( this.Protocol (  ) .State == ProtocolState.i ) { this.Protocol (  ) . DrainBuffers (  ); int resultSets = this.ResultSetCount (  ); this.Protocol (  ) . ReceiveUntilReady ( false ); if ( this.ResultSetCount (  ) >
                    resultSets ) return false; return this.Protocol (  ) .State == ProtocolState.i; } return false; }

        /// <summary>
        /// Requires buffered results, exactly one result set, at least one row and one column, and
        /// type OID 1790 on every column.
        /// </summary>
        private bool ContainsOnlyCursors (  ) { if ( ! this.BufferResults (  ) ) return false; if ( this.ResultSetCount (  ) == 1 && this.RowCount (  ) > 0 && this.ColumnCount (  ) > 0 ) { for ( int i = 0; i < this.ColumnCount (  ); i++ ) if ( columns[ i ] . TypeOid != 1790 )
                        return false; return true; } return false; }
        /// <summary>
        /// An index past the end returns false. A named cursor becomes a FETCH ALL command executed
        /// on this reader, with AssignCursorName called first off the extended path. A null name
        /// adds an empty result set to all four lists, so the indexes stay aligned.
        /// </summary>
        private bool FetchCursor ( int index ) { if ( cursorNames.Length - 1 < index ) return false;
            string name = cursorNames[ index ];
            if ( name != null ) { commandText = string . Format ( "FETCH ALL FROM \"{0}\";" , name ); if ( ! this.UsesExtendedQuery (  ) ) this.AssignCursorName (  );

                this.Execute (  ); } else { rowValuesList . Add ( new ArrayList (  ) );
                columnsList . Add ( new ColumnDescriptor[ 0 ] );
                columnCountList . Add ( 0 );
                lastColumnsList . Add ( new ColumnDescriptor[ 0 ] ); } return true; }

        /// <summary>
        /// Input holds count fields, each a big-endian 32-bit length followed by that many bytes.
        /// The values array omits the 4-byte prefixes, and positions holds the starts followed by
        /// the lengths. For example, count 2 with lengths 3 and -1 means 11 data bytes, 3 value
        /// bytes and positions [0, 0, 3, -1].
        /// </summary>
        internal void SplitBinaryRow ( byte[] data ,  int count ,  ArrayList target ) { int[] positions = new int[ count * 2 ];
            byte[] values = new byte[ data.Length - count * 4 ];
            int source = 0;
            // Lengths of zero or below leave the start at 0 and copy nothing; IsNullField reads a
            // negative length as NULL.
            int destination = 0; for ( int i = 0; i < count; i++ ) { int length = PgSqlBinaryValueReader.ReadBigEndianInt32 ( data , source ); positions[ i + count ] = length; source += 4; if ( length > 0 ) { System.Buffer.BlockCopy ( data , source , values , destination , length ); positions[ i ] =
                        destination; source += length; destination += length; } }
            target . Add ( positions );
            target . Add ( values ); }

        /// <summary>
        /// Each list is consulted only when it has more than one entry; with a single entry, the
        /// Set call that added it also made it current.
        /// </summary>
        private void RestoreFirstResultSet (  ) { if ( columnsList . Count > 1 ) columns = ( ColumnDescriptor[] ) columnsList[ 0 ]; if ( lastColumnsList . Count > 1 ) lastColumns = ( ColumnDescriptor[] ) lastColumnsList[ 0 ];
            if ( rowValuesList . Count > 1 ) rowValues = ( ArrayList ) rowValuesList[ 0 ];
            if ( columnCountList . Count > 1 ) columnCount = ( int ) columnCountList[ 0 ]; }

        /// <summary>
        /// Empties the current row list and forgets the stored row lists while keeping the column
        /// lists. rowIndex returns to -1 and currentIndex to 0.
        /// </summary>
        private void ClearRows (  ) { if ( rowValues != null ) rowValues . Clear (  ); rowIndex = -1; currentIndex = 0; rowValuesList . Clear (  ); }
        /// <summary>
        /// Drops rows, every result set's columns, buffers, command text and indexes. cursorNames
        /// is kept, which lets BuildCursorNames call this and still fetch the cursors afterwards.
        /// </summary>
        internal void Reset (  ) { if ( rowValues != null ) rowValues . Clear (  ); lastColumns = null; buffer = null; rawValues = null; commandText = null; columnCount = 0; dataIndex = 0; rowIndex = -1; currentIndex = 0; lastColumnsList . Clear (  ); rowValuesList . Clear (  ); this.ClearResultSets (  );
            hasMoreResults = false; }
        internal void ClearResultSets (  ) { columns = null; columnsList . Clear (  ); columnCountList . Clear (  ); }
    }
}
