/*
 * Holds one remembered choice of source database with its include-data and drop-if-exists flags,
 * matched to items by name.
 */
namespace tD
{
    class DatabaseSelection
    {
        private string sourceDatabase;
        private bool includeData;
        private bool dropIfExists;
        public string SourceDatabase { get => sourceDatabase; set => sourceDatabase = value; }
        public bool IncludeData { get => includeData; set => includeData = value; }
        public bool DropIfExists { get => dropIfExists; set => dropIfExists = value; }
    }
}
