/*
 * Serializes monitoring events into a flat binary stream and sends them over TCP. Each packet
 * class writes its base class's fields first and then its own, and its ReadFrom reads them back in
 * the same order. The wire layout is therefore the concatenation down the inheritance chain, and
 * WriteTo and ReadFrom must change together. MonitorSocket is the PacketWriter: it frames integers
 * as four big-endian bytes and strings as a byte-length prefix followed by UTF-8. Send puts the
 * packet's session value in front of the fields. NodeInfo and TreeNode are in-memory data attached
 * to SQL packets and are not written out.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Devart.DbMonitor
{
  using Devart.Data.DB2;
  using System.IO;

  internal abstract class MonitorPacket
  {
    /// <summary>
    /// FSession is neither written by WriteTo nor read by ReadFrom. MonitorSocket.Send writes it
    /// before calling WriteTo, so a reader has to consume that integer itself before calling
    /// ReadFrom.
    /// </summary>
    private MonitorSession FSession;
    private int FCode;

    public MonitorPacket(MonitorSession session)
    {
      FSession = session;
    }

    /// <summary>
    /// FCode is always the first field of a packet body, so every override calls this base method
    /// before writing its own fields.
    /// </summary>
    public virtual void WriteTo(PacketWriter destination)
    {
      destination.WriteInt(FCode);
    }

    public virtual void ReadFrom(PacketReader source)
    {
      FCode = source.ReadInt();
    }

    internal MonitorSession Session() { return FSession; }
    internal void SetSession(MonitorSession value) { FSession = value; }
    public int Code() { return FCode; }
    public void SetCode(int value) { FCode = value; }
  }

  internal class EventPacket : MonitorPacket
  {
    private MonitorClientEventType FEventType;
    private string FText;
    private DateTime FTimestamp;
    /// <summary>
    /// FTimestamp and FSize are kept only in memory; neither WriteTo nor ReadFrom touches them.
    /// </summary>
    private int FSize;

    /// <summary>
    /// The packet starts with MonitorSession.Event, and each subclass constructor then replaces
    /// that with its own session value.
    /// </summary>
    public EventPacket() : base(MonitorSession.Event)
    {
    }

    public override void WriteTo(PacketWriter destination)
    {
      base.WriteTo(destination);
      destination.WriteInt((int)EventType());
      destination.WriteString(Text());
    }

    public override void ReadFrom(PacketReader source)
    {
      base.ReadFrom(source);
      // Casting the read int to the enum does not check it, so a number with no named member still
      // produces a value.
      SetEventType((MonitorClientEventType)source.ReadInt());
      SetText(source.ReadString());
    }

    internal MonitorClientEventType EventType() { return FEventType; }
    internal void SetEventType(MonitorClientEventType value) { FEventType = value; }
    public string Text() { return FText; }
    public void SetText(string value) { FText = value; }
    public DateTime Timestamp() { return FTimestamp; }
    public void SetTimestamp(DateTime value) { FTimestamp = value; }
    public int Size() { return FSize; }
    public void SetSize(int value) { FSize = value; }
  }

  /// <summary>
  /// Adds one string, the payload, after the code, event type and text.
  /// </summary>
  internal class TextEventPacket : EventPacket
  {
    private string FPayload;

    public TextEventPacket() : base()
    {
      SetSession(MonitorSession.Text);
    }

    public override void WriteTo(PacketWriter destination)
    {
      base.WriteTo(destination);
      destination.WriteString(FPayload);
    }

    public override void ReadFrom(PacketReader source)
    {
      base.ReadFrom(source);
      FPayload = source.ReadString();
    }

    public string Payload() { return FPayload; }
    public void SetPayload(string value) { FPayload = value; }
  }

  internal class NodeInfo
  {
    private int FOrder;
    private bool FEnabled;
    private string FLabel;
    private ColumnType FColumnType;
    private string FAlias;
    private NodeInfo FParent;
    private bool FHidden;

    public NodeInfo()
    {
    }

    public int Order() { return FOrder; }
    public void SetOrder(int value) { FOrder = value; }
    public bool Enabled() { return FEnabled; }
    public void SetEnabled(bool value) { FEnabled = value; }
    public string Label() { return FLabel; }
    public void SetLabel(string value) { FLabel = value; }
    internal ColumnType ColumnType() { return FColumnType; }
    internal void SetColumnType(ColumnType value) { FColumnType = value; }
    public string Alias() { return FAlias; }
    public void SetAlias(string value) { FAlias = value; }
    internal NodeInfo Parent() { return FParent; }
    internal void SetParent(NodeInfo value) { FParent = value; }
    public bool Hidden() { return FHidden; }
    public void SetHidden(bool value) { FHidden = value; }
  }

  /// <summary>
  /// A node in a parent-linked tree whose hidden and disabled flags let a lookup skip up to the
  /// nearest usable ancestor.
  /// </summary>
  internal class TreeNode
  {
    private string FName;
    private bool FHidden;
    private bool FDisabled;
    private bool FSelected;
    private TreeNode FParent;
    private List<TreeNode> FChildren;

    public TreeNode()
    {
      FChildren = new List<TreeNode>();
    }

    /// <summary>
    /// The walk starts at the parent, not at this node, and passes every hidden node; it returns
    /// null when no ancestor is visible. Example: root A is visible, B is hidden under A, and C is
    /// under B, so C.FindVisibleAncestor() skips B and returns A.
    /// </summary>
    public TreeNode FindVisibleAncestor()
    {
      TreeNode result = Parent();
      while (result != null && result.IsHidden())
        result = result.Parent();
      return result;
    }

    /// <summary>
    /// Same walk, but it skips nodes that are hidden or disabled (IsInactive). With B only
    /// disabled, C still gets A.
    /// </summary>
    public TreeNode FindEnabledAncestor()
    {
      TreeNode result = Parent();
      while (result != null && result.IsInactive())
        result = result.Parent();
      return result;
    }

    public string Name() { return FName; }
    public void SetName(string value) { FName = value; }
    public bool IsHidden() { return FHidden; }
    public void SetHidden(bool value) { FHidden = value; }
    public bool IsDisabled() { return FDisabled; }
    public void SetDisabled(bool value) { FDisabled = value; }
    public bool IsSelected() { return FSelected; }
    public void SetSelected(bool value) { FSelected = value; }
    internal TreeNode Parent() { return FParent; }

    /// <summary>
    /// Setting the current parent again does nothing, so the node is not added twice to that
    /// parent's Children. A null value is accepted silently when the parent is already null. A
    /// different parent must be non-null, and this node is appended to its Children list.
    /// </summary>
    internal void SetParent(TreeNode value)
    {
      if (FParent != value)
      {
        if (value == null)
          throw new ArgumentNullException("Parent");
        FParent = value;
        FParent.Children().Add(this);
      }
    }

    internal List<TreeNode> Children() { return FChildren; }
    internal void SetChildren(List<TreeNode> value) { FChildren = value; }
    /// <summary>
    /// The non-short-circuit | evaluates both flags; for bools the result equals ||.
    /// </summary>
    public bool IsInactive() { return IsHidden() | IsDisabled(); }
  }

  /// <summary>
  /// Wire layout after the event fields: flags, timeout, max rows, SQL text, kind, connection
  /// string, offset, database name, reference type, schema and comment. These are followed by a
  /// count with four strings per column, then a count with one string per name.
  /// </summary>
  internal class SqlEventPacket : EventPacket
  {
    private int FFlags;
    private int FTimeout;
    private int FMaxRows;
    private string FSql;
    private ColumnType FKind;
    private string FConnectionString;
    private int FOffset;
    private string FDatabaseName;
    private ColumnType FReferenceType;
    private string FSchema;
    private string FComment;
    private List<ColumnEntry> FColumns;
    private List<string> FNames;
    /// <summary>
    /// Node, Child and Tree are in-memory links only; they are neither written nor read.
    /// </summary>
    private NodeInfo FNode;
    private ParameterEventPacket FChild;
    private TreeNode FTree;

    public SqlEventPacket() : base()
    {
      SetSession(MonitorSession.Sql);
      FColumns = new List<ColumnEntry>();
      FNames = new List<string>();
    }

    public override void WriteTo(PacketWriter destination)
    {
      base.WriteTo(destination);
      destination.WriteInt(Flags());
      destination.WriteInt(Timeout());
      destination.WriteInt(MaxRows());
      destination.WriteString(Sql());
      destination.WriteInt((int)Kind());
      destination.WriteString(ConnectionString());
      destination.WriteInt(Offset());
      destination.WriteString(DatabaseName());
      destination.WriteInt((int)ReferenceType());
      destination.WriteString(Schema());
      destination.WriteString(Comment());
      // Each count comes before its entries so the reader knows how many groups to read; an empty
      // list writes only the count 0.
      destination.WriteInt(Columns().Count);
      foreach (ColumnEntry val in Columns())
      {
        destination.WriteString(val.Name);
        destination.WriteString(val.TypeName);
        destination.WriteString(val.Direction);
        destination.WriteString(val.Value);
      }
      destination.WriteInt(Names().Count);
      foreach (string val in Names())
        destination.WriteString(val);
    }

    public override void ReadFrom(PacketReader source)
    {
      base.ReadFrom(source);
      SetFlags(source.ReadInt());
      SetTimeout(source.ReadInt());
      SetMaxRows(source.ReadInt());
      SetSql(source.ReadString());
      SetKind((ColumnType)source.ReadInt());
      SetConnectionString(source.ReadString());
      SetOffset(source.ReadInt());
      SetDatabaseName(source.ReadString());
      SetReferenceType((ColumnType)source.ReadInt());
      SetSchema(source.ReadString());
      SetComment(source.ReadString());
      // ReadFrom appends to the existing lists without clearing them, so it expects a freshly
      // constructed packet, whose constructor creates both lists empty.
      int num = source.ReadInt();
      for (int i = 0; i < num; ++i)
      {
        ColumnEntry val = new ColumnEntry();
        val.Name = source.ReadString();
        val.TypeName = source.ReadString();
        val.Direction = source.ReadString();
        val.Value = source.ReadString();
        Columns().Add(val);
      }
      num = source.ReadInt();
      for (int i = 0; i < num; ++i)
        Names().Add(source.ReadString());
    }

    public int Flags() { return FFlags; }
    public void SetFlags(int value) { FFlags = value; }
    public int Timeout() { return FTimeout; }
    public void SetTimeout(int value) { FTimeout = value; }
    public int MaxRows() { return FMaxRows; }
    public void SetMaxRows(int value) { FMaxRows = value; }
    public string Sql() { return FSql; }
    public void SetSql(string value) { FSql = value; }
    internal ColumnType Kind() { return FKind; }
    internal void SetKind(ColumnType value) { FKind = value; }
    public string ConnectionString() { return FConnectionString; }
    public void SetConnectionString(string value) { FConnectionString = value; }
    public int Offset() { return FOffset; }
    public void SetOffset(int value) { FOffset = value; }
    public string DatabaseName() { return FDatabaseName; }
    public void SetDatabaseName(string value) { FDatabaseName = value; }
    internal ColumnType ReferenceType() { return FReferenceType; }
    internal void SetReferenceType(ColumnType value) { FReferenceType = value; }
    public string Schema() { return FSchema; }
    public void SetSchema(string value) { FSchema = value; }
    public string Comment() { return FComment; }
    public void SetComment(string value) { FComment = value; }
    internal List<ColumnEntry> Columns() { return FColumns; }
    internal void SetColumns(List<ColumnEntry> value) { FColumns = value; }
    public List<string> Names() { return FNames; }
    public void SetNames(List<string> value) { FNames = value; }
    internal NodeInfo Node() { return FNode; }
    internal void SetNode(NodeInfo value) { FNode = value; }
    internal ParameterEventPacket Child() { return FChild; }
    internal void SetChild(ParameterEventPacket value) { FChild = value; }
    internal TreeNode Tree() { return FTree; }
    internal void SetTree(TreeNode value) { FTree = value; }
  }

  /// <summary>
  /// Layout: index, mode, precision, name, a parameter count with four strings per entry, and scale
  /// last, after the list. ReadFrom keeps the same order, so moving Scale in one method requires
  /// moving it in the other.
  /// </summary>
  internal class ParameterEventPacket : EventPacket
  {
    private int FIndex;
    private int FMode;
    private int FPrecision;
    private string FName;
    private List<ColumnEntry> FParameters;
    private int FScale;

    public ParameterEventPacket() : base()
    {
      SetSession(MonitorSession.Parameter);
      FParameters = new List<ColumnEntry>();
    }

    public override void WriteTo(PacketWriter destination)
    {
      base.WriteTo(destination);
      destination.WriteInt(Index());
      destination.WriteInt(Mode());
      destination.WriteInt(Precision());
      destination.WriteString(Name());
      destination.WriteInt(Parameters().Count);
      foreach (ColumnEntry val in Parameters())
      {
        destination.WriteString(val.Name);
        destination.WriteString(val.TypeName);
        destination.WriteString(val.Direction);
        destination.WriteString(val.Value);
      }
      destination.WriteInt(Scale());
    }

    public override void ReadFrom(PacketReader source)
    {
      base.ReadFrom(source);
      SetIndex(source.ReadInt());
      SetMode(source.ReadInt());
      SetPrecision(source.ReadInt());
      SetName(source.ReadString());
      int num = source.ReadInt();
      for (int i = 0; i < num; ++i)
      {
        ColumnEntry val = new ColumnEntry();
        val.Name = source.ReadString();
        val.TypeName = source.ReadString();
        val.Direction = source.ReadString();
        val.Value = source.ReadString();
        Parameters().Add(val);
      }
      SetScale(source.ReadInt());
    }

    public int Index() { return FIndex; }
    public void SetIndex(int value) { FIndex = value; }
    public int Mode() { return FMode; }
    public void SetMode(int value) { FMode = value; }
    public int Precision() { return FPrecision; }
    public void SetPrecision(int value) { FPrecision = value; }
    public string Name() { return FName; }
    public void SetName(string value) { FName = value; }
    internal List<ColumnEntry> Parameters() { return FParameters; }
    internal void SetParameters(List<ColumnEntry> value) { FParameters = value; }
    public int Scale() { return FScale; }
    public void SetScale(int value) { FScale = value; }
  }

  /// <summary>
  /// A TCP client that is also the PacketWriter passed to WriteTo, so packet fields go straight
  /// onto the network stream with no buffering in this class. Timeouts are in milliseconds.
  /// </summary>
  internal class MonitorSocket : PacketWriter, IDisposable
  {
    public const int DefaultPort = 1000;
    /// <summary>
    /// Only Connect uses the receive timeout, as the wait before retrying after a failure; it is
    /// never applied to the TcpClient.
    /// </summary>
    public const int DefaultReceiveTimeout = 5000;
    public const int DefaultSendTimeout = 1000;

    private string FHost;
    private int FPort;
    private int FReceiveTimeout;
    private int FSendTimeout;
    private TcpClient FClient;
    private NetworkStream FStream;
    /// <summary>
    /// Holds the Environment.TickCount of the last failed connect, and is read together with
    /// FLastConnectFailed.
    /// </summary>
    private int FLastConnectTry;
    private bool FLastConnectFailed;

    public MonitorSocket() : base()
    {
      FReceiveTimeout = DefaultReceiveTimeout;
      FSendTimeout = DefaultSendTimeout;
    }

    public void Dispose()
    {
      if (IsConnected())
        Disconnect();
    }

    public bool Connect()
    {
      // Returns false without a network attempt while a previous failure is younger than
      // ReceiveTimeout milliseconds. With the default 5000, a failure at tick 10000 makes a call
      // at tick 12000 return false at once, and a call at tick 15000 tries again.
      if (FLastConnectFailed && (Environment.TickCount < FLastConnectTry + FReceiveTimeout))
        return false;
      // An empty host falls back to localhost and port 0 falls back to DefaultPort 1000. The
      // fallbacks are stored, so later calls see them.
      if (string.IsNullOrEmpty(Host()))
        SetHost("localhost");
      if (Port() == 0)
        SetPort(DefaultPort);
      try
      {
        IPAddress IP;
        // A literal address selects the TcpClient constructor for that address family, so an IPv6
        // literal gets an IPv6 socket; host names use the default constructor.
        if (IPAddress.TryParse(FHost, out IP))
          FClient = new TcpClient(IP.AddressFamily);
        else
          FClient = new TcpClient();

        // NoDelay sends small writes at once instead of holding them for Nagle coalescing. This
        // matters because every int and string is written separately.
        FClient.NoDelay = true;
        FClient.SendTimeout = SendTimeout();
        if (Devart.Common.CommonHelpers.IsIpAddress(Host()))
        {
          IPAddress IpAddress = IPAddress.Parse(Host());
          FClient.Connect(IpAddress, FPort);
        }
        else
          FClient.Connect(FHost, FPort);

        FStream = FClient.GetStream();
        // Success clears the failure flag, so the back-off no longer applies.
        FLastConnectFailed = false;
        return true;
      }
      catch (SocketException)
      {
        // Only SocketException is caught; the half-built client is closed and the failure time is
        // recorded for the back-off.
        Disconnect();
        FLastConnectFailed = true;
        FLastConnectTry = Environment.TickCount;
        return false;
      }
    }

    /// <summary>
    /// Closes the stream, then the client, and nulls both; once both are null, further calls do
    /// nothing.
    /// </summary>
    public void Disconnect()
    {
      if (FStream != null)
      {
        FStream.Close();
        FStream = null;
      }
      if (FClient != null)
      {
        FClient.Close();
        FClient = null;
      }
    }

    /// <summary>
    /// Only checks that a stream exists. A dropped peer is noticed only when a write throws
    /// IOException in Ping or Send.
    /// </summary>
    public bool IsConnected()
    {
      return FStream != null;
    }

    /// <summary>
    /// Writes the integer 6 as a probe. An IOException disconnects, so the return value reports
    /// whether that write went through.
    /// </summary>
    public bool Ping()
    {
      if (!IsConnected())
        return false;

      try
      {
        WriteInt(6);
      }
      catch (IOException)
      {
        Disconnect();
      }
      return IsConnected();
    }

    /// <summary>
    /// The session value goes first, then the packet's own fields. An IOException is swallowed
    /// after disconnecting, so callers learn of the failure only through IsConnected. Send does not
    /// check IsConnected, so the stream must already exist.
    /// </summary>
    public void Send(MonitorPacket packet)
    {
      try
      {
        WriteInt((int)packet.Session());
        packet.WriteTo(this);
      }
      catch (IOException)
      {
        Disconnect();
      }
    }

    /// <summary>
    /// Requires a live stream; FStream is null before Connect and after Disconnect.
    /// </summary>
    public void WriteByte(byte value)
    {
      FStream.WriteByte(value);
    }

    /// <summary>
    /// Writes the four bytes high byte first on any machine. On a little-endian machine,
    /// GetBytes(1) gives 01 00 00 00, which is reversed to 00 00 00 01.
    /// </summary>
    public void WriteInt(int value)
    {
      byte[] b = BitConverter.GetBytes(value);
      if (BitConverter.IsLittleEndian)
        Array.Reverse(b);
      FStream.Write(b, 0, 4);
    }

    /// <summary>
    /// The prefix is the UTF-8 byte count, not the character count, so "é" writes prefix 2 followed
    /// by two bytes. Null and the empty string both produce only a zero prefix, so a reader cannot
    /// tell them apart.
    /// </summary>
    public void WriteString(string value)
    {
      byte[] b = new byte[0];
      if (value != null)
        b = System.Text.Encoding.UTF8.GetBytes(value);

      if (b != null && b.Length > 0)
      {
        WriteInt(b.Length);
        FStream.Write(b, 0, b.Length);
      }
      else
        WriteInt(0);
    }

    public string Host() { return FHost; }
    public void SetHost(string value) { FHost = value; }
    public int Port() { return FPort; }
    public void SetPort(int value) { FPort = value; }
    public int ReceiveTimeout() { return FReceiveTimeout; }
    public void SetReceiveTimeout(int value) { FReceiveTimeout = value; }
    public int SendTimeout() { return FSendTimeout; }
    public void SetSendTimeout(int value) { FSendTimeout = value; }
  }
}
