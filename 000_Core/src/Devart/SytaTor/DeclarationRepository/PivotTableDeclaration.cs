using System.Collections.Generic;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The result of a PIVOT: its source's columns less those that the pivot takes, and the pivot's own columns as members.</summary>
    public class PivotTableDeclaration : CompositeDeclaration
    {
        private readonly List<string> excludeColumns = new List<string>();

        public PivotTableDeclaration(string name, ImageResource image, ILocation location)
            : base(name, DeclarationType.Table, image, location)
        {
        }

        /// <summary>The names of the source's columns that the pivot consumes (its value and pivot columns).</summary>
        public IList<string> ExcludeColumns
        {
            get { return excludeColumns; }
        }
    }
}
