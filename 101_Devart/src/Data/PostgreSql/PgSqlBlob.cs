/*
 * Exposes a PostgreSQL binary value as a Stream over a MemoryStream, with an extra null state. A
 * null blob has NullFlag set and usually no Data. Every stream member then reads as empty or does
 * nothing, rather than throwing. Close and Dispose leave the buffer intact, Clone copies the used
 * bytes, and XML serialization writes Base64 text or a null marker.
 */
using System;
using System.Text;  

using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace Devart.Data.PostgreSql
{
  internal class PgSqlBlob : System.IO.Stream, IDisposable, ICloneable, INullable, IXmlSerializable
  {
    #region Members

    /// <summary>
    /// This is a shared null instance. Its stream writes are ignored because NullFlag is set and
    /// Data is null.
    /// </summary>
    public static readonly PgSqlBlob NullValue = new PgSqlBlob(true);
    protected System.IO.MemoryStream Data;
    protected bool NullFlag;
    #endregion
    #region Constructors
    public PgSqlBlob()
    {       
      Data = new System.IO.MemoryStream();
    }
    public PgSqlBlob(byte[] bytes)
    {
      if (bytes == null)
      {
        NullFlag = true;
        return;
      }
      Data = new System.IO.MemoryStream(bytes.Length);
      Data.Write(bytes, 0, bytes.Length);
      // The position is reset after filling, so reads start at the first byte.
      Data.Position = 0;
    }

    internal PgSqlBlob(int length)
    {
      this.Data = new System.IO.MemoryStream(length);
      // SetLength pre-fills the stream with `length` zero bytes, with the position left at 0.
      this.Data.SetLength(length);
    }

    internal PgSqlBlob(bool isNull)
    {
      // PgSqlBlob(false) leaves Data null. The blob then behaves as empty everywhere, yet IsNull
      // reports false.
      this.NullFlag = isNull;
    }

    #endregion

    #region Desctructor
    public void Dispose()
    {
      // Close is overridden to do nothing, so the underlying MemoryStream stays usable after
      // Dispose.
      Close();
      GC.SuppressFinalize(this);
    }
    #endregion

    #region Properties

    public override bool CanRead
    {
      get { return !NullFlag && Data != null ? Data.CanRead : false; }
    }

    public override bool CanSeek
    {
      get { return !NullFlag && Data != null ? Data.CanSeek : false; }
    }

    public override bool CanWrite
    {
      get { return !NullFlag && Data != null ? Data.CanWrite : false; }
    }

    public bool IsEmpty()
    {
      return !NullFlag && Data != null ? Data.Length == 0 : true;
    }

    public bool IsNull
    {
      get { return NullFlag; }
    }

    public override long Length 
    {
      get { return !NullFlag && Data != null ? Data.Length : 0; }
    }


    public override long Position
    {
      get { return !NullFlag && Data != null ? Data.Position : 0; }
      set
      {
        if (!NullFlag && Data != null)
          Data.Seek(value, SeekOrigin.Begin);
      }
    }
    
   public byte[] GetBytes()
    {
      // GetBuffer returns the whole internal buffer, which can be longer than Length. After 5
      // bytes are written into a stream with capacity 256, 256 bytes come back, so callers must
      // also use Length.
      return !NullFlag && Data != null ? Data.GetBuffer() : null;
    }

    #endregion


    #region Methods

    internal byte[] GetBytesOrEmpty()
    {
      if (NullFlag || Data == null)
        return new byte[] { };
      return this.Data.GetBuffer();
    }

    public object Clone()
    {
      if (NullFlag || Data == null)
        return new PgSqlBlob(NullFlag);
      // ToArray copies only Length bytes, so the clone has an exact-size buffer, and the position
      // is carried over. A null source yields a new null blob, not NullValue.
      PgSqlBlob clone = new PgSqlBlob(Data.ToArray());
      clone.Data.Position = Data.Position;
      return clone;
    }

    public override void Close()
    {
    }

    public override void Flush()
    {
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      if (NullFlag || Data == null)
        return 0;
      return Data.Read(buffer, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
     if (NullFlag || Data == null)
        return 0;
      return Data.Seek(offset, origin);
    }

    public override void SetLength(long len)
    {
      if (NullFlag || Data == null)
        return;
      Data.SetLength(len);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      if (NullFlag || Data == null)
        return;
      Data.Write(buffer, offset, count);
    }

    public override string ToString()
    {
      if (NullFlag || Data == null)
        return "";

      byte[] arrayBytes = Data.GetBuffer();
      // Only the first Length bytes are decoded, because the buffer may extend past them.
      return EncodingHelper.DefaultEncoding.GetString(arrayBytes, 0, (int)Data.Length);
    }

    public override bool Equals(object obj)
    {
      if (obj is PgSqlBlob)
      {
        return (PgSqlBlob)obj == this;
      }
      else if (obj != null && obj.Equals(System.DBNull.Value)) return this.IsNull;

      return false;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    #endregion


    #region IXmlSerializable Members

    System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      // The null marker is checked before the content is read, so a null element sets NullFlag
      // without reading text.
      if (PgSqlUtils.ReadNullValueFromXml(reader))
      {
        NullFlag = true;
        return;
      }

      string s = reader.ReadElementString();
      // An empty element leaves Data and NullFlag as they were.
      if (!String.IsNullOrEmpty(s))
      {
        byte[] bytes = Convert.FromBase64String(s);
        // The stream is created writable and publicly visible, because GetBuffer throws on a
        // MemoryStream built from an array without that flag.
        Data = new System.IO.MemoryStream(bytes, 0, bytes.Length, true, true);
        NullFlag = false;
      }
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (IsNull)
      {
        PgSqlUtils.WriteNullValueToXml(writer);
        return;
      }

      // Only Length bytes of the buffer from GetBytes are Base64-encoded, so unused capacity is
      // not written.
      writer.WriteString(Convert.ToBase64String(GetBytes(), 0, (int)Length));
    }

    #endregion
  }
}
