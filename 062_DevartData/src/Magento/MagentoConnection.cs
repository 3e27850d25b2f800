using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

namespace Devart.Data.Magento
{
	/// <summary>
	/// Represents a connection to a Magento database.
	/// </summary>
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[DesignerSerializer("Devart.Data.Magento.Design.MagentoConnectionSerializer, Devart.Data.Magento.Design",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[ToolboxItem(true)]
	[Designer("Devart.Data.Magento.Design.MagentoConnectionDesigner, Devart.Data.Magento.Design")]
	[DesignTimeVisible(true)]
	[ResDescription("MagentoConnection_Description")]
	[ToolboxBitmap(typeof(MagentoConnection), "Images.MagentoConnection.bmp")]
	public sealed class MagentoConnection : SqlShimConnection, System.ICloneable
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MagentoConnection"/> class.
		/// </summary>
		public MagentoConnection()
            : base(MagentoConnectionFactory.SingletonInstance)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MagentoConnection"/> class with the supplied connection string.
		/// </summary>
		/// <param name="connectionString">The connection string that includes the source database name, and other parameters needed to establish the initial connection.</param>
		public MagentoConnection(string connectionString)
			: this()
		{
			ConnectionString = connectionString;
		}

        /// <summary>
        /// Used by Clone; the copied state comes from the base copy constructor.
        /// </summary>
        internal MagentoConnection(MagentoConnection connection)
            : base(connection)
        {
        }

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the string to use to open a database connection.<br></br>
		/// Default value is string.Empty.
		/// </summary>
		/// <exception cref="InvalidOperationException">The connection string was set while the connection was open.</exception>
		/// <exception cref="ArgumentException">The connection string is incorrect.<br></br>
		/// See the user's guide for a description of the supported connection string values.</exception>
		[Editor("Devart.Data.Magento.Design.MagentoConnectionStringEditor, Devart.Data.Magento.Design",
			"System.Drawing.Design.UITypeEditor, System.Drawing")]
		[ResDescription("DbConnectionString_ConnectionString")]
		[DefaultValue("")]
		[Category("Data")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public new string ConnectionString
		{
			get { return base.ConnectionString; }
			set
			{
				// Changing the string closes an open connection first, so the new options never
				// apply to a live session. Setting the same value keeps the connection open.
				if (ConnectionString != value)
				{
					Close();
					base.ConnectionString = value;
				}
			}
		}

        #endregion

		#region Methods

        public override void Open()
		{
		    // Calling Open on an already open connection does nothing instead of throwing.
		    if (State != ConnectionState.Open)
		        base.Open();
		}

		/// <summary>
		/// Implements <see cref="T:System.ICloneable"/>.
		/// </summary>
		public new MagentoConnection Clone()
		{
			return new MagentoConnection(this);
		}

		object System.ICloneable.Clone()
		{
			return Clone();
		}
        
        /// <summary>
        /// Creates and returns a <see cref="MagentoCommand"/> object associated with the <see cref="MagentoConnection"/>.
        /// </summary>
        /// <returns>A <see cref="MagentoCommand"/> object.</returns>
        public new MagentoCommand CreateCommand()
        {
            // The cast assumes the base creates commands through MagentoProviderFactory.
            return (MagentoCommand)CreateDbCommand();
        }
			
        #endregion

		#region Implementation

        protected override DbProviderFactory DbProviderFactory
        {
            get
            {
				return Devart.Data.Magento.MagentoProviderFactory.Instance;
            }
        }

		#endregion
	}
}
