/*
 * Models one entry of a connection-manager choice list. It wraps either a real SSIS
 * ConnectionManager with a non-empty display name, or one of two shared marker entries: "not
 * selected" and "create new". A marker has no connection and sets exactly one of the two flags.
 * ToString returns the display name.
 */
using System;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common.Design
{
  internal class ConnectionChoice
  {
    private string name;
    private ConnectionManager connection;
    private bool isNotSelected;
    private bool isCreateNewConn;

    /// <summary>
    /// Used only by the two static markers. The kind string sets the matching flag; any other kind
    /// leaves both flags false.
    /// </summary>
    private ConnectionChoice(string name, string kind)
    {
      this.name = name;
      if (kind == "NotSelected")
      {
        isNotSelected = true;
        return;
      }
      if (kind == "CreateNewConn")
        isCreateNewConn = true;
    }

    /// <summary>
    /// Requires a non-empty name and a non-null connection, so a real choice never looks like a
    /// marker.
    /// </summary>
    public ConnectionChoice(string name, ConnectionManager conn)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException("name");
      if (conn == null)
        throw new ArgumentNullException("conn");

      this.name = name;
      connection = conn;
    }

    public override string ToString()
    {
      return name;
    }

    public bool IsNotSelected
    {
      get { return isNotSelected; }
    }

    public bool IsCreateNewConn
    {
      get { return isCreateNewConn; }
    }

    public ConnectionManager Connection
    {
      get { return connection; }
    }

    /// <summary>
    /// Shared markers, so callers can test the flags or compare the reference; their Connection is
    /// null.
    /// </summary>
    public static ConnectionChoice NotSelected = new ConnectionChoice("<Connection Manager is not selected>", "NotSelected");
    public static ConnectionChoice CreateNewConnection = new ConnectionChoice("<Create New Connection Manager...>", "CreateNewConn");
  }
}
