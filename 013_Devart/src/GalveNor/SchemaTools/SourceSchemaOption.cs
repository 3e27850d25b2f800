/*
 * Holds a source database name and two flags as plain fields behind get/set properties.
 */
namespace GalveNor.SchemaTools
{
    class SourceSchemaOption
    {
        string sourceDatabase;
        bool includeData;
        bool dropIfExists;

        /// <summary>
        /// Setters store any value, including null, without checks.
        /// </summary>
        public string SourceDatabase { get => sourceDatabase; set => sourceDatabase = value; }
        public bool IncludeData { get => includeData; set => includeData = value; }
        public bool DropIfExists { get => dropIfExists; set => dropIfExists = value; }

    }
}
