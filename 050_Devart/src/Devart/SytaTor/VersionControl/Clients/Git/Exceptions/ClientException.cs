/*
 * Exception for Git client failures that can carry an ErrorId. The message-only constructor
 * defaults it to UnexpectedErrorId; the inner-exception constructor never sets it.
 */
using System;

namespace Devart.SytaTor.VersionControl.Clients.Git.Exceptions
{
	class ClientException : Exception
	{
		private readonly ErrorId errorId;


		public ClientException(string message, ErrorId errorId = ErrorId.UnexpectedErrorId)
			: base(message)
		{
			this.errorId = errorId;
		}

		public ClientException(string message, Exception innerException)
			: base(message, innerException)
		{
		}


		public ErrorId ErrorId
		{
			get { return this.errorId; }
		}
	}
}
