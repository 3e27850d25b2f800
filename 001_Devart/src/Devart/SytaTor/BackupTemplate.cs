/*
 * Holds the settings of a saved export template and reads and writes them as XML under an
 * ExportTemplate root. SaveToXml writes every setting in a fixed order. LoadFromXml walks the
 * document and assigns each known element by name, so element order does not matter, and unknown
 * or self-closing elements are skipped, leaving those properties unchanged. LoadFromFile opens the
 * file, delegates to LoadFromXml and turns parse and format failures into a MessageException that
 * carries the file name and line. Options and CompressionInfo read and write their own parts, so
 * Options must be assigned before saving or loading.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using System.Xml;
using Devart.Shell.Utils;
using System.IO;
using System.Globalization;

namespace Devart.SytaTor
{
    public class BackupTemplate
    {
        /// <summary>
        /// Written as the FormatVersion attribute; loading only checks that the attribute parses as
        /// an integer.
        /// </summary>
        private const int FormatVersion = 1;

        private string outputDirectory;
        private string outputDirectoryExpanded;
        private CompressionInfo compressionInfo;

        public Guid Provider { get; set; }
        public string ConnectionName { get; set; }
        public string ConnectionString { get; set; }
        public string Database { get; set; }
        public string OutputDirectory
        {
            get { return outputDirectory; }
            set
            {
                outputDirectory = value;
                // Variables are expanded once, on assignment: %TEMP%\Backups keeps its raw text in
                // OutputDirectory while OutputDirectoryExpanded gets the expanded path, and null
                // stays null in both.
                outputDirectoryExpanded = outputDirectory == null ?
                    null : Environment.ExpandEnvironmentVariables(outputDirectory);
            }
        }
        public string OutputDirectoryExpanded { get { return outputDirectoryExpanded; } }
        public string BaseFileName { get; set; }

        /// <summary>
        /// Keyed by object type name; loading sets it to null when the DatabaseObjects element has
        /// no DatabaseObjectType children.
        /// </summary>
        public IDictionary<string, IList<string>> DatabaseObjects { get; set; }

        //Options
        public IOptionGroup Options { get; set; }

        //internal
        public DateTime LastUsedDate { get; set; }

        public bool AppendTimestamp { get; set; }

        /// <summary>
        /// Created on first read, so SaveToXml and LoadFromXml can call into it without a null
        /// check.
        /// </summary>
        public CompressionInfo CompressionInfo { get { return compressionInfo ?? (compressionInfo = new CompressionInfo()); } set { compressionInfo = value; } }

        public BackupMode Mode { get; set; } = BackupMode.All;

        public int MaxDays { get; set; }

        public int MaxFilesCount { get; set; }

        public void SaveToXml(XmlTextWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteComment(" Devart (www.vendor.example), export template file");
            writer.WriteComment(" Modifying this generated file will probably render it invalid ");

            writer.WriteStartElement("ExportTemplate");
            writer.WriteAttributeString("FormatVersion", FormatVersion.ToString(CultureInfo.InvariantCulture));

            //internal data
            writer.WriteStartElement("LastSuccessfullDate");
            // The sortable pattern keeps whole seconds and no time zone, so fractions of a second
            // are lost on a save and load round trip.
            writer.WriteString(LastUsedDate.ToString(DateTimeFormatInfo.InvariantInfo.SortableDateTimePattern));
            writer.WriteEndElement();

            //external data
            writer.WriteStartElement("Provider");
            writer.WriteString(Provider.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("ConnectionName");
            writer.WriteString(ConnectionName);
            writer.WriteEndElement();

            writer.WriteStartElement("ConnectionString");
            writer.WriteString(ConnectionString);
            writer.WriteEndElement();

            writer.WriteStartElement("Database");
            writer.WriteString(Database);
            writer.WriteEndElement();

            writer.WriteStartElement("OutputDirectory");
            writer.WriteString(OutputDirectory);
            writer.WriteEndElement();

            writer.WriteStartElement("BaseFileName");
            writer.WriteString(BaseFileName);
            writer.WriteEndElement();

            writer.WriteStartElement("Mode");
            writer.WriteString(Mode.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("AppendTimestamp");
            // Boolean ToString gives True or False, which bool.TryParse reads back regardless of
            // case.
            writer.WriteString(AppendTimestamp.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            writer.WriteStartElement("MaxDays");
            writer.WriteString(MaxDays.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            writer.WriteStartElement("MaxFilesCount");
            writer.WriteString(MaxFilesCount.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            // CompressionInfo writes its own settings, and on load the Compression element is
            // handed back to it.
            CompressionInfo.SaveToXml(writer);

            WriteDatabaseObjects(writer);

            writer.WriteStartElement("Options");
            // Options.Save writes inside the Options element, so Options must not be null here.
            Options.Save(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteEndDocument();
        }

        private void WriteDatabaseObjects(XmlTextWriter writer)
        {
            writer.WriteStartElement("DatabaseObjects");
            // A null dictionary still writes an empty DatabaseObjects element, which LoadFromXml
            // skips as empty, leaving the property as it was.
            if (DatabaseObjects != null)
            {
                foreach (string type in DatabaseObjects.Keys)
                {
                    ICollection<string> objectNames = DatabaseObjects[type];
                    writer.WriteStartElement("DatabaseObjectType");
                    writer.WriteAttributeString("ObjectType", type);
                    foreach (string objectName in objectNames)
                    {
                        writer.WriteStartElement("DatabaseObject");
                        writer.WriteString(objectName);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public void LoadFromXml(string fileName, XmlTextReader reader)
        {
            reader.MoveToContent();

            // Template
            if (reader.Name != "ExportTemplate")
                throw new MessageException(string.Format(CultureInfo.CurrentCulture, ProviderSR.InvalidBackupProject, fileName, reader.LineNumber, "ExportTemplate", reader.Name));

            string formatVersion = reader.GetAttribute("FormatVersion");
            if (!string.IsNullOrEmpty(formatVersion))
                int.Parse(formatVersion, NumberStyles.Integer);

            while (reader.Read())
            {
                // Self-closing elements are skipped. For the simple value elements, the Read that
                // follows moves onto the text node, and its Value is assigned.
                if (reader.NodeType == XmlNodeType.Element &&
                    !reader.IsEmptyElement)
                {

                    switch (reader.Name)
                    {
                        //internal data

                        case "LastSuccessfullDate":
                            reader.Read();
                            // Reset first, so an unparsable date leaves DateTime.MinValue rather
                            // than the earlier value.
                            LastUsedDate = DateTime.MinValue;
                            DateTime val;
                            if (DateTime.TryParse(reader.Value, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out val))
                                LastUsedDate = val;
                            break;

                        //external data

                        case "Provider":
                            reader.Read();
                            // A malformed GUID throws FormatException, which LoadFromFile reports.
                            Provider = new Guid(reader.Value);
                            break;

                        case "ConnectionName":
                            reader.Read();
                            ConnectionName = reader.Value;
                            break;

                        case "ConnectionString":
                            reader.Read();
                            ConnectionString = reader.Value;
                            break;

                        case "Database":
                            reader.Read();
                            Database = reader.Value;
                            break;

                        case "OutputDirectory":
                            reader.Read();
                            OutputDirectory = reader.Value;
                            break;

                        case "BaseFileName":
                            reader.Read();
                            BaseFileName = reader.Value;
                            break;

                        case "DatabaseObjects":
                            // Reads up to the closing DatabaseObjects tag and replaces the whole
                            // dictionary.
                            DatabaseObjects = LoadBackupObjects(reader);
                            break;

                        case "Options":
                            //options
                            reader.Read();
                            Options.Load(reader);
                            break;

                        //External Properties

                        case "AppendTimestamp":
                            reader.Read();
                            bool bval;
                            if (!bool.TryParse(reader.Value, out bval))
                                bval = false;
                            AppendTimestamp = bval;
                            break;


                        case "Mode":
                            reader.Read();
                            try
                            {
                                // The enum type comes from the current Mode value; an unknown name
                                // or an empty value throws ArgumentException, and Mode falls back
                                // to BackupMode.All.
                                Mode = (BackupMode)Enum.Parse(Mode.GetType(), reader.Value);
                            }
                            catch (ArgumentException)
                            {
                                Mode = BackupMode.All;
                            }
                            break;

                        case "MaxDays":
                            reader.Read();
                            int ival;
                            // NumberStyles.None accepts digits only, so 30 loads as 30, while -5
                            // or a value padded with spaces falls back to 0.
                            if (!int.TryParse(reader.Value, NumberStyles.None, CultureInfo.InvariantCulture, out ival))
                                ival = 0;
                            MaxDays = ival;
                            break;

                        case "MaxFilesCount":
                            reader.Read();
                            if (!int.TryParse(reader.Value, NumberStyles.None, CultureInfo.InvariantCulture, out ival))
                                ival = 0;
                            MaxFilesCount = ival;
                            break;

                        case "Compression":
                            CompressionInfo.LoadFromXml(reader);
                            break;
                    }
                }
            }
        }

        public void LoadFromFile(string fileName)
        {
            XmlTextReader reader = null;
            Exception exception = null;
            int lineNumber = 0;
            try
            {
                // Whitespace nodes are dropped so each Read after a start tag lands on its text,
                // and the null resolver keeps external references from being fetched.
                reader = new XmlTextReader(new StreamReader(fileName));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;
                LoadFromXml(fileName, reader);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access and I/O failures keep their own message, without the file name or line.
                throw new MessageException(ex.Message, ex);
            }
            catch (IOException ex)
            {
                throw new MessageException(ex.Message, ex);
            }
            catch (XmlException ex)
            {
                // Parse and format failures are held until the reader is closed, so the message
                // can include the line where reading stopped.
                exception = ex;
            }
            catch (ArgumentNullException ex)
            {
                // Declared before ArgumentException because it derives from it; a missing
                // ObjectType attribute reaches here, and a repeated one reaches the
                // ArgumentException handler.
                exception = ex;
            }
            catch (ArgumentException ex)
            {
                exception = ex;
            }
            catch (InvalidOperationException ex)
            {
                exception = ex;
            }
            catch (FormatException ex)
            {
                exception = ex;
            }
            finally
            {
                if (reader != null)
                {
                    // Taken before Close, while the reader still reports its position.
                    lineNumber = reader.LineNumber;
                    reader.Close();
                }
            }

            if (exception != null)
                throw new MessageException(
                    string.Format(CultureInfo.CurrentCulture, DbErrorsRes.InvalidXmlFileFormat, fileName,
                    lineNumber, exception.Message));
        }

        private IDictionary<string, IList<string>> LoadBackupObjects(XmlTextReader reader)
        {
            IDictionary<string, IList<string>> objects = new Dictionary<string, IList<string>>();

            // Tests the current node before each Read and stops at the DatabaseObjects end tag;
            // each DatabaseObjectType start tag is handed to LoadObjects.
            while (!(reader.Name == "DatabaseObjects" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) && reader.Read())
                if (reader.Name == "DatabaseObjectType")
                    LoadObjects(reader, objects);

            if (objects.Count == 0)
                return null;
            else
                return objects;
        }

        private void LoadObjects(XmlTextReader reader, IDictionary<string, IList<string>> objects)
        {
            string key = reader.GetAttribute("ObjectType");

            List<string> dbobjects = new List<string>();
            // The list is registered before reading, so a type with no objects still appears with
            // an empty list; a repeated ObjectType makes Add throw ArgumentException and a missing
            // one ArgumentNullException.
            objects.Add(key, dbobjects);
            do
            {
                // Stops on the type's end tag, or at once when the type element is self-closing.
                if (reader.Name == "DatabaseObjectType" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "DatabaseObject")
                    {
                        reader.Read();
                        string value = reader.Value;
                        // Empty object names are dropped.
                        if (!string.IsNullOrEmpty(value))
                            dbobjects.Add(value);
                    }
                }
            } while (reader.Read());
        }
    }
}
