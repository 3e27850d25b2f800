/*
 * Saves a database transfer setup to an XML template and loads it back. Write serializes the
 * TransferManager's connections, shared folder, proxy accounts, databases with their target files,
 * login options, login mappings and error handling settings under a DbTransferTemplate root. Read
 * walks the same element names back into that manager. CallRead opens the file, configures the
 * reader and turns file, access and parse errors into MessageException. All reading helpers share
 * one forward-only XmlTextReader, and each loops until its own closing tag, so the caller resumes
 * just past that subtree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.SytaTor.SqlServer.TransferControl;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.TransferControl
{
	/// <summary>
	/// Keeps no state besides the TransferManager, which Write reads from and Read fills in place.
	/// </summary>
	internal class BackupProjectController
	{
		/// <summary>
		/// Set once by the constructor and used by every read and write method as both source and
		/// target of the template data.
		/// </summary>
		private TransferManager transferManager;

		public BackupProjectController(TransferManager transferManager)
		{
			this.transferManager = transferManager;
		}

		public TransferManager TransferManager
		{
			get { return transferManager; }
		}

		/// <summary>
		/// Writes data to file using XmlTextWriter
		/// </summary>
		/// <param name="xmlWriter">XmlTextWriter object</param>
		public void Write(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteComment(" Devart (www.devart.example), export template file");
			xmlWriter.WriteComment(" Modifying this generated file will probably render it invalid ");

			xmlWriter.WriteStartElement("DbTransferTemplate");
			// The version attribute is always written as the invariant-culture text of 1.
			xmlWriter.WriteAttributeString("FormatVersion", 1.ToString(CultureInfo.InvariantCulture));

			// Each connection element is emitted even when the connection is null, and then has no
			// content. Read skips elements that are empty, so the matching manager property is
			// left as it was.
			xmlWriter.WriteStartElement("SourceConnectionName");
			if (transferManager.SourceConnection != null)
				xmlWriter.WriteString((transferManager.SourceConnection.DataConnection.Name));
			xmlWriter.WriteEndElement();

			// The string must follow the name: Read builds the connection when it meets the
			// string, using the name captured from the preceding element.
			xmlWriter.WriteStartElement("SourceConnectionString");
			if (transferManager.SourceConnection != null)
				xmlWriter.WriteString((transferManager.SourceConnection.DataConnection.DisplayConnectionString));
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("TargetConnectionName");
			if (transferManager.TargetConnection != null)
				xmlWriter.WriteString((transferManager.TargetConnection.DataConnection.Name));
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("TargetConnectionString");
			if (transferManager.TargetConnection != null)
				xmlWriter.WriteString((transferManager.TargetConnection.DataConnection.DisplayConnectionString));
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("SharedFolder");
			xmlWriter.WriteString(transferManager.SharedFolder);
			xmlWriter.WriteEndElement();

			// A proxy element holds UserName and Password, then an optional OperatingSystemProxy.
			// read_ProxyAccount reads all three from this one element and hands the OS proxy back
			// through a ref parameter.
			xmlWriter.WriteStartElement("SourceProxyAccount");
			if (transferManager.SourceProxyAccount != null)
				write_ProxyAccountInfo(xmlWriter, transferManager.SourceProxyAccount);
			if (transferManager.SourceOSProxy != null)
				write_OSProxyInfo(xmlWriter, transferManager.SourceOSProxy);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("TargetProxyAccount");
			if (transferManager.TargetProxyAccount != null)
				write_ProxyAccountInfo(xmlWriter, transferManager.TargetProxyAccount);
			if (transferManager.TargetOSProxy != null)
				write_OSProxyInfo(xmlWriter, transferManager.TargetOSProxy);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("Databases");
			write_Databases(xmlWriter, transferManager.Databases);
			xmlWriter.WriteEndElement();

			// CopyLoginsMode and ShowAllServerLogins are written directly under the root, not
			// inside Logins, and Read handles them as top-level cases.
			write_Logins(xmlWriter);

			xmlWriter.WriteStartElement("Logins");
			write_CreateLoginsTree(xmlWriter, transferManager.Logins);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("ErrorHandlingSettings");
			write_ErrorHandlingSettings(xmlWriter, transferManager.ErrorSettings);
			xmlWriter.WriteEndElement();

			// Closes DbTransferTemplate.
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndDocument();
		}

		/// <summary>
		/// Read data from file with using XmlTextReader object
		/// </summary>
		/// <param name="filePath">File path</param>
		/// <param name="xmlReader">XmlTextReader object</param>
		public void Read(string filePath, XmlTextReader xmlReader)
		{
			// Skips the declaration and comments so the reader lands on the root element before
			// its name is checked.
			xmlReader.MoveToContent();
			if (xmlReader.Name != "DbTransferTemplate")
				throw new MessageException(string.Format(CultureInfo.CurrentCulture, ProviderSR.InvalidBackupProject, filePath, xmlReader.LineNumber, "DbTransferTemplate", xmlReader.Name));

			string profileFormatVersionString = xmlReader.GetAttribute("FormatVersion");
			if (!string.IsNullOrEmpty(profileFormatVersionString))
			{
				int fileFormatVersion = int.Parse(profileFormatVersionString, System.Globalization.NumberStyles.Integer);
			}

			// These names survive across loop iterations so the later ConnectionString case can
			// pass them on. If a string element comes first, an empty name is used.
			string SourceDataConnectionName = string.Empty;
			string TargetDataConnectionName = string.Empty;
			// Visits every node in document order and acts only on non-empty start elements.
			// Helpers called for container elements consume their whole subtree, so nested
			// elements such as Name are never seen here.
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
				{
					switch (xmlReader.Name)
					{
						case "SourceConnectionName":
							// Moves from the start tag to its text node, so Value is the element's
							// content.
							xmlReader.Read();
							SourceDataConnectionName = xmlReader.Value;
							break;
						case "SourceConnectionString":
							xmlReader.Read();
							transferManager.SourceConnection = createDataConnection(filePath, SourceDataConnectionName, xmlReader.Value);
							break;
						case "TargetConnectionName":
							xmlReader.Read();
							TargetDataConnectionName = xmlReader.Value;
							break;
						case "TargetConnectionString":
							xmlReader.Read();
							transferManager.TargetConnection = createDataConnection(filePath, TargetDataConnectionName, xmlReader.Value);
							break;
						case "SharedFolder":
							xmlReader.Read();
							transferManager.SharedFolder = xmlReader.Value;
							break;
						case "SourceProxyAccount":
							// Stays null unless the proxy element contains an OperatingSystemProxy
							// child.
							ProxyOSAccount osProxyAccount = null;
							transferManager.SourceProxyAccount = read_ProxyAccount(xmlReader, ref osProxyAccount);
							transferManager.SourceOSProxy = osProxyAccount;
							break;
						case "TargetProxyAccount":
							ProxyOSAccount osProxyAccount2 = null;
							transferManager.TargetProxyAccount = read_ProxyAccount(xmlReader, ref osProxyAccount2);
							transferManager.TargetOSProxy = osProxyAccount2;
							break;
						case "Databases":
							// Appends to the manager's existing list rather than replacing it; the
							// same holds for Logins below.
							transferManager.Databases.AddRange(read_Databases(xmlReader));
							break;
						case "CopyLoginsMode":
							xmlReader.Read();
							// The enum is stored as its integer. Non-numeric text throws
							// FormatException, which CallRead reports as an invalid file format.
							transferManager.CopyLoginsMode = (CopyLoginsMode)Convert.ToInt32(xmlReader.Value);
							break;
						case "ShowAllServerLogins":
							xmlReader.Read();
							// Accepts the "True"/"False" text that bool.ToString produces in
							// write_Logins.
							transferManager.ShowAllServerLogins = Convert.ToBoolean(xmlReader.Value);
							break;
						case "Logins":
							transferManager.Logins.AddRange(read_Logins(xmlReader));
							break;
						case "ErrorHandlingSettings":
							// Updates the manager's ErrorSettings object in place.
							read_ErrorHandlingSettings(xmlReader, transferManager.ErrorSettings);
							break;
					}
				}
			}
		}

		public void CallRead(string filePath)
		{
			XmlTextReader xmlReader = null;
			Exception ex = null;
			try
			{
				xmlReader = new XmlTextReader(new StreamReader(filePath));
				// Whitespace nodes are dropped, so after each helper's Read the reader sits on the
				// next element or text rather than on indentation.
				xmlReader.WhitespaceHandling = WhitespaceHandling.None;
				// A null resolver stops the reader from resolving external resources referenced by
				// the document.
				xmlReader.XmlResolver = null;
				Read(filePath, xmlReader);
			}
			catch (UnauthorizedAccessException exc)
			{
				// Access and I/O failures are rethrown at once with their own message, without the
				// file path or line number.
				throw new MessageException(exc.Message, exc);
			}
			catch (IOException exc)
			{
				throw new MessageException(exc.Message, exc);
			}
			catch (XmlException exc)
			{
				// Parse and conversion failures are only recorded here. The finally block closes
				// the reader first, and the message is built afterwards.
				ex = exc;
			}
			catch (ArgumentNullException exc)
			{
				ex = exc;
			}
			catch (ArgumentException exc)
			{
				ex = exc;
			}
			catch (InvalidOperationException exc)
			{
				ex = exc;
			}
			catch (FormatException exc)
			{
				ex = exc;
			}
			finally
			{
				if (xmlReader != null)
					xmlReader.Close();
			}

			// The message combines the file path, a line number (0 if the reader was never
			// created) and the original error text.
			if (ex != null)
				throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.InvalidXmlFileFormat,
										   filePath, xmlReader == null ? 0 : xmlReader.LineNumber, ex.Message));
		}

		/// <summary>
		/// Creates a new SQL connection from the stored name and string through the shared utility,
		/// with the CreateNew and ShowOptionsDialog options, and returns its ConnectionSupport.
		/// </summary>
		private IDataConnectionSupport createDataConnection(string backupFilePath, string connectionName, string connectionString)
		{
			return SytaTorUtils.CreateConnection(Constants.SqlProviderId, Guid.Empty, backupFilePath, null, connectionString,
				connectionName, ConnectionCreationOptions.CreateNew | ConnectionCreationOptions.ShowOptionsDialog, false).ConnectionSupport;
		}

		/// <summary>
		/// Entered on the Databases start tag. Because the do-while tests the current node before
		/// reading, an empty or closing Databases tag ends the loop at once. On each DatabaseInfo
		/// start tag it advances one node and delegates. read_DatabaseInfo returns on the matching
		/// end tag, and this loop's Read steps past it.
		/// </summary>
		private List<DatabaseInfo> read_Databases(XmlTextReader xmlReader)
		{
			List<DatabaseInfo> result = new List<DatabaseInfo>();
			do
			{
				if (xmlReader.Name == "Databases" && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
				else if (xmlReader.Name == "DatabaseInfo")
				{
					xmlReader.Read();
					result.Add(read_DatabaseInfo(xmlReader));
				}
			}
			while (xmlReader.Read());

			return result;
		}

		/// <summary>
		/// Returns when the reader reaches the DatabaseInfo end tag. Unknown or empty child
		/// elements are ignored, so their properties keep the defaults of a new DatabaseInfo.
		/// </summary>
		private DatabaseInfo read_DatabaseInfo(XmlTextReader xmlReader)
		{
			DatabaseInfo info = new DatabaseInfo();
			do
			{
				if (xmlReader.Name == "DatabaseInfo" && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
				else if (xmlReader.NodeType != XmlNodeType.EndElement && !xmlReader.IsEmptyElement)
				{
					// The element name is saved before Read moves onto the text node, whose Name
					// is empty.
					string name = xmlReader.Name;
					xmlReader.Read();
					switch (name)
					{
						case "Name":
							info.DatabaseName = xmlReader.Value;
							break;
						case "AttachAs":
							info.AttachAs = xmlReader.Value;
							break;
						case "Operation":
							info.Operation = (DatabaseOperation)Convert.ToInt32(xmlReader.Value);
							break;
						case "Override":
							info.Override = Convert.ToBoolean(xmlReader.Value);
							break;
						case "TargetDatabaseInfo":
							// After the preceding Read, the reader is already on the first child
							// of TargetDatabaseInfo. The helper consumes up to its end tag. An
							// empty TargetDatabaseInfo, written when there was none, never reaches
							// this case.
							info.TargetDatabaseInfo = read_DatabaseFilesInfo(xmlReader, "TargetDatabaseInfo");
							break;
						default:
							break;
					}
				}
			}
			while (xmlReader.Read());

			return info;
		}

		/// <summary>
		/// Name and Owner must come before Files, because the result is constructed as soon as
		/// Files is met, using the values collected so far. Returns null if no Files element
		/// appears, and an object with no files if Files is empty.
		/// </summary>
		private DatabaseFilesInfo read_DatabaseFilesInfo(XmlTextReader xmlReader, string rootTagName)
		{
			string Name = null;
			string Owner = null;
			DatabaseFilesInfo result = null;

			do
			{
				if (xmlReader.Name == rootTagName && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
				else if (xmlReader.Name == "Files" && xmlReader.IsEmptyElement)
					result = new DatabaseFilesInfo(Name, Owner);
				else
					if (xmlReader.NodeType != XmlNodeType.EndElement && !xmlReader.IsEmptyElement)
					{
						string name = xmlReader.Name;
						xmlReader.Read();
						switch (name)
						{
							case "Name":
								Name = xmlReader.Value;
								break;
							case "Owner":
								Owner = xmlReader.Value;
								break;
							case "Files":
								// The preceding Read left the reader on the first File start tag,
								// or on the Files end tag when there are no files.
								result = new DatabaseFilesInfo(Name, Owner);

								do
								{
									// Stops at the Files end tag. The outer loop then reads on to
									// Name, Owner or the root end tag.
									if (xmlReader.Name == "Files" && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
									else if (xmlReader.Name == "File")
									{
										xmlReader.Read();
										result.Files.Add(read_File(xmlReader));
									}
								}
								while (xmlReader.Read());
								break;
							default:
								break;
						}
					}
			}
			while (xmlReader.Read());
			return result;
		}

		/// <summary>
		/// Values missing from the File element fall back to the Data type and a size of -1. Size
		/// is parsed with the current culture, as the writer formats it with the current culture
		/// too.
		/// </summary>
		private DatabaseFileInfo read_File(XmlTextReader xmlReader)
		{
			string name = null;
			string location = null;
			DatabaseFileTypes type = DatabaseFileTypes.Data;
			double size = -1;

			do
			{
				if (xmlReader.Name == "File" && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
				else
					if (xmlReader.NodeType != XmlNodeType.EndElement && !xmlReader.IsEmptyElement)
					{
						string _property = xmlReader.Name;
						xmlReader.Read();
						switch (_property)
						{
							case "Name":
								name = xmlReader.Value;
								break;
							case "Location":
								location = xmlReader.Value;
								break;
							case "Type":
								type = (DatabaseFileTypes)Convert.ToInt32(xmlReader.Value);
								break;
							case "Size":
								size = Convert.ToDouble(xmlReader.Value);
								break;
							default:
								break;
						}
					}
			}
			while (xmlReader.Read());

			return new DatabaseFileInfo(name, location, type, size);
		}

		/// <summary>
		/// Called while on the proxy start tag and takes its name as the end marker, so the same
		/// method serves both source and target proxies.
		/// </summary>
		private ProxyAccount read_ProxyAccount(XmlTextReader xmlReader, ref ProxyOSAccount osProxyAccount)
		{
			string rootTagName = xmlReader.Name;
			string UserName = null;
			string Password = null;

			// Steps off the start tag first. Otherwise the non-empty root tag would be taken as a
			// child, its Read would land on the first real child, and that child would be missed.
			xmlReader.Read();

			do
			{
				if (xmlReader.Name == rootTagName && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
				else
					if (xmlReader.NodeType != XmlNodeType.EndElement && !xmlReader.IsEmptyElement)
					{
						string name = xmlReader.Name;
						xmlReader.Read();
						switch (name)
						{
							case "UserName":
								UserName = xmlReader.Value;
								break;
							case "Password":
								// Reverses write_ProxyAccountInfo: the text is turned back into
								// bytes with Encoding.Default and decoded with the same static key
								// and vector.
								Password = MiscUtils.DecodeString(Encoding.Default.GetBytes(xmlReader.Value), shareKeyBytes, workSpaceVectorBytes);
								break;
							case "OperatingSystemProxy":
								osProxyAccount = new ProxyOSAccount() { Name = xmlReader.Value };
								break;
							default:
								break;
						}
					}
			}
			while (xmlReader.Read());

			// An account is returned only when a user name was read. An OS proxy found without one
			// is still passed back through the ref parameter.
			if (!string.IsNullOrEmpty(UserName))
			{
				return new ProxyAccount { UserName = UserName, Password = Password };
			}
			return null;
		}

		/// <summary>
		/// Same walk as read_Databases, collecting one LoginInfo for each Login start tag until the
		/// Logins end tag.
		/// </summary>
		private ICollection<LoginInfo> read_Logins(XmlTextReader xmlReader)
		{
			ICollection<LoginInfo> result = new List<LoginInfo>();

			do
			{
				if (xmlReader.Name == "Logins" && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
				else if (xmlReader.Name == "Login")
				{
					xmlReader.Read();
					result.Add(read_Login(xmlReader));
				}
			}
			while (xmlReader.Read());

			return result;
		}

		/// <summary>
		/// Reads SourceName and DestinationName up to the Login end tag. Empty or unknown children
		/// leave the new LoginInfo's defaults.
		/// </summary>
		private LoginInfo read_Login(XmlTextReader xmlReader)
		{
			LoginInfo loginInfo = new LoginInfo();
			do
			{
				if (xmlReader.Name == "Login" && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
				else if (xmlReader.NodeType != XmlNodeType.EndElement && !xmlReader.IsEmptyElement)
				{
					string name = xmlReader.Name;
					xmlReader.Read();
					switch (name)
					{
						case "SourceName":
							loginInfo.SourceName = xmlReader.Value;
							break;
						case "DestinationName":
							loginInfo.DestinationName = xmlReader.Value;
							break;
						default:
							break;
					}
				}
			}
			while (xmlReader.Read());

			return loginInfo;
		}

		private void read_ErrorHandlingSettings(XmlTextReader xmlReader, ErrorList errorSettings)
		{
			// Steps off the start tag for the same reason as in read_ProxyAccount.
			xmlReader.Read();

			do
			{
				if (xmlReader.Name == "ErrorHandlingSettings" && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement)) break;
				else if (xmlReader.NodeType != XmlNodeType.EndElement && !xmlReader.IsEmptyElement)
				{
					string name = xmlReader.Name;
					xmlReader.Read();
					switch (name)
					{
						case "ErrorHandlingType":
							errorSettings.ErrorHandlingMode = (ErrorHandlingMode)Convert.ToInt32(xmlReader.Value);
							break;
						case "WriteReportToLogFile":
							errorSettings.WriteReportToLogFile = Convert.ToBoolean(xmlReader.Value);
							break;
						case "LogFilePath":
							errorSettings.LogFilePath = xmlReader.Value;
							break;
						default:
							break;
					}
				}
			}
			while (xmlReader.Read());
		}

		private void write_ProxyAccountInfo(XmlTextWriter xmlWriter, ProxyAccount proxyAccount)
		{
			xmlWriter.WriteStartElement("UserName");
			xmlWriter.WriteString(proxyAccount.UserName);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("Password");
			// An empty or null password leaves the Password element empty, and on reading,
			// Password then stays null.
			if (!string.IsNullOrEmpty(proxyAccount.Password))
			{
				// The encoded bytes are stored as text through Encoding.Default, which
				// read_ProxyAccount reverses with GetBytes.
				byte[] encPasswordBytes = MiscUtils.EncodeString(proxyAccount.Password, shareKeyBytes, workSpaceVectorBytes);
				xmlWriter.WriteValue(Encoding.Default.GetString(encPasswordBytes));
			}
			xmlWriter.WriteEndElement();
		}

		private void write_OSProxyInfo(XmlTextWriter xmlWriter, ProxyOSAccount osProxyAccount)
		{
			xmlWriter.WriteStartElement("OperatingSystemProxy");
			xmlWriter.WriteString(osProxyAccount.Name);
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Each database becomes one DatabaseInfo element with children in the order Name,
		/// AttachAs, Operation, Override, TargetDatabaseInfo. Operation is written as an integer
		/// and Override as bool text, matching the conversions in read_DatabaseInfo.
		/// </summary>
		private void write_Databases(XmlTextWriter xmlWriter, List<DatabaseInfo> list)
		{
			foreach (DatabaseInfo di in list)
			{
				xmlWriter.WriteStartElement("DatabaseInfo");

				xmlWriter.WriteStartElement("Name");
				xmlWriter.WriteString(di.DatabaseName);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("AttachAs");
				xmlWriter.WriteString(di.AttachAs);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("Operation");
				xmlWriter.WriteString(((int)di.Operation).ToString());
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("Override");
				xmlWriter.WriteString(di.Override.ToString());
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("TargetDatabaseInfo");
				if (di.TargetDatabaseInfo != null)
					write_DatabaseFilesInfo(xmlWriter, di.TargetDatabaseInfo);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes Name and Owner before Files, the order read_DatabaseFilesInfo relies on to build
		/// its result.
		/// </summary>
		private void write_DatabaseFilesInfo(XmlTextWriter xmlWriter, DatabaseFilesInfo di)
		{
			xmlWriter.WriteStartElement("Name");
			xmlWriter.WriteString(di.Name);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("Owner");
			xmlWriter.WriteString(di.Owner);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("Files");
			foreach (DatabaseFileInfo fi in di.Files)
			{
				xmlWriter.WriteStartElement("File");

				xmlWriter.WriteStartElement("Name");
				xmlWriter.WriteString(fi.Name);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("Location");
				xmlWriter.WriteString(fi.Location);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("Type");
				xmlWriter.WriteString(((int)fi.Type).ToString());
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("Size");
				xmlWriter.WriteString(fi.Size.ToString());
				xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes the two login options as root-level elements that Read picks up by name.
		/// </summary>
		private void write_Logins(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("CopyLoginsMode");
			xmlWriter.WriteString(((int)transferManager.CopyLoginsMode).ToString());
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("ShowAllServerLogins");
			xmlWriter.WriteString(transferManager.ShowAllServerLogins.ToString());
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// One Login element per mapping. An empty list leaves the Logins element empty, which Read
		/// then skips.
		/// </summary>
		private void write_CreateLoginsTree(XmlTextWriter xmlWriter, List<LoginInfo> list)
		{
			foreach (LoginInfo loginInfo in list)
			{
				xmlWriter.WriteStartElement("Login");
				xmlWriter.WriteStartElement("SourceName");
				xmlWriter.WriteString(loginInfo.SourceName);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("DestinationName");
				xmlWriter.WriteString(loginInfo.DestinationName);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// The error mode is written as its integer value and the flag as bool text, the forms
		/// read_ErrorHandlingSettings converts back.
		/// </summary>
		private void write_ErrorHandlingSettings(XmlTextWriter xmlWriter, ErrorList errorSettings)
		{
			xmlWriter.WriteStartElement("ErrorHandlingType");
			xmlWriter.WriteString(((int)errorSettings.ErrorHandlingMode).ToString());
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("WriteReportToLogFile");
			xmlWriter.WriteString(errorSettings.WriteReportToLogFile.ToString());
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("LogFilePath");
			xmlWriter.WriteString(errorSettings.LogFilePath);
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// The key and vector are static, so every instance encodes and decodes proxy passwords
		/// with the same arrays. A saved password can only be decoded with these same values.
		/// </summary>
		private static byte[] shareKeyBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		private static byte[] workSpaceVectorBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
	}
}
