// Plain stand-in for the Perforce .NET API (Perforce.P4). No Perforce server can be had here: Connect fails with the error a client gets when no server answers, and the calls that need a connection throw.
using System;
using System.Collections.Generic;

namespace Perforce.P4
{
  public enum ErrorSeverity
  {
    E_EMPTY = 0,
    E_INFO = 1,
    E_WARN = 2,
    E_FAILED = 3,
    E_FATAL = 4
  }

  /// <summary>The error codes that the client tells apart (each its own number).</summary>
  public static class P4ClientError
  {
    public const int MsgServer_Login032 = 1;
    public const int MsgServer_Login042 = 2;
    public const int MsgServer_Login072 = 3;
    public const int MsgServer_LoginExpired = 4;
    public const int MsgServer_LoginNoTicket = 5;
    public const int MsgRpc_HostKeyUnknown = 6;
    public const int MsgRpc_HostKeyMismatch = 7;
    public const int MsgRpc_Connect = 8;
  }

  public class P4Exception : Exception
  {
    public P4Exception(ErrorSeverity level, int errorCode, string message) : base(message)
    {
      ErrorLevel = level;
      ErrorCode = errorCode;
    }

    public ErrorSeverity ErrorLevel { get; private set; }
    public int ErrorCode { get; private set; }

    internal static P4Exception NotConnected()
    {
      return new P4Exception(ErrorSeverity.E_FATAL, P4ClientError.MsgRpc_Connect, "Connect to server failed; check $P4PORT.");
    }
  }

  public class Options : Dictionary<string, string>
  {
  }

  public class GetDepotDirsCmdOptions : Options { public GetDepotDirsCmdOptions(GetDepotDirsCmdFlags flags, string stream) { } }
  public enum GetDepotDirsCmdFlags { None }
  public class SyncFilesCmdOptions : Options { public SyncFilesCmdOptions(SyncFilesCmdFlags flags, int maxFiles) { } }
  public enum SyncFilesCmdFlags { None, Force }
  public class GetFileContentsCmdOptions : Options { public GetFileContentsCmdOptions(GetFileContentsCmdFlags flags, string localFile) { } }
  public enum GetFileContentsCmdFlags { None, Suppress }
  public class GetDepotFilesCmdOptions : Options { public GetDepotFilesCmdOptions(GetDepotFilesCmdFlags flags, int maxFiles) { } }
  public enum GetDepotFilesCmdFlags { None, NotDeleted }
  public class GetFileHistoryCmdOptions : Options { public GetFileHistoryCmdOptions(GetFileHistoryCmdFlags flags, int changelistId, int maxRevisions) { } }
  public enum GetFileHistoryCmdFlags { None, Time }
  public class ChangesCmdOptions : Options { public ChangesCmdOptions(ChangesCmdFlags flags, string clientName, int maxItems, ChangeListStatus status, string userName) { } }
  public enum ChangesCmdFlags { None, FullDescription }
  public enum ChangeListStatus { None, Pending, Submitted, Shelved }

  public abstract class PathSpec
  {
    protected PathSpec(string path) { Path = path; }
    public string Path { get; private set; }
    public override string ToString() { return Path; }
  }

  public class DepotPath : PathSpec { public DepotPath(string path) : base(path) { } }
  public class LocalPath : PathSpec { public LocalPath(string path) : base(path) { } }
  public class ClientPath : PathSpec { public ClientPath(string path) : base(path) { } }

  public abstract class VersionSpec { }
  public class HeadRevision : VersionSpec { }
  public class ChangelistIdVersion : VersionSpec
  {
    public ChangelistIdVersion(int changelistId) { ChangelistId = changelistId; }
    public int ChangelistId { get; private set; }
  }

  public class FileSpec
  {
    public FileSpec() { }
    public FileSpec(PathSpec path, VersionSpec version)
    {
      if (path is DepotPath depot) DepotPath = depot;
      else if (path is ClientPath client) ClientPath = client;
      else if (path is LocalPath local) LocalPath = local;
      Version = version;
    }
    public DepotPath DepotPath { get; set; }
    public ClientPath ClientPath { get; set; }
    public LocalPath LocalPath { get; set; }
    public VersionSpec Version { get; set; }
  }

  public class File : FileSpec { }

  public enum FileAction
  {
    None, Add, Edit, Delete, Branch, Integrate, Import, Purge, MoveFrom, MoveTo, MoveAdd, MoveDelete, Added, Deleted, Updated, Abandoned, Move, Archive
  }

  public class FileMetaData
  {
    public DepotPath DepotPath { get; set; }
    public FileAction Action { get; set; }
  }

  public class RevisionIntegrationSummary
  {
    public FileSpec FromFile { get; set; }
  }

  public class FileHistory
  {
    public DepotPath DepotPath { get; set; }
    public FileAction Action { get; set; }
    public int ChangelistId { get; set; }
    public string Description { get; set; }
    public DateTime Date { get; set; }
    public string UserName { get; set; }
    public IList<RevisionIntegrationSummary> IntegrationSummaries { get; set; }
  }

  public class Changelist
  {
    public int Id { get; set; }
    public string Description { get; set; }
    public DateTime ModifiedDate { get; set; }
    public string OwnerName { get; set; }
    public IList<FileMetaData> Files { get; set; }
  }

  public class Credential
  {
    public string Ticket { get; set; }
  }

  public enum ConnectionStatus { Disconnected, Connected }
  public enum DepotType { Local, Remote, Spec, Stream, Archive, Unload }
  public enum MapType { Include, Exclude, Overlay }
  [Flags] public enum ClientOption { None = 0, AllWrite = 1, Clobber = 2, Compress = 4, Locked = 8, ModTime = 16, RmDir = 32 }
  public enum LineEnd { Local, Unix, Mac, Win, Share }
  public enum SubmitType { SubmitUnchanged, RevertUnchanged, LeaveUnchanged }

  public class ClientSubmitOptions
  {
    public ClientSubmitOptions(bool reopen, SubmitType submitType) { Reopen = reopen; SubmitType = submitType; }
    public bool Reopen { get; private set; }
    public SubmitType SubmitType { get; private set; }
  }

  public class MapEntry
  {
    public MapEntry(MapType type, PathSpec left, PathSpec right) { Type = type; Left = left; Right = right; }
    public MapType Type { get; private set; }
    public PathSpec Left { get; private set; }
    public PathSpec Right { get; private set; }
  }

  public class ViewMap : List<MapEntry>
  {
    public void Add(string left, string right, MapType type) { Add(new MapEntry(type, new DepotPath(left), new ClientPath(right))); }
  }

  public class Depot
  {
    public string Id { get; set; }
    public DepotType Type { get; set; }
  }

  public class ServerMetaData { }

  public class ServerAddress
  {
    public ServerAddress(string uri) { Uri = uri; }
    public string Uri { get; private set; }
  }

  public class Server
  {
    public Server(ServerAddress address) { Address = address; }
    public ServerAddress Address { get; private set; }
  }

  /// <summary>A workspace; its file commands need a connected server.</summary>
  public class Client
  {
    public string Name { get; set; }
    public string Root { get; set; }
    public ClientOption Options { get; set; }
    public LineEnd LineEnd { get; set; }
    public ClientSubmitOptions SubmitOptions { get; set; }
    public ViewMap ViewMap { get; set; }

    public IList<FileSpec> SyncFiles(Options options, params FileSpec[] files) { throw P4Exception.NotConnected(); }
    public IList<FileSpec> RevertFiles(Options options, params FileSpec[] files) { throw P4Exception.NotConnected(); }
    public IList<FileSpec> AddFiles(IList<FileSpec> files, Options options) { throw P4Exception.NotConnected(); }
    public IList<FileSpec> DeleteFiles(IList<FileSpec> files, Options options) { throw P4Exception.NotConnected(); }
    public IList<FileSpec> EditFiles(IList<FileSpec> files, Options options) { throw P4Exception.NotConnected(); }
    public IList<FileSpec> EditFiles(Options options, params FileSpec[] files) { throw P4Exception.NotConnected(); }
    public IList<FileSpec> MoveFiles(FileSpec fromFile, FileSpec toFile, Options options) { throw P4Exception.NotConnected(); }
    public object SubmitFiles(Options options, FileSpec file) { throw P4Exception.NotConnected(); }
    public IList<FileSpec> GetClientFileMappings(params FileSpec[] files) { throw P4Exception.NotConnected(); }
  }

  public class Connection : IDisposable
  {
#pragma warning disable 0169, 0649
    private TimeSpan _commandTimeout;
#pragma warning restore 0169, 0649

    internal Connection(Server server) { Server = server; }

    internal Server Server { get; private set; }
    public string UserName { get; set; }
    public Client Client { get; set; }
    public ConnectionStatus Status { get; private set; }

    /// <summary>Fails as a client does when no Perforce server answers at the address.</summary>
    public bool Connect(Options options) { throw P4Exception.NotConnected(); }
    public bool TrustAndConnect(Options options, string trustFlag, string fingerprint) { throw P4Exception.NotConnected(); }
    public Credential Login(string password, bool allHosts) { throw P4Exception.NotConnected(); }
    public void Logout(Options options) { }
    public bool Disconnect() { Status = ConnectionStatus.Disconnected; return true; }
    public void Dispose() { }
  }

  public class Repository : IDisposable
  {
    public Repository(Server server) { Server = server; Connection = new Connection(server); }

    public Server Server { get; private set; }
    public Connection Connection { get; private set; }

    public ServerMetaData GetServerMetaData(Options options) { throw P4Exception.NotConnected(); }
    public IList<string> GetDepotDirs(IList<string> dirs, Options options) { throw P4Exception.NotConnected(); }
    public IList<string> GetFileContentsEx(Options options, params FileSpec[] files) { throw P4Exception.NotConnected(); }
    public IList<File> GetFiles(Options options, params FileSpec[] files) { throw P4Exception.NotConnected(); }
    public IList<FileHistory> GetFileHistory(Options options, params FileSpec[] files) { throw P4Exception.NotConnected(); }
    public IList<Changelist> GetChangelists(Options options, params FileSpec[] files) { throw P4Exception.NotConnected(); }
    public Changelist GetChangelist(int changelistId) { throw P4Exception.NotConnected(); }
    public IList<Client> GetClients(Options options) { throw P4Exception.NotConnected(); }
    public Client GetClient(string name) { throw P4Exception.NotConnected(); }
    public Client CreateClient(Client client) { throw P4Exception.NotConnected(); }
    public IList<Depot> GetDepots() { throw P4Exception.NotConnected(); }
    public void Dispose() { }
  }
}
