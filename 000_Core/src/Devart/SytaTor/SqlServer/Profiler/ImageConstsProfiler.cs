namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// The image of each plan operator, named after its physical operation (037's RelOperationViewModel looks a field up by the operator's name; an operator without a field takes 10277). The profiler's image strip (10200 to 10282) was not shipped: the operators take the numbers its statements (10259 to 10277), cursors (10200) and column store scan (10210) leave, the commonest first.
    /// </summary>
    internal static class ImageConstsProfiler
    {
        public const int ClusteredIndexScan = 10201;
        public const int ClusteredIndexSeek = 10202;
        public const int IndexScan = 10203;
        public const int IndexSeek = 10204;
        public const int TableScan = 10205;
        public const int RIDLookup = 10206;
        public const int KeyLookup = 10207;
        public const int NestedLoops = 10208;
        public const int HashMatch = 10209;
        public const int MergeJoin = 10211;
        public const int Sort = 10212;
        public const int StreamAggregate = 10213;
        public const int ComputeScalar = 10214;
        public const int Filter = 10215;
        public const int Top = 10216;
        public const int Parallelism = 10217;
        public const int ConstantScan = 10218;
        public const int Concatenation = 10219;
        public const int Segment = 10220;
        public const int SequenceProject = 10221;
        public const int TableSpool = 10222;
        public const int IndexSpool = 10223;
        public const int RowCountSpool = 10224;
        public const int Assert = 10225;
        public const int Bitmap = 10226;
        public const int ClusteredIndexInsert = 10227;
        public const int ClusteredIndexUpdate = 10228;
        public const int ClusteredIndexDelete = 10229;
        public const int ClusteredIndexMerge = 10230;
        public const int ClusteredUpdate = 10231;
        public const int IndexInsert = 10232;
        public const int IndexUpdate = 10233;
        public const int IndexDelete = 10234;
        public const int TableInsert = 10235;
        public const int TableUpdate = 10236;
        public const int TableDelete = 10237;
        public const int TableMerge = 10238;
        public const int Insert = 10239;
        public const int Split = 10240;
        public const int Collapse = 10241;
        public const int Sequence = 10242;
        public const int TableValuedFunction = 10243;
        public const int WindowSpool = 10244;
        public const int WindowAggregate = 10245;
        public const int AdaptiveJoin = 10246;
        public const int ColumnstoreIndexScan = 10247;
        public const int RemoteQuery = 10248;
        public const int RemoteScan = 10249;
        public const int RemoteIndexScan = 10250;
        public const int RemoteIndexSeek = 10251;
        public const int RemoteInsert = 10252;
        public const int RemoteUpdate = 10253;
        public const int RemoteDelete = 10254;
        public const int DeletedScan = 10255;
        public const int InsertedScan = 10256;
        public const int LogRowScan = 10257;
        public const int MergeInterval = 10258;
        public const int OnlineIndexInsert = 10278;
        public const int ParameterTableScan = 10279;
        public const int Print = 10280;
        public const int Put = 10281;
        public const int Rank = 10282;
    }
}
