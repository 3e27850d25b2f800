/*
 * Wraps either a real connection manager or one of two placeholder entries as a single item type,
 * whose display text is its name, so a list can hold "not selected" and "create new" choices
 * beside real connections.
 */
using System;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common.Design
{
	internal class ConnectionItem
	{
		/// <summary>
		/// Placeholder constructor. Any kind string other than the two it checks leaves both flags
		/// false and the connection null.
		/// </summary>
		private ConnectionItem(string name, string kind)
		{
			this.name = name;
			if (kind == "NotSelected")
			{
				this.isNotSelected = true;
				return;
			}
			if (kind == "CreateNewConn")
			{
				this.isCreateNewConn = true;
			}
		}

		public ConnectionItem(string name, ConnectionManager conn)
		{
			// An empty name is rejected too, and is also reported as ArgumentNullException.
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			if (conn == null)
			{
				throw new ArgumentNullException("conn");
			}
			this.name = name;
			this.connection = conn;
		}

		public override string ToString()
		{
			return this.name;
		}

		public bool IsNotSelected
		{
			get
			{
				return this.isNotSelected;
			}
		}

		public bool IsCreateNewConn
		{
			get
			{
				return this.isCreateNewConn;
			}
		}

		public ConnectionManager Connection
		{
			get
			{
				return this.connection;
			}
		}

		/// <summary>
		/// The two shared placeholder items are made once through the private constructor, so
		/// callers can tell them apart by reference or by their flags.
		/// </summary>
		public static ConnectionItem NotSelectedItem = new ConnectionItem("<Connection Manager is not selected>", "NotSelected");

		public static ConnectionItem CreateNewItem = new ConnectionItem("<Create New Connection Manager...>", "CreateNewConn");

		private string name;

		private ConnectionManager connection;

		private bool isNotSelected;

		private bool isCreateNewConn;
	}
}
