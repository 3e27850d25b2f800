/*
 * Represents one entry in a connection picker: either a named, non-null connection manager or one
 * of two static placeholders that carry no connection and set a flag instead. ToString returns the
 * name, so the entry can be shown as text directly.
 */
using System;
using System.Windows.Forms;

using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Salesforce.Design {
	internal class ConnectionOption {

		private readonly string first;

		private readonly ConnectionManager second;

		private readonly bool third;

		private readonly bool fourth;

		/// <summary>
		/// Private, so only the two static placeholders use it; the value string picks which flag
		/// is set, and Connection stays null. Any other value would set neither flag.
		/// </summary>
		private ConnectionOption(string name, string value) {
			first = name;
			if (value == "NotSelected")
				third = true;
			else if (value == "CreateNewConn")
				fourth = true;
		}

		public ConnectionOption(string name, ConnectionManager conn) {
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");
			if (conn == null)
				throw new ArgumentNullException("conn");
			first = name;
			second = conn;
		}

		public override string ToString() => first;

		public bool IsNotSelected
			=> third;

		public bool IsCreateNewConn
			=> fourth;

		public ConnectionManager Connection
			=> second;

		public static ConnectionOption NotSelected = new ConnectionOption("<Connection Manager is not selected>", "NotSelected");

		public static ConnectionOption CreateNew = new ConnectionOption(
			"<Create New Salesforce Connection Manager...>", "CreateNewConn");
	}
}
