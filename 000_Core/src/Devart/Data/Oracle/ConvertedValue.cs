namespace Devart.Data.Oracle
{
  /// <summary>
  /// A large object's handle on a session (written from its callers): the base that OracleLobLocator
  /// fills for the wire protocol. It keeps the session it was made on; reading, writing, copying and the
  /// file (BFILE) operations are the locator's.
  /// </summary>
  internal abstract class ConvertedValue
  {
    protected readonly ConnectionContext2 Session;

    protected ConvertedValue(ConnectionContext2 session)
    {
      Session = session;
    }

    public ConnectionContext2 GetSession() => Session;

    /// <summary>The session, under the locator's name.</summary>
    internal ConnectionContext2 h() => Session;

    public abstract void ReleaseResources();
    public abstract int ReadBytes(int offset, byte[] buffer, int bufferOffset, int count);
    public abstract string ReadString();
    public abstract int WriteBytes(int offset, byte[] buffer, int bufferOffset, int count);
    public abstract void AppendLob(ConvertedValue source);
    public abstract long CopyFromLob(ConvertedValue source, int length, int destinationOffset, int sourceOffset);
    public abstract long CopyFromLobRange(ConvertedValue source, int length, int destinationOffset, int sourceOffset);
    public abstract void SaveTo(LobWriter writer);
    public abstract void Reset();
    public abstract int EraseRange(int offset, int amount);
    public abstract void TruncateTo(int newLength);
    public abstract bool CompareContent(ConvertedValue other);
    public abstract void OpenFile();
    public abstract void SetFilePath(string directoryName, string name);
    public abstract void GetFilePath(out string directoryName, out string name);
    public abstract void CloseFile();
    public abstract bool CanWrite();
    public abstract bool HasValue();
    public abstract bool IsReadOnly();
    public abstract bool IsTemporary();
    public abstract bool IsFixedSize();
    public abstract bool IsOpen();
    public abstract bool FileExists();
    public abstract int ChunkSize();
    public abstract short CharsetForm();
    public abstract byte Mode();
    public abstract int LobLength();
  }
}
