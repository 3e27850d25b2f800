using System;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Defines a tree list node.
    /// </summary>
    public class ServersInfoNodeValue
    {
        /// <summary>
        /// The node id.
        /// </summary>
        private Guid id;
        /// <summary>
        /// The parent node id.
        /// </summary>
        private Guid parentid;
        /// <summary>
        /// The node value.
        /// </summary>
        private string value;
        /// <summary>
        /// The node type.
        /// </summary>
        private ServerInfoNodeType nodeType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServersInfoNodeValue" /> class.
        /// </summary>
        /// <param name="id">A tree list node id.</param>
        /// <param name="parentid">A parent tree list node id.</param>
        /// <param name="value">A tree list node value.</param>
        /// <param name="nodeType">A tree list node type.</param>
        public ServersInfoNodeValue(Guid id, Guid parentid, string value, ServerInfoNodeType nodeType)
        {
            // Nothing here checks the ids; a parent id that matches no node's id makes this a root
            // node once the tree is built.
            this.id = id;
            this.parentid = parentid;
            this.value = value;
            this.nodeType = nodeType;
        }

        /// <summary> 
        /// Initializes a new instance of the <see cref="ServersInfoNodeValue" /> class.. </summary>
        public ServersInfoNodeValue()
        {
            // A node made with this constructor is hidden by the filter and is used as the
            // placeholder that holds a typed value. Its id stays Guid.Empty unless it is set
            // later.
            this.nodeType = ServerInfoNodeType.NotVisible;
        }

        /// <summary>
        /// Gets or sets a tree list node id. 
        /// </summary>
        /// <value>A tree list node id.</value>
        public Guid ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Gets or sets a parent tree list node id. 
        /// </summary>
        /// <value>A parent tree list node id.</value>
        public Guid ParentID
        {
            get
            {
                return this.parentid;
            }
            set
            {
                this.parentid = value;
            }
        }
        /// <summary> 
        /// Gets or sets a tree list node value. 
        /// </summary>
        /// <value>A tree list node value.</value>
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Gets or sets a tree list node type. 
        /// </summary>
        /// <value>A tree list node type.</value>
        public ServerInfoNodeType NodeType
        {
            get
            {
                return this.nodeType;
            }
            set
            {
                this.nodeType = value;
            }
        }
    }
}
