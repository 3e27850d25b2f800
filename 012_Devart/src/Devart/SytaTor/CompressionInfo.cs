/*
 * Holds whether backup output is compressed, at what level and with what archive comment, and
 * reads and writes these settings as one Compression XML element. Compression is signalled by
 * presence: SaveToXml writes CompressLevel and CompressComment only when Compress is true, and
 * LoadFromXml sets Compress to true only when it meets a non-empty CompressLevel element.
 */
using System;
using System.Xml;
using Ionic.Zlib;
using Devart.Shell;

namespace Devart.SytaTor
{
  public class CompressionInfo
  {
    // Methods
    public CompressionInfo() : this(false, "", CompressionLevel.Default)
    {
    }

    public CompressionInfo(bool compress, string archiveComment, CompressionLevel level)
    {
      this.compress = compress;
      this.archiveComment = archiveComment;
      this.compressionLevel = level;
    }

    public void SaveToXml(XmlWriter writer)
    {
      writer.WriteStartElement("Compression");
      if (this.Compress)
      {
        writer.WriteStartElement("CompressLevel");
        writer.WriteString(this.CompressionLevel.ToString());
        writer.WriteEndElement();
        writer.WriteStartElement("CompressComment");
        // The xml:space="preserve" attribute marks whitespace in the comment as significant.
        writer.WriteAttributeString("xml", "space", null, "preserve");
        writer.WriteString(this.ArchiveComment);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    public void LoadFromXml(XmlReader reader)
    {
      // The settings are reset before reading, so any part missing from the element takes its
      // default rather than its earlier value.
      this.Compress = false;
      this.CompressionLevel = CompressionLevel.Default;
      this.ArchiveComment = "";
      do
      {
        // The loop starts on the Compression start tag itself, which matches no case. The continue
        // statement still runs the Read in the loop condition, so the reader advances.
        if ((reader.NodeType == XmlNodeType.Element) && (reader.IsEmptyElement == false))
        {
          switch (reader.Name)
          {
            case "CompressLevel":
              this.Compress = true;
              reader.Read();
              try
              {
                // An empty body makes Value the empty string, and Enum.Parse then throws
                // ArgumentException. In that case the level falls back to Default while Compress
                // stays true.
                this.CompressionLevel = (CompressionLevel)Enum.Parse(this.CompressionLevel.GetType(), reader.Value);
              }
              catch (ArgumentException)
              {
                this.CompressionLevel = CompressionLevel.Default;
              }
              break;
            case "CompressComment":
              reader.Read();
              // A CompressComment without a CompressLevel sets the comment but leaves Compress
              // false.
              this.ArchiveComment = reader.Value;
              break;
          }
          continue;
        }

        // Reading stops at the Compression end tag, leaving the reader there for the caller's next
        // Read.
        if ((reader.Name == "Compression") && ((reader.NodeType == XmlNodeType.EndElement) || reader.IsEmptyElement))
          break;

      } while (reader.Read());
    }

    // Properties
    public bool Compress
    {
      get { return this.compress; }
      set { this.compress = value; }
    }

    public string ArchiveComment
    {
      get { return this.archiveComment; }
      set { this.archiveComment = value; }
    }

    public CompressionLevel CompressionLevel
    {
      get { return this.compressionLevel; }
      set { this.compressionLevel = value; }
    }

    // Fields
    private bool compress;
    private string archiveComment;
    private CompressionLevel compressionLevel;
  }
}
