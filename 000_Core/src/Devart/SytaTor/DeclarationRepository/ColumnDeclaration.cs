using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A column of a table source, with its data type and an optional label (a mapped name and its image).</summary>
    public class ColumnDeclaration : TypedDeclaration, IColumnDeclaration
    {
        /// <summary>The image a column is shown with.</summary>
        public static ImageResource ColumnImage { get; set; } = ImageResource.Empty;

        public ColumnDeclaration(string name, IDataTypeInfo dataTypeInfo, ILocation location)
            : base(name, DeclarationType.Column, ColumnImage, dataTypeInfo, location)
        {
        }

        /// <summary>A value can be written to it: it is neither an identity nor a computed column.</summary>
        public bool IsEditable
        {
            get { return !GetProperty<bool>("IsIdentity") && !GetProperty<bool>("IsComputed"); }
        }

        public string Label { get; set; }

        public ImageResource LabelImage { get; set; }

        /// <summary>A new column of this class, name and place, that Clone fills with the rest.</summary>
        protected virtual ColumnDeclaration CreateClone()
        {
            return new ColumnDeclaration(Name, DataTypeInfo, Location);
        }

        public override object Clone()
        {
            ColumnDeclaration clone = CreateClone();
            clone.CopyFrom(this);
            return clone;
        }

        private void CopyFrom(ColumnDeclaration source)
        {
            CloneFrom(source);
            Parent = source.Parent;
            Image = source.Image;
            Description = source.Description;
            Priority = source.Priority;
            CompletionAlias = source.CompletionAlias;
            Label = source.Label;
            LabelImage = source.LabelImage;
            DataTypeInfo = source.DataTypeInfo;
            TypeDeclaration = source.TypeDeclaration;
            IsResolved = source.IsResolved;
        }
    }
}
