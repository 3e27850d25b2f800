using System.Collections.Generic;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>An index or key of a table: the names of its columns, and whether it is the primary key.</summary>
    public class IndexDeclaration : Declaration
    {
        private readonly List<string> columns = new List<string>();

        public IndexDeclaration(string name, ILocation location, IEnumerable<string> columns, bool isPrimaryKey)
            : base(name, DeclarationType.Index, default(ImageResource), location)
        {
            this.columns.AddRange(columns);
            IsPrimaryKey = isPrimaryKey;
        }

        public IList<string> Columns
        {
            get { return columns; }
        }

        public bool IsPrimaryKey { get; private set; }

        /// <summary>The index stands for a unique constraint (the loader that reads it says so).</summary>
        public bool IsUniqueConstraint { get; set; }
    }
}
