/*
 * Wraps the provider connection base so that a connection string can be applied or replaced, the
 * connection opened without repeating, copied, and checked for being open. ApplyConnectionString
 * closes the connection before it swaps strings, so a change never reaches a live session.
 * Duplicate and ICloneable.Clone both go through the copy constructor.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

using Devart.Common;
using Devart.Data.ExactTarget;

namespace Devart.Data.ExactTarget {
	[Designer("Devart.Data.ExactTarget.Design.ExactTargetConnectionDesigner, Devart.Data.ExactTarget.Design")]
	[ToolboxBitmap(typeof(ExactTargetConnection), "Images.ExactTargetConnection.bmp")]
	[n("ExactTargetConnection_Description")]
	[DesignerSerializer("Devart.Data.ExactTarget.Design.ExactTargetConnectionSerializer, Devart.Data.ExactTarget.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[DesignTimeVisible(true)]
	[ToolboxItem(true)]
	internal sealed class ExactTargetConnection : ProviderConnection, ICloneable {
		public ExactTargetConnection()
			: base((ConnectionOptions)ConnectionDefaults.a) {
		}

		public ExactTargetConnection(string connectionString)
			: this() {
			ApplyConnectionString(connectionString);
		}

		internal ExactTargetConnection(ExactTargetConnection connection)
			: base(connection) {
		}

		public string ReadConnectionString() {
			return base.ConnectionString;
		}

		public void ApplyConnectionString(string value) {
			// An identical string returns early and leaves an open connection open. Any difference
			// closes the connection first, so the new value applies only on the next Open.
			if (ReadConnectionString() != value) {
				Close();
				base.ConnectionString = value;
			}
		}

		/// <summary>
		/// Open reaches the base only when the state is not Open, so a second call on an open
		/// connection does nothing.
		/// </summary>
		public override void Open() {
			if (State != ConnectionState.Open)
				base.Open();
		}

		public ExactTargetConnection Duplicate() {
			return new ExactTargetConnection(this);
		}

		object ICloneable.Clone() {
			return this.Duplicate();
		}

		public ProviderCommand CreateTypedCommand() {
			return (ProviderCommand)CreateDbCommand();
		}

		protected override DbProviderFactory DbProviderFactory {
			get { return w.a; }
		}

		#region Misc
		/// <summary>
		/// Throws InvalidOperationException with the "ConnMustOpen" message whenever the state is
		/// anything but Open, including Connecting or Broken.
		/// </summary>
		public void VerifyOpen() {
			if(State != ConnectionState.Open)
				throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1283177.g.a("ConnMustOpen"));
			((ProviderSession)this.f().c()).c();
        }
		#endregion
	}
}
