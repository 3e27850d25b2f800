using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;

namespace Devart.Data.Bigcommerce
{
	/// <summary>
	/// Represents an open connection to a data source.
	/// </summary>
	[DesignerSerializer("Devart.Data.Bigcommerce.Design.BigcommerceConnectionSerializer, Devart.Data.Bigcommerce.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[LocalizedDescription("BigcommerceConnection_Description")]
	[Designer("Devart.Data.Bigcommerce.Design.BigcommerceConnectionDesigner, Devart.Data.Bigcommerce.Design")]
	[ToolboxBitmap(typeof(BigcommerceConnection2), "Images.BigcommerceConnection.bmp")]
	[DesignTimeVisible(true)]
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[ToolboxItem(true)]
	internal class BigcommerceConnection2 : DataConnection, IDbConnection, IDisposable, ICloneable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BigcommerceConnection2"/> class.
		/// </summary>
		public BigcommerceConnection2()
			: base(BigcommerceProviderInfo.Instance)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BigcommerceConnection2"/> class with the specified connection string.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		public BigcommerceConnection2(string connectionString)
			: this()
		{
			// Goes through the property below, which closes any open connection when the string
			// changes.
			ConnectionString = connectionString;
		}

		/// <summary>
		/// Initializes from another <see cref="BigcommerceConnection2"/>.
		/// </summary>
		/// <param name="connection"><see cref="BigcommerceConnection2"/> to copy.</param>
		internal BigcommerceConnection2(BigcommerceConnection2 connection)
			: base(connection)
		{
		}

		/// <summary>
		/// The connection string with parameters delimited by semicolons.
		/// </summary>
		public string ConnectionString
		{
			get => base.ConnectionString;
			set
			{
				// Setting the same string again keeps an open connection open; a different string
				// closes it first.
				if (base.ConnectionString != value)
				{
					Close();
					base.ConnectionString = value;
				}
			}
		}

		/// <summary>
		/// Opens the connection to the database.
		/// </summary>
		public override void Open()
		{
			// Calling Open on an already open connection does nothing instead of failing.
			if (State != ConnectionState.Open)
			{
				base.Open();
			}
		}

		/// <summary>
		/// Creates a copy of the <see cref="BigcommerceConnection2"/>.
		/// </summary>
		/// <returns><see cref="BigcommerceConnection2"/>.</returns>
		public BigcommerceConnection2 CloneConnection()
		{
			// Copies through the base copy constructor and does not open the new connection.
			return new BigcommerceConnection2(this);
		}

		object ICloneable.Clone()
		{
			return CloneConnection();
		}

		/// <summary>
		/// Creates and returns a <see cref="BigcommerceCommand"/> object associated with the connection.
		/// </summary>
		/// <returns>A <see cref="BigcommerceCommand"/> object.</returns>
		public BigcommerceCommand CreateBigcommerceCommand()
		{
			// The cast relies on the base creating commands of this provider's type.
			return (BigcommerceCommand)CreateDbCommand();
		}

		/// <summary>
		/// Returns the provider factory instance.
		/// </summary>
		protected override System.Data.Common.DbProviderFactory DbProviderFactory => BigcommerceProviderFactory.Instance;
	}
}
