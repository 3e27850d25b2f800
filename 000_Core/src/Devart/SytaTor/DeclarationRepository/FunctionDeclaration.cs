using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A function: its category (Aggregate...), its result type and how a call to it is written.</summary>
    public class FunctionDeclaration : TypedDeclaration
    {
        public FunctionDeclaration(string name, BitSet type, ImageResource image, IDataTypeInfo dataTypeInfo, ILocation location)
            : base(name, type, image, dataTypeInfo, location)
        {
        }

        public string Category { get; set; }

        /// <summary>Called without an argument list (CURRENT_TIMESTAMP).</summary>
        public bool NoArguments { get; set; }

        public bool SkipParenthesesGeneration { get; set; }

        /// <summary>Its name is written only in the case it was declared in.</summary>
        public bool OnlyOriginalCase { get; set; }
    }
}
