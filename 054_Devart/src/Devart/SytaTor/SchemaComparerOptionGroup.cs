/*
 * Keeps persisted options for schema comparison and for an external comparer: an engine id, a path
 * and an argument template. Each field has Category "General" and pairs PersistentAttribute with a
 * DefaultValue equal to its initializer.
 */
using Devart.Shell; using Devart.Shell.Common.OptionGroup;
namespace Devart.SytaTor
{
    using System.ComponentModel;

    internal sealed class SchemaComparerOptionGroup : OptionGroup
    {
        [PersistentAttribute()]
        [Category("General")]
        [Description("SchemaComparerOption_UseSchemaNamePrefix")]
        [DefaultValue(false)]
        public bool UseSchemaNamePrefix = false;

        [PersistentAttribute()]
        [Category("General")]
        [Description("SchemaComparerOption_CheckInconsistency")]
        [DefaultValue(false)]
        public bool CheckInconsistency = false;

        /// <summary>
        /// string.Empty and the DefaultValue "" are the same value, so an unset engine id counts as
        /// the default.
        /// </summary>
        [Category("General")]
        [Description("SchemaComparerOption_UseComparer")]
        [DefaultValue("")]
        [PersistentAttribute()]
        public string ComparerEngineId = string.Empty;

        [PersistentAttribute()]
        [Category("General")]
        [Description("SchemaComparerOption_ComparerLocation")]
        [DefaultValue("")]
        public string ComparerPath = "";			
				
        /// <summary>
        /// The template holds two tokens, %file1% and %file2%, separated by a space; the attribute
        /// and the verbatim initializer hold identical text and must change together.
        /// </summary>
        [DefaultValue("%file1% %file2%")]
        [PersistentAttribute()]
        [Category("General")]
        [Description("SchemaComparerOption_CommandLineArgs")]
        public string ComparerArgs = @"%file1% %file2%";

        [DefaultValue(true)]
        [Category("General")]
        [PersistentAttribute()]
        [Description("SchemaComparerOption_CheckAutoIncrement")]
        public bool CheckAutoIncrement = true;

        [PersistentAttribute()]
        [Description("SchemaComparerOption_UseDelimiter")]
        [Category("General")]
        [DefaultValue(true)]
        public bool UseDelimiter = true;
    }
}
