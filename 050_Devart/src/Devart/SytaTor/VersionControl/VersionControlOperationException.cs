using System;

namespace Devart.SytaTor.VersionControl
{
	class VersionControlOperationException : Exception
	{
		readonly ErrorDetailedInfo errorDetailedInfo;

		/// <summary>
		/// When the caller passes no detailed info, the field holds the type's default value.
		/// </summary>
		public VersionControlOperationException(string message, ErrorDetailedInfo errorDetailedInfo = default(ErrorDetailedInfo)) : base(message)
		{
			this.errorDetailedInfo = errorDetailedInfo;
		}

		/// <summary>
		/// This overload never sets the detailed info, so DetailedInfo returns that type's default.
		/// </summary>
		public VersionControlOperationException(string message, Exception innerException) : base(message, innerException)
		{ }

		public ErrorDetailedInfo DetailedInfo => errorDetailedInfo;
	}
}
