/*
 * Defines a named option group that is either built-in or user-owned and can persist its options
 * to its own XML file or inside a larger XML document. Built-in profiles start with an OK status
 * and ignore path changes, copies and saves; user profiles start with a null status, meaning not
 * yet read, and changing their path resets it to null so callers reload them. Read options are
 * cached in a dictionary that exists only after Load(IObjectStorage). The file written by Save()
 * holds only the options, while Save(XmlWriter) also records name and path.
 */
namespace Devart.SytaTor.Utils.Profiles
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	using Devart.Shell;
	using Devart.Shell.Common.OptionGroup;

	/// <summary>
	/// Carries the previous and the current active profile for a profile change event.
	/// </summary>
	public class ActiveProfileChangedEventArgs : EventArgs
    {
		public readonly OptionProfile Previous;
		public readonly OptionProfile Current;

		public ActiveProfileChangedEventArgs(OptionProfile previous, OptionProfile current)
		{
			this.Previous = previous;
			this.Current = current;
		}
    }

	public abstract class OptionProfile: OptionGroup
	{
		/// <summary>
		/// Option value cache; null until Load(IObjectStorage), so before that GetValue reads every
		/// value through to the base group.
		/// </summary>
		private Dictionary<string, object> _options;

		private string _filePath;

		private readonly ProfileKind _profileKind;

		private ProfileStatus _status;

		private string _profileName;

		private string _defaultLocation;

		public OptionProfile(ProfileKind kind)
		{
			_profileKind = kind;
			Status = (kind == ProfileKind.BuiltIn) ? ProfileStatus.OK : null;
		}

		public ProfileKind Kind
		{
			get
			{
				return _profileKind;
			}
		}

		public ProfileStatus Status
		{
			get
			{
				return _status;
			}
			private set
			{
				_status = value;
			}
		}

		public string ProfileName
		{
			get
			{
				return _profileName;
			}
			set
			{
				_profileName = value;
			}
		}

		public string FilePath
		{
			get
			{
				return _filePath;
			}
			set
			{
				if (Kind == ProfileKind.User)
				{
					if (_filePath != value)
					{
						_filePath = value;
						// A new path invalidates the old load result, so a null status tells
						// callers such as the format menu to call Load again.
						Status = null;
					}
				}
			}
		}

		public string DefaultLocation
		{
			get
			{
				return _defaultLocation;
			}
			set
			{
				_defaultLocation = value;
			}
		}

		public string AbsoluteFilePath
		{
			get
			{
				// Relative paths are joined under DefaultLocation, so "a.xml" with DefaultLocation
				// "Profiles" yields Profiles\a.xml on Windows; rooted or empty paths are returned
				// as given, and built-in profiles yield null.
				if (Kind == ProfileKind.User)
				{
					string fileRoot = _filePath;
					if (!string.IsNullOrEmpty(fileRoot) && !Path.IsPathRooted(fileRoot))
					{
						return Path.Combine(DefaultLocation, fileRoot);
					}
					else
					{
						return fileRoot;
					}
				}

				return null;
			}
		}

		protected abstract string ProfileTag
		{
			get;
		}

		protected abstract string OptionsTag
		{
			get;
		}

		public virtual bool IsOptionsEqual(OptionProfile profile)
		{
			return OptionGroupInfo.GetDifferentOptions<OptionProfile>(this, profile, new Devart.Shell.Common.Comparer.BaseOptionsGroupComparer<OptionProfile>()).Count == 0;
		}

		public void CopyOptionsTo(OptionProfile profile)
		{
			// only user profiles can change Options
			if (profile.Kind == ProfileKind.User)
			{
				// Calls the base copy rather than the override below, so this method leaves the
				// target's name, path, status and default location as they were.
				base.CopyTo(profile);
			}
		}

		public override void SetDefaults()
		{
			// Clearing first stops GetValue from returning values cached before the reset.
			this.ResetCache();
			base.SetDefaults();
		}

		public override object Clone()
		{
			// The runtime type is rebuilt through its public constructor taking a ProfileKind, so
			// each subclass needs one; the clone is a user profile so the CopyTo below accepts it,
			// even when a built-in is cloned.
			var clone = (OptionProfile)GetType().GetConstructor(new Type[]{typeof(ProfileKind)}).Invoke(new object[]{ProfileKind.User});
			CopyTo(clone);
			return clone;
		}

		public override void CopyTo(Devart.Shell.IOptionGroup optionGroup)
		{
			var profileGroup = (OptionProfile)optionGroup;
			if (profileGroup.Kind == ProfileKind.User)
			{
				profileGroup.Status = Status;
				profileGroup.ProfileName = ProfileName;
				// The field is set directly because the FilePath setter would reset the Status
				// just copied to null.
				profileGroup._filePath = FilePath;
				profileGroup.DefaultLocation = DefaultLocation;
				base.CopyTo(optionGroup);
			}
		}

		public override object GetValue(string optionName)
		{
			object cachedValue;
			// A cache hit returns at once; a miss reads the base value and stores it only when the
			// cache exists.
			if (_options != null && _options.TryGetValue(optionName, out cachedValue))
			{
				return cachedValue;
			}

			cachedValue = base.GetValue(optionName);
			if (_options != null)
			{
				_options[optionName] = cachedValue;
			}
			return cachedValue;
		}

		public override void SetValue(string optionName, object value)
		{
			// Only entries already cached are refreshed; others are read through on the next
			// GetValue, and the base value is written in every case.
			if (_options != null && _options.ContainsKey(optionName))
			{
				_options[optionName] = value;
			}
			base.SetValue(optionName, value);
		}

		public override void Load(IObjectStorage storage)
		{
			base.Load(storage);
			// Each storage load starts an empty cache, dropping values cached before it.
			_options = new Dictionary<string, object>(200);
		}

		public void ResetCache()
		{
			if (_options != null)
			{
				_options.Clear();
			}
		}

		protected bool IsElement(XmlReader reader, string name)
		{
			return reader.Name == name && (reader.NodeType == XmlNodeType.Element);
		}

		protected bool IsEndElement(XmlReader reader, string name)
		{
			return reader.Name == name && (reader.NodeType == XmlNodeType.EndElement);
		}

		/// <summary>
		/// For an empty element returns an empty string; otherwise moves to the child text node and
		/// returns its value, leaving the reader on that node.
		/// </summary>
		protected string ReadValue(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				return string.Empty;
			}
			else
			{
				reader.Read();
				return reader.Value;
			}
		}

		#region Save/Load

		public ProfileStatus Save()
		{
			if (Kind == ProfileKind.User)
			{
				try
				{
					// A null path makes this throw ArgumentNullException, which the
					// ArgumentException branch reports as InvalidPath.
					Directory.CreateDirectory(Path.GetDirectoryName(this.AbsoluteFilePath));

					string fileName = this.AbsoluteFilePath;

					var xmlSettings = new XmlWriterSettings() {
						Encoding = System.Text.Encoding.UTF8,
						Indent = true,
						OmitXmlDeclaration = true,
						ConformanceLevel = ConformanceLevel.Auto
					};

					using (var writer = XmlWriter.Create(fileName, xmlSettings))
                    {
                        // Writes through the private save, so the file holds only the profile and
                        // options elements, without name and path attributes.
                        save(writer);
					}
					Status = ProfileStatus.OK;
				}
				catch (UnauthorizedAccessException e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.UnauthorizedAccess, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (System.Security.SecurityException e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.UnauthorizedAccess, e.Message);
					ServiceManager.TraceException(this, e); 
				}
				catch (PathTooLongException e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.PathTooLong, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (ArgumentException e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.InvalidPath, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (Exception e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.FileCorrupted, e.Message);
					ServiceManager.TraceException(this, e);
                }
			}

			return Status;
		}

		public ProfileStatus Load()
		{
			if (Kind == ProfileKind.User)
			{
				try
				{
					string fileName = this.AbsoluteFilePath;

					var xmlSettings = new XmlReaderSettings() {
                        IgnoreComments = true,
						IgnoreWhitespace = true,
						ConformanceLevel = ConformanceLevel.Auto
					};

					using (var reader = XmlReader.Create(fileName, xmlSettings))
					{
						// Skips any declaration so load starts on the root element, which must be
						// the profile tag or load throws an XmlException reported as
						// FileCorrupted.
						reader.MoveToContent();
						load(reader);
					}
					Status = ProfileStatus.OK;
				}
				catch (UnauthorizedAccessException e) // the caller does not have the required permission to read the file
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.UnauthorizedAccess, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (System.Security.SecurityException e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.UnauthorizedAccess, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (FileNotFoundException e)
				{
					// A missing file or folder is reported as DoesNoExist.
					Status = new ProfileStatus(ProfileStatus.StatusKind.DoesNoExist, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (DirectoryNotFoundException e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.DoesNoExist, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (PathTooLongException e) // The specified path, file name, or both exceed the system-defined maximum length.
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.PathTooLong, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (ArgumentException e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.InvalidPath, e.Message);
					ServiceManager.TraceException(this, e);
				}
				catch (Exception e)
				{
					Status = new ProfileStatus(ProfileStatus.StatusKind.FileCorrupted, e.Message);
					ServiceManager.TraceException(this, e);
                }
			}

			return Status;
		}

		/// <summary>
		/// Reads a profile embedded in a larger document; the reader must sit on the profile start
		/// element. For user profiles the Path attribute goes through the FilePath setter, so
		/// Status becomes null when the path changes.
		/// </summary>
		public override void Load(XmlReader reader)
		{
			// test current tag before read
			if (IsElement(reader, ProfileTag))
			{
				if (Kind == ProfileKind.User)
				{
					ProfileName = reader.GetAttribute("Name");
					FilePath = reader.GetAttribute("Path");
				}

				while (reader.Read())
				{
					if (IsElement(reader, OptionsTag))
					{
						// ReadSubtree limits the base loader to the options element; Read moves to
						// its first child and returns false for an empty options element, so the
						// base load is then skipped.
						var optionReader = reader.ReadSubtree();
						optionReader.MoveToContent();
						if (optionReader.Read())
							base.Load(optionReader); // read subtree
					}
					else if (IsElement(reader, "Name"))
					{
						// A Name child element overrides the Name attribute read above.
						reader.Read();
						ProfileName = reader.Value;
					}
					else if (IsEndElement(reader, ProfileTag))
					{
						break;
					}
				}
			}
			else
			{
				throw new XmlException(UtilsSR.Profiles_CannotLoadProfile);
			}
		}

		public override void Save(XmlWriter writer)
		{
			// Built-in profiles write nothing, so only user profiles appear in the written
			// document.
			if (Kind == ProfileKind.User)
			{
				writer.WriteStartElement(ProfileTag);
				if (!string.IsNullOrEmpty(ProfileName))
				{
					writer.WriteAttributeString("Name", ProfileName);
				}

				if (!string.IsNullOrEmpty(FilePath))
				{
					writer.WriteAttributeString("Path", FilePath);
				}

				writer.WriteStartElement(OptionsTag);
				base.Save(writer);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// File form of a profile without name or path attributes; load below reads the same shape.
		/// </summary>
		private void save(XmlWriter writer)
		{
			writer.WriteStartElement(ProfileTag);
			writer.WriteStartElement(OptionsTag);
			base.Save(writer);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// Mirror of save: ignores any Name element and throws when the root is not the profile
		/// tag.
		/// </summary>
		private void load(XmlReader reader)
		{
			if (IsElement(reader, ProfileTag))
			{
				while(reader.Read())
				{
					if (IsElement(reader, OptionsTag))
					{
						var optionReader = reader.ReadSubtree();
						optionReader.MoveToContent();
						if (optionReader.Read())
							base.Load(optionReader);
					}
					else if (IsEndElement(reader, ProfileTag))
					{
						break;
					}
				}
			}
			else
			{
				throw new XmlException(UtilsSR.Profiles_CannotLoadProfile);
			}
		}

		#endregion
	}
}
