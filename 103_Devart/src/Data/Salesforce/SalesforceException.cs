/*
 * Carries provider errors as a DbException with a numeric code, a cause string and an optional
 * error collection. Constructors chain so that every constructor taking a code first sets Cause to
 * "Unexpected" and then overrides it when a cause is given. The serialization constructor reads
 * back the three extra values under the same keys that GetObjectData writes.
 */
using System;
using System.Runtime.Serialization;
using System.Data.Common;
using System.Text;


namespace Devart.Data.Salesforce
{
    [Serializable]
    internal class SalesforceException : DbException
    {
        #region Constructors

        /// <summary>
        /// Sets no code or cause, so Code stays 0 and Cause and Errors stay null.
        /// </summary>
        internal SalesforceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        internal SalesforceException(string message, int errorCode)
            : base(message)
        {
            Code = errorCode;
            // Default cause, used when the caller passes only a message and a code.
            Cause = "Unexpected";
        }

        internal SalesforceException(string message, int errorCode, string cause)
            : this(message, errorCode)
        {
            Cause = cause;
        }

        internal SalesforceException(string message, int errorCode, ErrorCollection errors)
            : this(message, errorCode)
        {
            Errors = errors;
        }

        internal SalesforceException(string message, int errorCode, string cause, ErrorCollection errors)
            : this(message, errorCode, cause)
        {
            Errors = errors;
        }

        internal SalesforceException(SerializationInfo si, StreamingContext context)
            : base(si, context)
        {
            // These keys must match the ones written in GetObjectData, or deserialization throws.
            Code = si.GetInt32("code");
            Cause = si.GetString("cause");
            Errors = (ErrorCollection)si.GetValue("errors", typeof(ErrorCollection));
        }

        #endregion

        #region Properties

        public int Code { get; private set; }
        public string Cause { get; private set; }
        public ErrorCollection Errors { get; private set; }

        #endregion

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first so the message and inner exception survive alongside the
            // extra fields.
            base.GetObjectData(info, context);
            info.AddValue("code", Code, typeof(int));
            info.AddValue("cause", Cause, typeof(string));
            info.AddValue("errors", Errors, typeof(ErrorCollection));
        }
    }
}
