/*
 * Wraps DB2 client exceptions in a provider exception that keeps the original message, data
 * dictionary, native error code and error list. It survives serialization by storing its message
 * under the key "message". Wrap converts only DB2Exception instances, through the private
 * constructor, and hands any other exception back unchanged, so callers can rethrow whatever it
 * returns. Data and ErrorCode fall back to the base class values when no wrapped DB2Exception
 * supplied them.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using IBM.Data.DB2;

namespace Devart.Data.DB2
{
	[Serializable]
	internal class Db2BulkException : DbException, System.Runtime.Serialization.ISerializable
	{
		#region Constructors

		internal Db2BulkException() {}
		
		internal Db2BulkException(string message)
			: base(message)
		{
			this.message = message;
		}

		internal Db2BulkException(string message, Exception ex)
			: base(message, ex)
		{
			this.message = message;
		}

		/// <summary>
		/// Copies state from the wrapped exception; only a DB2Exception contributes an error code
		/// and an error list, so for any other exception ErrorCode keeps the base value.
		/// </summary>
		private Db2BulkException(Exception exception)
		{
			global::Devart.Common.CommonHelpers.a(exception, "exception");

			this.message = exception.Message;
			this.data = exception.Data;
			DB2Exception exc = exception as DB2Exception;
			if (exc != null)
			{
				this.errorCode = exc.ErrorCode;
				this.useNativeErrorCode = true;
				this.errors = DB2ErrorList.FromDb2Errors(exc.Errors);
			}
		}

		internal Db2BulkException(SerializationInfo si, StreamingContext context)
			: base(si, context)
		{
			global::Devart.Common.CommonHelpers.a(si, "si");

			this.message = (string)si.GetValue("message", typeof(string));
		}
		#endregion
		
		#region Methods

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			global::Devart.Common.CommonHelpers.a(info, "info");

			base.GetObjectData(info, context);
			// Message round-trips through this "message" entry, which the serialization
			// constructor reads back; both sides must use the same key and type.
			info.AddValue("message", this.message, typeof(string));
		}

		#endregion

		#region Internal Methods

		internal static Exception Wrap(Exception exception)
		{
			if (exception is DB2Exception)
				return new Db2BulkException(exception);

			return exception;
		}

		internal bool IsRetryable()
		{
			return false;
		}

		#endregion

		#region Private Class Members

		private int errorCode = 0;
		private DB2ErrorList errors = null;
		private string message = string.Empty;
		private System.Collections.IDictionary data = null;
		private bool useNativeErrorCode = false;
		#endregion

		#region Properties

		public override System.Collections.IDictionary Data
		{
			get
			{
				if (data == null)
					return base.Data;
				else
					return data;
			}
		}

		public override int ErrorCode
		{
			get
			{
				if (!useNativeErrorCode)
					return base.ErrorCode;
				else
					return errorCode;
			}
		}

		public override string Message
		{
			get
			{
				return message;
			}
		}

		/// <summary>
		/// Builds an empty list on first call when no DB2Exception supplied one, so callers never
		/// get null.
		/// </summary>
		public DB2ErrorList GetErrorCollection()
		{
			if (errors == null)
				errors = new DB2ErrorList();
			return errors;
		}

		public override string Source
		{
			get
			{
				return "Devart obleZa for DB2";
			}
		}

		#endregion
	}
}
