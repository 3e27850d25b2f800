namespace Devart.SytaTor
{
  using Ionic.Zlib;
  using System.Xml;

  /// <summary>
  /// Contains archive compression settings
  /// </summary>
  public class CompressionInfo
  {
    private bool compress;
    private string archiveComment;
    private CompressionLevel compressionLevel;

    public CompressionInfo() : this(false, "", CompressionLevel.Default) { }

    public CompressionInfo(bool compress, string archiveComment, CompressionLevel level)
    {
      this.compress = compress;
      this.archiveComment = archiveComment;
      this.compressionLevel = level;
    }

    /// <summary>
    /// Gets or sets a value indicating whether an archive should be compressed or not.
    /// </summary>
    /// <returns>true if archive should be compressed; otherwise false.</returns>
    public bool Compress
    {
      get { return this.compress; }
      set { this.compress = value; }
    }

    /// <summary>
    /// Gets or sets an archive comment
    /// </summary>
    /// <returns>an archive comment.</returns>
    public string ArchiveComment
    {
      get { return this.archiveComment; }
      set { this.archiveComment = value; }
    }

    /// <summary>
    /// Gets or sets the <see cref="Ionic.Zlib.CompressionLevel"/> that should be used when compressing objects.
    /// </summary>
    /// <returns>the <see cref="Ionic.Zlib.CompressionLevel"/> that should be used when compressing objects.</returns>
    public CompressionLevel CompressionLevel
    {
      get { return this.compressionLevel; }
      set { this.compressionLevel = value; }
    }

    public string Password { get; set; }

    public Ionic.Zip.EncryptionAlgorithm Encryption { get; set; }

    public void SaveToXml(XmlWriter writer)
    {
      writer.WriteStartElement("Compression");
      // When compression is off, an empty Compression element is written and the level and comment
      // are dropped.
      if (Compress)
      {
        writer.WriteStartElement("CompressLevel");
        writer.WriteString(CompressionLevel.ToString());
        writer.WriteEndElement();
        writer.WriteStartElement("CompressComment");
	      // Keeps leading and trailing whitespace and line breaks in the comment when it is read
	      // back.
	      writer.WriteAttributeString("xml", "space",
          null, "preserve");
        writer.WriteString(ArchiveComment);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    public void LoadFromXml(XmlReader reader)
    {
      // Defaults are reset first, so settings that are missing or empty do not keep earlier
      // values.
      Compress = false;
      CompressionLevel = CompressionLevel.Default;
      ArchiveComment = "";
      do
      {
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
        {
          switch (reader.Name)
          {
            case "CompressLevel":
              // Compression is on only if a non-empty CompressLevel element exists; a name that is
              // not a level falls back to Default.
              Compress = true;
              reader.Read();
              try
              {
                CompressionLevel = (CompressionLevel)System.Enum.Parse(CompressionLevel.GetType(), reader.Value);
              }
              catch (System.ArgumentException) { CompressionLevel = CompressionLevel.Default; }
              break;

            case "CompressComment":
              reader.Read();
              ArchiveComment = reader.Value;
              break;

            default:
              break;
          }
        }
        // Stops at the closing Compression tag, or at once if Compression is empty, so the reader
        // is not moved past this block.
        if (reader.Name == "Compression")
        {
          if (reader.NodeType == XmlNodeType.EndElement)
            break;
          else if (reader.IsEmptyElement)
            return;
        }
      } while (reader.Read());
    }
  }
}
