/*
 * Keeps a set of option profiles with one active profile: built-in ones (a default plus any read
 * from embedded XML resources) and user ones stored in files and keyed by lowercased FilePath. The
 * list is saved either as a ProfilesList XML element or as registry subkeys. Both loaders
 * reconcile it, so a saved profile that reuses a built-in name with different options becomes a
 * renamed copy, and stale user entries are dropped. While a user profile is active its file is
 * watched: an edit reloads it, and a failed reload, rename or delete falls back to the default.
 * Subclasses supply profile instances and the profiles folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Utils;
using Microsoft.Win32;

namespace Devart.SytaTor.Utils.Profiles
{
	public abstract class ProfileOptionGroup : OptionGroup, IProfileOptionGroup, IEnumerable<OptionProfile>, IDisposable
	{
		private OptionProfile activeProfile;
		/// <summary>
		/// This is the built-in profile named DefaultProfileName with default option values, and it
		/// is the fallback used throughout the class.
		/// </summary>
		private readonly Lazy<OptionProfile> defaultProfile;
		/// <summary>
		/// Built-in profiles are keyed by ProfileName and include the default one; saved user
		/// profiles with these names are compared against them on load.
		/// </summary>
		private readonly Lazy<Dictionary<string, OptionProfile>> builtInProfiles;
		private readonly Lazy<string> defaultProfilesLocation;
		/// <summary>
		/// Its IsValueCreated flag also marks that handlers are attached: the service is fetched
		/// and subscribed only when a user profile is first activated, and Dispose touches it only
		/// if that happened.
		/// </summary>
		private readonly Lazy<IFileChangeService> fileChangeService;

		protected readonly IIocContainer container;

		/// <summary>
		/// All state is built lazily, so the abstract and virtual members it relies on run on first
		/// use and not during base construction, before the derived constructor has run.
		/// </summary>
		public ProfileOptionGroup(IIocContainer container)
		{
			this.container = container;

			defaultProfile = new Lazy<OptionProfile>(() =>
			{
				var profile = this.CreateBuiltInProfile();
				profile.ProfileName = DefaultProfileName;
				return profile;
			});

			builtInProfiles = new Lazy<Dictionary<string, OptionProfile>>(() =>
			{
				var res = new Dictionary<string, OptionProfile>() { { defaultProfile.Value.ProfileName, defaultProfile.Value } };
				// A throwaway instance is made only to find the assembly whose manifest resources
				// hold the built-in profiles.
				var profileType = CreateProfileInstance(ProfileKind.BuiltIn).GetType();
				var profileAssembly = profileType.Assembly;
				var resourceNames = profileAssembly.GetManifestResourceNames();
				foreach (string resName in resourceNames)
				{
					// ProfileSignature must be non-null whenever that assembly has manifest
					// resources, because string.Contains throws on null.
					if (resName.Contains(ProfileSignature))
					{
						string profileName = Path.GetFileNameWithoutExtension(resName);
						// This keeps the text after the last dot once the extension is gone, so
						// Some.Ns.Profiles.Compact.xml gives Compact. Add throws if two resources,
						// or a resource and the default, reduce to the same name.
						profileName = profileName.Substring(profileName.LastIndexOf('.') + 1);
						res.Add(profileName, this.CreateBuiltInProfile(profileName, profileAssembly.GetManifestResourceStream(resName)));
					}
				}
				return res;
			});

			fileChangeService = new Lazy<IFileChangeService>(() => { return this.RetrieveFileChangeService(); });
			defaultProfilesLocation = new Lazy<string>(() =>
			{
				string location = RetrieveDefaltProfilesLocation();
				// A separator is appended so prefix checks and Substring cut exactly the folder
				// part: C:\P becomes C:\P\, and C:\P\a.xml minus that prefix is a.xml.
				return Path.GetFullPath(location == null ? null : location + Path.DirectorySeparatorChar);
			});
		}

		/// <summary>
		/// Dispose(false) has nothing to release, since all cleanup sits under the disposing
		/// branch.
		/// </summary>
		~ProfileOptionGroup()
		{
			Dispose(false);
		}

		/// <summary>
		/// User profiles are keyed by FilePath.ToLowerInvariant(), so paths that differ only in
		/// case share one entry. The dictionary is also the lock object for every access to it.
		/// </summary>
		private readonly Dictionary<string, OptionProfile> userProfiles = new Dictionary<string, OptionProfile>();

		protected abstract OptionProfile CreateProfileInstance(ProfileKind kind);
		protected abstract string RetrieveDefaltProfilesLocation();

		/// <summary>
		/// Defaults are set before Load reads the resource, and ConformanceLevel.Auto accepts a
		/// fragment as well as a full document.
		/// </summary>
		private OptionProfile CreateBuiltInProfile(string profileName, Stream profileStream)
		{
			OptionProfile profile = this.CreateBuiltInProfile();
			profile.ProfileName = profileName;
			XmlReaderSettings settings = new XmlReaderSettings
			{
				IgnoreComments = true,
				IgnoreWhitespace = true,
				ConformanceLevel = ConformanceLevel.Auto
			};
			using (XmlReader reader = XmlReader.Create(profileStream, settings))
			{
				reader.MoveToContent();
				profile.Load(reader);
			}
			return profile;
		}

		private OptionProfile CreateBuiltInProfile()
		{
			OptionProfile profile = CreateProfileInstance(ProfileKind.BuiltIn);
			profile.DefaultLocation = DefaultProfilesLocation;
			profile.SetDefaults();
			return profile;
		}
		public string DefaultProfilesLocation
		{
			get { return defaultProfilesLocation.Value; }
		}

		/// <summary>
		/// Order matters here. The old user file is unwatched before the field changes, handlers
		/// are attached only on the first lazy fetch so they are never doubled, and the new user
		/// file is watched. Only then is ActiveProfileChanged raised with the previous profile.
		/// Built-in profiles are never watched.
		/// </summary>
		private void ActivateProfile(OptionProfile profile)
		{
			if (fileChangeService.IsValueCreated)
			{
				if (activeProfile?.Kind == ProfileKind.User)
					fileChangeService.Value?.RemoveFile(activeProfile.AbsoluteFilePath);
			}

			var prevProfile = activeProfile;
			activeProfile = profile;

			if (activeProfile.Kind == ProfileKind.User)
			{
				if (!fileChangeService.IsValueCreated)
				{
					var fcService = this.fileChangeService.Value;
					if (fcService != null)
					{
						fcService.FileChanged += FileChangeService_FileChanged;
						fcService.FileRenamed += FileChangeService_FileChanged;
						fcService.FileDeleted += FileChangeService_FileChanged;
					}
				}

				fileChangeService.Value?.AddFile(activeProfile.AbsoluteFilePath);
			}

			OnActiveProfileChanged(prevProfile, activeProfile);
		}

		private void FileChangeService_FileChanged(object sender, FileSystemEventArgs e)
		{
			try
			{
				// For a rename the watched path is the old name, so OldFullPath is the one
				// compared.
				if (activeProfile?.Kind == ProfileKind.User &&
					FileUtils.ArePathsEqual(
						e.ChangeType == WatcherChangeTypes.Renamed ? ((RenamedEventArgs)e).OldFullPath : e.FullPath,
						activeProfile?.AbsoluteFilePath))
				{
					// Only a content change is reloaded in place. A rename, a delete or a failed
					// reload switches to the default, which through the setter also stops watching
					// the file.
					if (e.ChangeType != WatcherChangeTypes.Changed || !activeProfile.Load().IsOK)
						this.ActiveProfile = defaultProfile.Value;
				}
			}
			catch (Exception ex)
			{
				// Errors are traced rather than thrown back into the file service.
				ServiceManager.TraceException(this, ex);
			}
		}

		/// <summary>
		/// The result may be null; every use checks for null, and in that case no file is watched.
		/// </summary>
		protected virtual IFileChangeService RetrieveFileChangeService()
		{
			return ServiceManager.FileChange;
		}

		protected virtual string DefaultProfileName { get { return "Default"; } }

		protected virtual string ProfileSignature { get { return null; } }

		/// <summary>
		/// Replaces the user list wholesale. The requested active profile is used only if its
		/// Status exists and is OK; otherwise the default is used.
		/// </summary>
		public void ApplyChanges(IEnumerable<OptionProfile> profiles, OptionProfile activeProfile)
		{
			lock (userProfiles)
			{
				userProfiles.Clear();

				foreach (OptionProfile profile in profiles)
				{
					userProfiles[profile.FilePath.ToLowerInvariant()] = profile;
				}
			}

			ActiveProfile = activeProfile.Status?.IsOK == true ? activeProfile : defaultProfile.Value;
		}

		/// <summary>
		/// The getter never returns null. The setter maps null to the default and does nothing for
		/// the current reference, so no event fires when nothing changes.
		/// </summary>
		public OptionProfile ActiveProfile
		{
			get { return activeProfile ?? defaultProfile.Value; }
			set
			{
				OptionProfile profile = value ?? defaultProfile.Value;
				if (!ReferenceEquals(activeProfile, profile))
				{
					ActivateProfile(profile);
				}
			}
		}

		public T CreateProfile<T>() where T : OptionProfile
		{
			// Yields null if the instance from CreateProfileInstance is not a T.
			return CreateProfile() as T;
		}
		/// <summary>
		/// Builds an unsaved user profile with defaults; it is not added to the list until
		/// ApplyChanges or Load puts it there.
		/// </summary>
		public OptionProfile CreateProfile()
		{
			OptionProfile profile = CreateProfileInstance(ProfileKind.User);
			profile.DefaultLocation = DefaultProfilesLocation;
			profile.SetDefaults();
			return profile;
		}

		private void OnActiveProfileChanged(OptionProfile prevProfile, OptionProfile newProfile)
		{
			ActiveProfileChanged?.Invoke(this, new ActiveProfileChangedEventArgs(prevProfile, newProfile));
		}

		public event EventHandler<ActiveProfileChangedEventArgs> ActiveProfileChanged;

		public override void CopyTo(IOptionGroup optionGroup)
		{
			if (optionGroup is ProfileOptionGroup)
			{
				ProfileOptionGroup targetProfileOptionGroup = (ProfileOptionGroup)optionGroup;
				OptionProfile[] profileFiles;
				// The source list is copied out before the target's lock is taken, so the two
				// locks are never held together.
				lock (userProfiles)
					profileFiles = userProfiles.Values.ToArray();
				lock (targetProfileOptionGroup.userProfiles)
				{
					targetProfileOptionGroup.userProfiles.Clear();
					foreach (OptionProfile profile in profileFiles)
					{
						targetProfileOptionGroup.userProfiles[profile.FilePath.ToLowerInvariant()] = (OptionProfile)profile.Clone();
					}
				}
				// The active profile is matched by name over the target's built-ins and then its
				// clones. No match gives null, which the setter turns into the default.
				targetProfileOptionGroup.ActiveProfile = targetProfileOptionGroup.FirstOrDefault(val => val.ProfileName == this.ActiveProfile.ProfileName);
			}
		}

		/// <summary>
		/// Only user profiles are written, and the active one is recorded by name; built-ins come
		/// from defaults and resources.
		/// </summary>
		public override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("ProfilesList");
			writer.WriteAttributeString("ActiveProfileName", ActiveProfile.ProfileName);
			lock (userProfiles)
			{
				foreach (OptionProfile profile in userProfiles.Values)
				{
					profile.Save(writer);
				}
			}
			writer.WriteEndElement();
		}

		public override void Load(XmlReader reader)
		{
			// Acts only when the reader sits on a ProfilesList start element; anything else leaves
			// the state unchanged.
			if (reader.Name == "ProfilesList" && reader.NodeType == XmlNodeType.Element)
			{
				string activeProfileName = reader.GetAttribute("ActiveProfileName");
				OptionProfile activeProfile = null;
				var existedValues = new HashSet<string>();

				lock (userProfiles)
				{
					List<OptionProfile> changedProfiles = new List<OptionProfile>();
					// Holds the names already taken, used when picking copy names; it starts with
					// the built-ins and gains each user profile saved below.
					List<OptionProfile> savedProfiles = new List<OptionProfile>(builtInProfiles.Value.Values);
					if (!reader.IsEmptyElement)
					{
						while (reader.Read())
						{
							if (reader.Name == "ProfilesList" && reader.NodeType == XmlNodeType.EndElement)
								break;

							var profile = CreateProfile<OptionProfile>();
							profile.Load(reader);

							OptionProfile builtInProfile;
							// A saved profile with a built-in name is dropped if its options
							// match, and then the active name resolves to the built-in itself.
							// Otherwise it is queued to become a renamed user copy.
							if (builtInProfiles.Value.TryGetValue(profile.ProfileName, out builtInProfile))
							{
								if (!builtInProfile.IsOptionsEqual(profile))
								{
									changedProfiles.Add(profile);
								}
								else if (activeProfileName == profile.ProfileName)
								{
									activeProfile = builtInProfile;
								}
							}
							else
							{
								if (string.IsNullOrEmpty(profile.FilePath))
								{
									//always create new profile. 
									profile.FilePath = $"{profile.ProfileName}{".xml"}";
								}

								// For example, a profile named Work with no path gets Work.xml and
								// the key work.xml.
								string fileName = profile.FilePath.ToLowerInvariant();
								existedValues.Add(fileName);
								OptionProfile existedProfile;
								// An existing entry is updated in place rather than replaced, so
								// objects that already hold it keep a live reference.
								if (userProfiles.TryGetValue(fileName, out existedProfile))
								{
									existedProfile.ProfileName = profile.ProfileName;
									profile.CopyOptionsTo(existedProfile);
									profile = existedProfile;
								}
								else
								{
									userProfiles.Add(fileName, profile);
								}

								// Each kept user profile is written to its file here. A failed
								// save keeps the profile listed but stops it becoming active by
								// this path.
								var status = profile.Save();

								savedProfiles.Add(profile);
								if (activeProfileName == profile.ProfileName && status.IsOK)
								{
									activeProfile = profile;
								}
							}
						}
						foreach (OptionProfile profile in changedProfiles)
						{
							string prevName = profile.ProfileName;
							// CreateCopyOf picks a name not used in savedProfiles. The new file is
							// made unique under DefaultProfilesLocation and stored relative to it
							// by stripping that prefix.
							profile.ProfileName = NameGenerator.CreateCopyOf(profile.ProfileName, savedProfiles, val => val.ProfileName);
							profile.FilePath = FileUtils.GetUniqueFileName(Path.Combine(DefaultProfilesLocation, FileUtils.ValidateDocumentName(profile.ProfileName)), ".xml");
							profile.FilePath = profile.FilePath.Substring(DefaultProfilesLocation.Length);
							var status = profile.Save();

							string key = profile.FilePath.ToLowerInvariant();
							userProfiles[key] = profile;

							existedValues.Add(key);
							if (activeProfileName == prevName && status.IsOK)
							{
								activeProfile = profile;
							}
						}
					}
					// Any entry not seen in this element is removed, and its file is deleted only
					// if it lies under DefaultProfilesLocation; delete errors are ignored. An
					// empty ProfilesList therefore removes every user profile.
					foreach (var kvp in userProfiles.ToArray())
					{
						if (!existedValues.Contains(kvp.Key))
						{
							userProfiles.Remove(kvp.Key);
							if (kvp.Value.AbsoluteFilePath.StartsWith(DefaultProfilesLocation))
							{
								try
								{
									File.Delete(kvp.Value.AbsoluteFilePath);
								}
								catch
								{
								}
							}
						}
					}
				}
				// If the named profile exists but was not made active, for instance because its
				// save failed, a name search over built-ins and then user profiles still picks it.
				// Otherwise the default is used.
				if (!string.IsNullOrEmpty(activeProfileName) && activeProfile == null)
				{
					activeProfile = this.FirstOrDefault(val => val.ProfileName == activeProfileName);
				}
				ActiveProfile = activeProfile ?? defaultProfile.Value;
			}
		}

		/// <summary>
		/// All old subkeys are removed first so deleted profiles do not linger. Each user profile
		/// gets a subkey named after it that holds only FilePath, so two profiles with one name
		/// share a subkey and the last one wins.
		/// </summary>
		public override void Save(RegistryKey key)
		{
			foreach (string name in key.GetSubKeyNames())
			{
				key.DeleteSubKeyTree(name);
			}

			key.SetValue("ActiveProfileName", ActiveProfile.ProfileName);

			lock (userProfiles)
			{
				foreach (OptionProfile profile in userProfiles.Values)
				{
					using (RegistryKey subKey = key.CreateSubKey(profile.ProfileName))
					{
						subKey.SetValue("FilePath", profile.FilePath, RegistryValueKind.String);
					}
				}
			}

		}
		/// <summary>
		/// Rebuilds the user list from scratch out of the subkeys and repairs the registry as it
		/// goes.
		/// </summary>
		public override void Load(RegistryKey key)
		{
			string activeProfileName = key.GetValue("ActiveProfileName", null) as string;
			// This is taken before the legacy IsActive value can fill activeProfileName, and it
			// decides at the end whether the name is written back.
			bool explicitActiveProfileName = !string.IsNullOrEmpty(activeProfileName);
			List<OptionProfile> changedProfiles = new List<OptionProfile>();

			OptionProfile activeProfile = null;
			string[] profilesNames = key.GetSubKeyNames();
			lock (userProfiles)
			{
				userProfiles.Clear();
				List<OptionProfile> savedProfiles = new List<OptionProfile>(builtInProfiles.Value.Values);
				foreach (string child in profilesNames)
				{
					using (RegistryKey subKey = key.OpenSubKey(child, true))
					{
						OptionProfile profile = CreateProfile();
						profile.FilePath = subKey.GetValue("FilePath", null) as string;
						try
						{
							// This only checks that the path is present and parses. An invalid path
							// drops its subkey.
							if (profile.FilePath == null)
								throw new ArgumentNullException("FilePath");
							string path = Path.GetDirectoryName(profile.FilePath);
						}
						catch
						{
							key.DeleteSubKeyTree(child);
							continue;
						}

						profile.ProfileName = child;
						if (profile.FilePath.StartsWith(DefaultProfilesLocation))
						{
							//path is belong to current computer state. we need inly last part - folder name and file name
							profile.FilePath = profile.FilePath.Substring(DefaultProfilesLocation.Length);
						}


						// In the legacy form there is no ActiveProfileName, and an IsActive DWORD
						// of 1 marks the active subkey; the first such subkey wins.
						if (activeProfileName == null)
						{
							object isActiveObj = subKey.GetValue("IsActive", 0);
							if (isActiveObj is int)
							{
								int isActive = (int)isActiveObj;
								if (isActive == 1)
								{
									activeProfileName = profile.ProfileName;
								}
							}
						}

						// An IsInvisible value of True drops the subkey. For a built-in name, the
						// profile stays only if it loads and differs from the built-in, and then
						// as a renamed copy; otherwise its subkey and file are deleted. For any
						// other name the flag is just cleared.
						string isInvisible = subKey.GetValue("IsInvisible") as string;
						if (isInvisible != null)
						{
							if (isInvisible.Equals(bool.TrueString))
							{
								key.DeleteSubKeyTree(child);
								continue;
							}
							OptionProfile builtInProfile;
							if (builtInProfiles.Value.TryGetValue(profile.ProfileName, out builtInProfile))
							{
								if (profile.Load().IsOK && !builtInProfile.IsOptionsEqual(profile))
								{
									changedProfiles.Add(profile);
									continue;
								}
								key.DeleteSubKeyTree(child);
								try
								{
									File.Delete(profile.AbsoluteFilePath);
								}
								catch
								{
								}
								continue;
							}
							subKey.DeleteValue("IsInvisible");
						}
						userProfiles[profile.FilePath.ToLowerInvariant()] = profile;
						savedProfiles.Add(profile);
						if (profile.ProfileName == activeProfileName)
						{
							activeProfile = profile;
						}
					}
				}

				//generate unique names for changed profiles
				foreach (OptionProfile profile in changedProfiles)
				{
					string prevName = profile.ProfileName;
					// Only the name changes and FilePath stays, so the profile is entered under
					// the key of its existing path.
					profile.ProfileName = NameGenerator.CreateCopyOf(profile.ProfileName, savedProfiles, val => val.ProfileName);

					userProfiles[profile.FilePath.ToLowerInvariant()] = profile;

					if (activeProfileName == prevName)
					{
						activeProfile = profile;
					}
				}
			}

			// An unresolved name falls back to a built-in of that name, and then to the default.
			if (activeProfile == null && activeProfileName != null)
			{
				if (!builtInProfiles.Value.TryGetValue(activeProfileName, out activeProfile))
					activeProfile = defaultProfile.Value;
			}

			// Registry entries are not loaded up front. Only the chosen user profile is loaded
			// here, and if that fails the default is used.
			if (activeProfile == null || (activeProfile.Kind == ProfileKind.User && activeProfile.Status == null && !activeProfile.Load().IsOK))
				activeProfile = defaultProfile.Value;

			ActiveProfile = activeProfile;

			// Renamed copies must be written back because subkey names are profile names.
			// Otherwise a missing ActiveProfileName is stored so the IsActive scan is not needed
			// next time.
			if (changedProfiles.Count > 0)
			{
				Save(key);
			}
			else if (!explicitActiveProfileName)
			{
				key.SetValue("ActiveProfileName", ActiveProfile.ProfileName);
			}
		}

		public IEnumerator<OptionProfile> GetEnumerator()
		{
			// Built-ins come first, so name searches prefer them. The userProfiles lock is held
			// while the caller walks user profiles and is released when the enumerator finishes or
			// is disposed.
			foreach (OptionProfile profile in builtInProfiles.Value.Values)
			{
				yield return profile;
			}
			lock (userProfiles)
			{
				foreach (OptionProfile profile in userProfiles.Values)
				{
					yield return profile;
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Cleanup runs only if the file service was ever fetched, so disposing never fetches
			// it. It detaches the handlers and unwatches the active user file.
			if (disposing)
			{
				if (fileChangeService.IsValueCreated)
				{
					var fcService = fileChangeService.Value;
					if (fcService != null)
					{
						fcService.FileChanged -= FileChangeService_FileChanged;
						fcService.FileRenamed -= FileChangeService_FileChanged;
						fcService.FileDeleted -= FileChangeService_FileChanged;
						if (activeProfile?.Kind == ProfileKind.User)
						{
							fcService.RemoveFile(activeProfile.AbsoluteFilePath);
						}
					}
				}
			}
		}
	}
}
