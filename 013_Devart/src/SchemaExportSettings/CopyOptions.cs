/*
 * A mutable settings bag with no logic; unset values default to null and false.
 */
namespace SchemaExportSettings {

    internal class CopyOptions {
        public string SourceDatabase { get; set; }
        public bool IncludeData { get; set; }
        public bool DropIfExists { get; set; }
    }
}
