/*
 * Implements the server-information and property-provider members with fixed answers: the version
 * number is 0, property reads return null, no property is reported as supported, and the remaining
 * members throw NotImplementedException.
 */
namespace Devart.SytaTor.ZalbeLia {
	using System;
	using Devart.SytaTor.Data;
	using Devart.SytaTor.Data.Formatting;

	// This class do not implemented
	public class ServerInformationStub : IServerInformation {
		#region IServerInformation Members
		#region Unimplemented Server Version information
		public string ServerVersion {
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Answers 0 instead of throwing, so code that reads only the version number gets a value.
		/// </summary>
		public int ServerVersionNumber {
			get { return 0; }
		}
		#endregion

		public Guid Provider {
			get { throw new NotImplementedException(); }
		}

		public void Refresh(IDbConnectionExtension connection) {
			throw new NotImplementedException();
		}
		#endregion

		#region IPropertyProvider Members
		public object GetProperty(string propertyName, params object[] args) {
			return null;
		}
		#endregion

		#region IServerInformation Members


		public int GetServerVersionNumber(string serverVersion) {
			throw new NotImplementedException();
		}

		#endregion

		#region IPropertyProvider Members


		public object GetProperty(string propertyName) {
			return null;
		}

		/// <summary>
		/// Reports false for every name, consistent with both GetProperty overloads returning null.
		/// </summary>
		public bool IsPropertySupported(string propertyName) {
			return false;
		}

		public void SetProperty(string propertyName, object value) {
			throw new NotImplementedException();
		}

		#endregion
	}
}
