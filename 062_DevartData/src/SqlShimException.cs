/*
 * Abstract serializable base for database exceptions, derived from DbException. It takes a message
 * and inner exception, or serialization data. Only derived classes can set IsFatal.
 */
#region Using Directives

using System;
using System.Data.Common;
using System.Reflection;
using System.Security.Permissions;
using System.Runtime.Serialization;

#endregion

namespace Devart.Data
{
	[Serializable]
	[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
	[Obfuscation(Feature = "", StripAfterObfuscation = true)]
	abstract class SqlShimException : DbException
	{
		#region Constructors and Destructor

		internal SqlShimException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		internal SqlShimException(SerializationInfo si, StreamingContext context)
			: base(si, context)
		{
		}

		#endregion

		#region Properties and Indexers

		public bool IsFatal { get; protected set; }

		#endregion
	}
}
