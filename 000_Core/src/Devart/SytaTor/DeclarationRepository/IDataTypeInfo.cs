using Devart.Shell.Common;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A data type as a declaration names it: its text, the type declaration it is looked up as, and its default value.</summary>
    public interface IDataTypeInfo
    {
        string Name { get; }

        string DefaultValue { get; }

        /// <summary>The type's text, its words cased by the formatter when one is given.</summary>
        string GetTypeString(ICodeFormatter formatter = null);

        /// <summary>The (qualified) name to look the type up by.</summary>
        string GetSearchName();

        /// <summary>The kinds of declarations the type may be.</summary>
        BitSet GetSearchTypes();
    }
}
