/*
 * Stores the settings of a saved export job and round-trips them through an XML document whose
 * root is ExportTemplate. The settings cover connection, database, output location and file
 * naming, retention limits, compression, option values and chosen database objects. SaveToXml
 * writes every element in a fixed order, handing the Compression element to CompressionInfo and
 * the Options content to the option group. LoadFromXml visits elements in whatever order they
 * appear and dispatches on their names, so a missing or self-closed element leaves that setting
 * unchanged. LoadFromFile wraps LoadFromXml and turns I/O and parse failures into
 * MessageException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using Devart.Shell;
using Devart.Shell.Wizard;
using Devart.Shell.Controls;
using Devart.SytaTor.Resources;

namespace Devart.SytaTor
{
  public class BackupTemplate
  {
    // Methods
    public void SaveToXml(XmlTextWriter writer)
    {
      writer.WriteStartDocument();
      writer.WriteComment(" Devart (www.devart.example), export template file");
      writer.WriteComment(" Modifying this generated file will probably render it invalid ");
      writer.WriteStartElement("ExportTemplate");
      // The version written is always 1; on load, a non-numeric FormatVersion makes int.Parse
      // throw a FormatException, which LoadFromFile reports as a bad file.
      writer.WriteAttributeString("FormatVersion", 1.ToString(CultureInfo.InvariantCulture));
      writer.WriteStartElement("LastSuccessfullDate");
      // The sortable pattern yyyy-MM-ddTHH:mm:ss carries no time zone, so a loaded date comes back
      // with unspecified kind.
      writer.WriteString(this.LastUsedDate.ToString(DateTimeFormatInfo.InvariantInfo.SortableDateTimePattern));
      writer.WriteEndElement();
      writer.WriteStartElement("Provider");
      // The Guid's default text form is the one the Guid(string) constructor in LoadFromXml
      // accepts.
      writer.WriteString(this.Provider.ToString());
      writer.WriteEndElement();
      writer.WriteStartElement("ConnectionName");
      writer.WriteString(this.ConnectionName);
      writer.WriteEndElement();
      writer.WriteStartElement("ConnectionString");
      writer.WriteString(this.ConnectionString);
      writer.WriteEndElement();
      writer.WriteStartElement("Database");
      writer.WriteString(this.Database);
      writer.WriteEndElement();
      writer.WriteStartElement("OutputDirectory");
      writer.WriteString(this.OutputDirectory);
      writer.WriteEndElement();
      writer.WriteStartElement("BaseFileName");
      writer.WriteString(this.BaseFileName);
      writer.WriteEndElement();
      writer.WriteStartElement("Mode");
      writer.WriteString(this.Mode.ToString());
      writer.WriteEndElement();
      writer.WriteStartElement("AppendTimestamp");
      writer.WriteString(this.AppendTimestamp.ToString(CultureInfo.InvariantCulture));
      writer.WriteEndElement();
      writer.WriteStartElement("MaxDays");
      writer.WriteString(this.MaxDays.ToString(CultureInfo.InvariantCulture));
      writer.WriteEndElement();
      writer.WriteStartElement("MaxFilesCount");
      writer.WriteString(this.MaxFilesCount.ToString(CultureInfo.InvariantCulture));
      writer.WriteEndElement();
      // The CompressionInfo getter creates an instance on demand, so this call never sees null.
      // With Compress false it writes a self-closed Compression element, which LoadFromXml then
      // skips.
      this.CompressionInfo.SaveToXml(writer);
      this.WriteDatabaseObjects(writer);
      writer.WriteStartElement("Options");
      // Options is not created on demand, so it must be assigned before saving and before loading
      // a file that has a non-empty Options element.
      this.Options.Save(writer);
      writer.WriteEndElement();
      writer.WriteEndElement();
      writer.WriteEndDocument();
    }

    private void WriteDatabaseObjects(XmlTextWriter writer)
    {
      writer.WriteStartElement("DatabaseObjects");
      // With a null dictionary, an empty DatabaseObjects element is written. On load it is skipped
      // as empty, so DatabaseObjects keeps its current value.
      if (this.DatabaseObjects != null)
      {
        // Types and names are written in the dictionary's enumeration order, as one
        // DatabaseObjectType element per key holding one DatabaseObject element per name.
        foreach (string type in this.DatabaseObjects.Keys)
        {
          IList<string> objects = this.DatabaseObjects[type];
          writer.WriteStartElement("DatabaseObjectType");
          writer.WriteAttributeString("ObjectType", type);
          foreach (string obj in objects)
          {
            writer.WriteStartElement("DatabaseObject");
            writer.WriteString(obj);
            writer.WriteEndElement();
          }
          writer.WriteEndElement();
        }
      }
      writer.WriteEndElement();
    }

    private static void ThrowInvalidProject(string fileName, XmlTextReader reader, string expectedName, string actualName)
    {
      // The message gets the file name, the reader's current line, the expected element name and
      // the name actually found.
      throw new MessageException(string.Format(CultureInfo.CurrentCulture, ProviderSR.InvalidBackupProject, fileName, reader.LineNumber, expectedName, actualName));
    }

    public void LoadFromXml(string fileName, XmlTextReader reader)
    {
      int num = 0;
      // MoveToContent skips the declaration and the leading comments, so the root check below sees
      // the first element.
      reader.MoveToContent();
      if (reader.Name != "ExportTemplate")
        ThrowInvalidProject(fileName, reader, "ExportTemplate", reader.Name);
      string attribute = reader.GetAttribute("FormatVersion");
      if (!string.IsNullOrEmpty(attribute))
        num = int.Parse(attribute, NumberStyles.Integer);
      else
        num = 0;
      // Each Read moves one node deeper or onward through the whole document. The handlers for
      // DatabaseObjects, Options and Compression read ahead through their own content before this
      // loop resumes.
      while (reader.Read())
      {
        // Empty elements such as <MaxDays/> are skipped, so their fields keep their prior values.
        // An element with an empty body, like <MaxDays></MaxDays>, instead moves Read onto the end
        // tag, whose Value is the empty string.
        if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
          continue;
        switch (reader.Name)
        {
          case "LastSuccessfullDate":
            // Each simple setting assumes a single text node follows the start tag; Read moves
            // onto it and Value is its text.
            reader.Read();
            DateTime lastUsedDate;
            // The date is reset first, so an unparsable value leaves DateTime.MinValue rather than
            // the earlier date.
            this.lastUsedDate = DateTime.MinValue;
            if (DateTime.TryParse(reader.Value, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out lastUsedDate))
              this.lastUsedDate = lastUsedDate;
            break;
          case "Provider":
            reader.Read();
            // Malformed text makes the Guid constructor throw a FormatException, which
            // LoadFromFile catches and reports with the line number.
            this.Provider = new Guid(reader.Value);
            break;
          case "ConnectionName":
            reader.Read();
            this.connectionName = reader.Value;
            break;
          case "ConnectionString":
            reader.Read();
            this.connectionString = reader.Value;
            break;
          case "Database":
            reader.Read();
            this.database = reader.Value;
            break;
          case "OutputDirectory":
            reader.Read();
            // This goes through the property rather than the field, so the expanded directory is
            // recomputed as well.
            this.OutputDirectory = reader.Value;
            break;
          case "BaseFileName":
            reader.Read();
            this.baseFileName = reader.Value;
            break;
          case "DatabaseObjects":
            this.ReadDatabaseObjects(reader);
            break;
          case "Options":
            reader.Read();
            this.Options.Load(reader);
            break;
          case "AppendTimestamp":
            reader.Read();
            // bool.TryParse accepts True or False in any case; anything else yields false.
            if (!bool.TryParse(reader.Value, out this.appendTimestamp))
              this.appendTimestamp = false;
            break;
          case "Mode":
            reader.Read();
            try
            {
              // Enum.Parse is case-sensitive and also accepts numeric text. A name it does not
              // know falls back to BackupMode.All.
              this.Mode = (BackupMode)Enum.Parse(this.Mode.GetType(), reader.Value);
            }
            catch (ArgumentException)
            {
              this.Mode = BackupMode.All;
            }
            break;
          case "MaxDays":
            reader.Read();
            // NumberStyles.None allows digits only, so text such as "-1", " 5" or a value beyond
            // int range fails and becomes 0.
            if (!int.TryParse(reader.Value, NumberStyles.None, CultureInfo.InvariantCulture, out this.maxDays))
              this.maxDays = 0;
            break;
          case "MaxFilesCount":
            reader.Read();
            if (!int.TryParse(reader.Value, NumberStyles.None, CultureInfo.InvariantCulture, out this.maxFilesCount))
              this.maxFilesCount = 0;
            break;
          // The Compression element is handed over while the reader is still on its start tag.
          // CompressionInfo then reads until the matching end tag.
          case "Compression":
            this.CompressionInfo.LoadFromXml(reader);
            break;
        }
      }
    }

    public void LoadFromFile(string fileName)
    {
      XmlTextReader reader = null;
      Exception exception1 = null;
      int lineNumber = 0;
      try
      {
        // Opening the file can throw FileNotFoundException or DirectoryNotFoundException, both
        // IOExceptions, or UnauthorizedAccessException. These are rethrown at once with their own
        // message and no line number.
        reader = new XmlTextReader(new StreamReader(fileName));
        // With no resolver, external DTDs and entities are not fetched while parsing.
        reader.XmlResolver = null;
        // Whitespace nodes are dropped, so a Read after a start tag lands on the element's text or
        // its first child rather than on indentation.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        this.LoadFromXml(fileName, reader);
      }
      catch (UnauthorizedAccessException exception)
      {
        throw new MessageException(exception.Message, exception);
      }
      catch (IOException ioExc)
      {
        throw new MessageException(ioExc.Message, ioExc);
      }
      catch (XmlException exc)
      {
        exception1 = exc;
      }
      catch (ArgumentNullException exc)
      {
        // ArgumentNullException derives from ArgumentException and so has to be caught first.
        // Both, like the other parse failures, are kept and reported below together with the line
        // where reading stopped.
        exception1 = exc;
      }
      catch (ArgumentException exc)
      {
        exception1 = exc;
      }
      catch (InvalidOperationException exc)
      {
        exception1 = exc;
      }
      catch (FormatException exc)
      {
        exception1 = exc;
      }
      finally
      {
        if (reader != null)
        {
          lineNumber = reader.LineNumber;
          reader.Close();
        }
      }
      // Reported after the finally, so the reader is already closed; the line number was taken
      // before closing it.
      if (exception1 != null)
        throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.InvalidXmlFileFormat, fileName, lineNumber, exception1.Message));
    }

    private void ReadDatabaseObjects(XmlTextReader reader)
    {
      IDictionary<string, IList<string>> dictionary = new Dictionary<string, IList<string>>();
      do
      {
        // Reading stops at the DatabaseObjects end tag. Until then, every DatabaseObjectType start
        // tag met on the way is handed to ReadDatabaseObjectType.
        if ((reader.Name == "DatabaseObjects") && ((reader.NodeType == XmlNodeType.EndElement) || reader.IsEmptyElement))
          break;
        if (reader.Name == "DatabaseObjectType")
          this.ReadDatabaseObjectType(reader, dictionary);
      } while (reader.Read());
      // An element with no types gives null, the same state as a file without the element.
      if (dictionary.Count == 0)
        this.databaseObjects = null;
      else
        this.databaseObjects = dictionary;
    }

    private void ReadDatabaseObjectType(XmlTextReader reader, IDictionary<string, IList<string>> objects)
    {
      // For example, <DatabaseObjectType ObjectType="T"> holding DatabaseObject elements with
      // texts A and B adds key T with the list [A, B].
      string attribute = reader.GetAttribute("ObjectType");
      List<string> list = new List<string>();
      // A repeated ObjectType makes Add throw ArgumentException, and a missing attribute gives a
      // null key that throws ArgumentNullException. LoadFromFile reports either as an invalid
      // file.
      objects.Add(attribute, list);
      do
      {
        // This returns at the type's end tag, or at once for a self-closed type, which still adds
        // an empty list.
        if ((reader.Name == "DatabaseObjectType") && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
          return;
        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "DatabaseObject"))
        {
          reader.Read();
          string text = reader.Value;
          // Entries with empty text are dropped.
          if (!string.IsNullOrEmpty(text))
          {
            list.Add(text);
          }
        }
      } while (reader.Read());
    }

    // Properties
    public Guid Provider
    {
      get { return this.provider; }
      set { this.provider = value; }
    }
    public string ConnectionName
    {
      get { return this.connectionName; }
      set { this.connectionName = value; }
    }

    public string ConnectionString
    {
      get { return this.connectionString; }
      set { this.connectionString = value; }
    }

    public string Database
    {
      get { return this.database; }
      set { this.database = value; }
    }

    public string OutputDirectory
    {
      get { return this.outputDirectory; }
      set
      {
        // The expanded copy is computed at assignment time from the current environment. The saved
        // file keeps the unexpanded text, and unknown %NAME% variables are left as written.
        this.outputDirectory = value;
        if (this.outputDirectory == null)
          this.outputDirectoryExpanded = null;
        else
          this.outputDirectoryExpanded = Environment.ExpandEnvironmentVariables(this.outputDirectory);
      }
    }

    public string OutputDirectoryExpanded
    {
      get { return this.outputDirectoryExpanded; }
    }

    public string BaseFileName
    {
      get { return this.baseFileName; }
      set { this.baseFileName = value; }
    }

    public IDictionary<string, IList<string>> DatabaseObjects
    {
      get { return this.databaseObjects; }
      set { this.databaseObjects = value; }
    }

    public IOptionGroup Options
    {
      get { return this.options; }
      set { this.options = value; }
    }

    public DateTime LastUsedDate
    {
      get { return this.lastUsedDate; }
      set { this.lastUsedDate = value; }
    }

    public bool AppendTimestamp
    {
      get { return this.appendTimestamp; }
      set { this.appendTimestamp = value; }
    }

    public CompressionInfo CompressionInfo
    {
      get
      {
        // This getter never returns null; assigning null only makes the next read create a fresh
        // default instance.
        if (this.compressionInfo == null)
          this.compressionInfo = new CompressionInfo();
        return this.compressionInfo;
      }
      set { this.compressionInfo = value; }
    }
    
    public BackupMode Mode
    {
      get { return this.mode; }
      set { this.mode = value; }
    }

    public int MaxDays
    {
      get { return this.maxDays; }
      set { this.maxDays = value; }
    }

    public int MaxFilesCount
    {
      get { return this.maxFilesCount; }
      set { this.maxFilesCount = value; }
    }

    // Fields
    private string connectionName;
    private string connectionString;
    private string outputDirectory;
    private string outputDirectoryExpanded;
    private string baseFileName;
    private string database;
    private IDictionary<string, IList<string>> databaseObjects;
    private IOptionGroup options;
    private DateTime lastUsedDate;
    private bool appendTimestamp;
    private CompressionInfo compressionInfo;
    /// <summary>
    /// A template that never loads or sets Mode uses All, the same value LoadFromXml falls back to
    /// for an unknown mode.
    /// </summary>
    private BackupMode mode = BackupMode.All;
    private int maxDays;
    private int maxFilesCount;
    private Guid provider;
  }
}
