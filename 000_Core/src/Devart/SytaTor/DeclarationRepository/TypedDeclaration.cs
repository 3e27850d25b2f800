using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A declaration of a data type (a variable, a parameter, a column); its type is resolved once named.</summary>
    public class TypedDeclaration : CompositeDeclaration, ITypedDeclaration
    {
        public TypedDeclaration(string name, BitSet type, ImageResource image, IDataTypeInfo dataTypeInfo, ILocation location)
            : base(name, type, image, location)
        {
            DataTypeInfo = dataTypeInfo;
        }

        public IDataTypeInfo DataTypeInfo { get; set; }

        public IDeclaration TypeDeclaration { get; set; }

        /// <summary>True while the type is known by name only and has not been looked up.</summary>
        public bool NeedResolve
        {
            get { return !IsResolved && DataTypeInfo != null; }
        }

        public bool IsResolved { get; set; }
    }
}
