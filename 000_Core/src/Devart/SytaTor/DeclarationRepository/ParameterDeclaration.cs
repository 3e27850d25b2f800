using System.Data;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A parameter of a routine: its direction, and its text as declared.</summary>
    public class ParameterDeclaration : TypedDeclaration
    {
        public ParameterDeclaration(string name, IDataTypeInfo dataTypeInfo, ParameterDirection direction, ILocation location)
            : base(name, DeclarationType.Parameter, default(ImageResource), dataTypeInfo, location)
        {
            Direction = direction;
        }

        public ParameterDirection Direction { get; set; }

        /// <summary>The parameter's declaration text, or its name when none was kept.</summary>
        public string Text
        {
            get { return GetProperty<string>("Text") ?? Name; }
        }
    }
}
