using Devart.Shell.Common;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A data type by name (int, varchar(50), dbo.MyTableType), with its arguments and default value.</summary>
    public class DataTypeInfo : IDataTypeInfo
    {
        public DataTypeInfo(string name, string arguments = null, string defaultValue = null)
        {
            Name = name;
            Arguments = arguments;
            DefaultValue = defaultValue;
        }

        public string Name { get; private set; }

        /// <summary>The text in brackets after the name (50 in varchar(50)), or null.</summary>
        public string Arguments { get; private set; }

        public string DefaultValue { get; private set; }

        /// <summary>A record of a table's row (a type named as table%ROWTYPE).</summary>
        public bool IsRowType
        {
            get { return Name != null && Name.EndsWith("%ROWTYPE", System.StringComparison.OrdinalIgnoreCase); }
        }

        public string GetTypeString(ICodeFormatter formatter = null)
        {
            return string.IsNullOrEmpty(Arguments) ? Name : Name + "(" + Arguments + ")";
        }

        public string GetSearchName()
        {
            return Name;
        }

        public BitSet GetSearchTypes()
        {
            return DeclarationType.AllDataTypes;
        }
    }
}
