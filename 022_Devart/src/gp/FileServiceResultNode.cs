using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell.Common;

namespace gp
{
    /// <summary>
    /// Represte's file node for rerefactor result nodes
    /// </summary>
    internal class FileServiceResultNode : ContentProvidingRefactorTreeNode
    {
        private readonly Hoi nodeType;

        /// <summary>
        /// Null for roots other than the declarations root, so they supply no content moniker;
        /// UpdateContent then skips them.
        /// </summary>
        private string fileMoniker;

        /// <summary>
        /// Set only for the declarations root, which passes it to the declaration renderer to pick
        /// its icon.
        /// </summary>
        private readonly BitSet declarationType;

        /// <summary>
        /// Initializes a new instance of FileServiceResultNode
        /// </summary>
        /// <param name="name">The name of the node</param>
        /// <param name="parent">The parent of the node</param>
        /// <param name="type">The type of the node</param>
        /// <param name="declarationType">The bitmask for refactor object</param>
        public FileServiceResultNode( string name, RefactorTreeNode parent = null, Hoi type = Hoi.String, BitSet declarationType = null ) : base( name, null, parent )
        {
            nodeType  = type;
            this.declarationType = declarationType;
        }

        /// <summary>
        /// Gets the name of node
        /// </summary>
        public string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        /// <summary>
        /// Gets monikier for a node
        /// </summary>
        public override string Moniker
        {
            get { return FileMoniker; }
        }

        /// <summary>
        /// Gets the node type
        /// </summary>
        public Hoi NodeType
        {
            get { return this.nodeType; }
        }

        /// <summary>
        /// Gets or sets the file moniker for the node
        /// </summary>
        public string FileMoniker
        {
            get { return this.fileMoniker; }
            set { this.fileMoniker = value; }
        }

        /// <summary>
        /// Gets the bitmask for refactor object
        /// </summary>
        public BitSet DeclarationType
        {
            get { return this.declarationType; }
        }
    }
}
