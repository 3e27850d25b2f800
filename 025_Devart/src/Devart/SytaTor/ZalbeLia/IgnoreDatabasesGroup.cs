/*
 * Holds a persisted, semicolon-separated list of database names plus an on/off flag, and exposes
 * the parsed names as a read-only string set. Assigning Databases parses the text into
 * databaseSet, normalizing each name through the resolved name converter when there is one, then
 * rebuilds the text from the set, so reading Databases back gives the deduplicated form. The
 * registry and XML Save and Load pairs mirror each other, and all four return early when the
 * IgnoreDatabaseSuggesions feature is off, with the loads first resetting to defaults.
 * Set-mutating members throw, and Contains also requires Enabled.
 */
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml;

namespace Devart.SytaTor.ZalbeLia
{
	public class IgnoreDatabasesGroup : OptionGroup, ISet<string>, ICollection<string>, IEnumerable<string>, IEnumerable
	{
		private ISchemaObjectNameConverter nameConverter;
		private string databases;
		/// <summary>
		/// Uses NameComparer, so names that compare as equal are stored once; its contents change
		/// only through SetDatabases.
		/// </summary>
		private readonly HashSet<string> databaseSet;

		private bool enabled;

        private IIocContainer container;

        [PersistentAttribute]
		[DefaultValue(false)]
		public bool Enabled { get => this.enabled; set => this.enabled = value; }

        [PersistentAttribute]
		public string Databases { get => this.databases; set => this.SetDatabases(value); }

		protected IIocContainer Container
        {
            get => this.container;
            private set => this.container = value;
        }

        public IgnoreDatabasesGroup(IIocContainer container)
		{
			this.Container = container;
			// With a null container there is no converter, so names are kept as typed and compared
			// case-insensitively.
			this.nameConverter = (container != null) ? container.Resolve<ISchemaObjectNameConverter>(Array.Empty<object>()) : null;
			this.databaseSet = new HashSet<string>(new IgnoreDatabasesGroup.NameComparer(this.nameConverter));
		}

		public override void Save(RegistryKey key)
		{
			if (!Devart.Shell.ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
			{
				return;
			}
			// Deleting the subkey first, with no error if it is missing, drops values left from an
			// earlier save before both are rewritten.
			key.DeleteSubKey("IgnoredDatabases", false);
			using (RegistryKey registryKey = key.CreateSubKey("IgnoredDatabases"))
			{
				registryKey.SetValue("ValueTag", this.Databases);
				// A bool passed as an object is written in its string form, which the registry
				// Load reads back with bool.TryParse.
				registryKey.SetValue("EnabledTag", this.Enabled);
			}
		}
			
		public override void Save(XmlWriter xmlOut)
		{
			if (!Devart.Shell.ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
			{
				return;
			}
			xmlOut.WriteStartElement("IgnoredDatabases");
			xmlOut.WriteAttributeString("ValueTag", this.Databases);
			xmlOut.WriteAttributeString("EnabledTag", this.Enabled.ToString());
			xmlOut.WriteEndElement();
		}
			
		public override void Load(IObjectStorage storage)
		{
			if (!Devart.Shell.ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
			{
				this.SetDefaults();
				return;
			}
			try
			{
				storage.OpenSubNode("IgnoredDatabases", false);
				foreach (string text in storage.GetChildrenNames())
				{
					if ("ValueTag" == text)
					{
						this.Databases = (string)storage["ValueTag"];
					}
					else
					{
						if ("EnabledTag" != text)
						{
							continue;
						}
						bool flag;
						bool enabled;
						// An unparsable value falls back to the group's default for Enabled rather
						// than failing the load.
						if (!bool.TryParse((string)storage["EnabledTag"], out flag))
						{
							enabled = base.GetDefaultValue<bool>("Enabled");
						}
						else
						{
							enabled = flag;
						}
						this.Enabled = enabled;
					}
				}
				storage.CloseSubNode();
			}
			catch
			{
				// Any failure while reading resets the group through SetDefaults.
				this.SetDefaults();
			}
		}

		public override void Load(XmlReader xmlIn)
		{
			if (!Devart.Shell.ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
			{
				this.SetDefaults();
				return;
			}
			// Each pass reads one IgnoredDatabases element and advances the reader; a missing
			// ValueTag gives null, which SetDatabases treats as empty, and a missing EnabledTag
			// falls back to the default.
			while (xmlIn.NodeType == XmlNodeType.Element && xmlIn.Name == "IgnoredDatabases")
			{
				bool flag;
				this.Enabled = (bool.TryParse(xmlIn.GetAttribute("EnabledTag"), out flag) ? flag : base.GetDefaultValue<bool>("Enabled"));
				this.Databases = xmlIn.GetAttribute("ValueTag");
				xmlIn.Read();
			}
		}

		private void SetDatabases(string value)
		{
			this.databaseSet.Clear();
			// Items are split at semicolons, but an item starting with '[' runs to its ']' so
			// inner semicolons stay; with no converter, "a;[b;c];d;A" yields a, [b;c] and d, since
			// A equals a under the case-insensitive comparer.
			foreach (object obj in Regex.Matches(value ?? string.Empty, "((\\[.*?\\])|(.*?))(;|$)", RegexOptions.Singleline | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase))
			{
				string value2 = ((Match)obj).Groups[1].Value.Trim();
				// Skips the empty match the pattern also makes at the end of the text, and
				// whitespace-only items.
				if (!string.IsNullOrEmpty(value2))
				{
					this.databaseSet.Add((this.nameConverter == null) ? value2 : this.nameConverter.Validate(value2, ValidateOptions.ShadowName));
				}
			}
			// Rebuilt in the set's enumeration order, so duplicates and blank items vanish from
			// Databases.
			this.databases = string.Join(";", this.databaseSet);
		}

		public override void SetDefaults()
		{
			this.Databases = string.Empty;
			base.SetDefaults();
		}

		public override object Clone()
		{
			// The clone comes from a constructor taking the container, so derived types need one,
			// and then receives this group's values through CopyTo.
			object obj = Activator.CreateInstance(base.GetType(), new object[]
			{
				this.Container
			});
			base.CopyTo((IOptionGroup)obj);
			return obj;
		}
		public bool IsReadOnly => true;
		public int Count => this.databaseSet.Count;

        /// <summary>
        /// Every mutating member throws; the names change only by assigning Databases.
        /// </summary>
        public bool Add(string item)	{throw new NotSupportedException();}
		public void UnionWith(IEnumerable<string> other) { throw new NotSupportedException(); }
		public void IntersectWith(IEnumerable<string> other) { throw new NotSupportedException(); }
		public void ExceptWith(IEnumerable<string> other) { throw new NotSupportedException(); }
		public void SymmetricExceptWith(IEnumerable<string> other) { throw new NotSupportedException(); }
		public bool IsSubsetOf(IEnumerable<string> other) => this.databaseSet.IsSubsetOf(other);
        public bool IsSupersetOf(IEnumerable<string> other) => this.databaseSet.IsSupersetOf(other);
        public bool IsProperSupersetOf(IEnumerable<string> other) => this.databaseSet.IsProperSupersetOf(other);
        public bool IsProperSubsetOf(IEnumerable<string> other) => this.databaseSet.IsProperSubsetOf(other);
        public bool Overlaps(IEnumerable<string> other) => this.databaseSet.Overlaps(other);
        public bool SetEquals(IEnumerable<string> other) => this.databaseSet.SetEquals(other);
        void ICollection<string>.Add(string item) { throw new NotSupportedException(); }
		public void Clear() { throw new NotSupportedException(); }
		/// <summary>
		/// Returns false for every name while Enabled is off, although Count, enumeration and the
		/// subset tests still see the parsed names.
		/// </summary>
		public bool Contains(string item) => this.Enabled && this.databaseSet.Contains(item);
        public void CopyTo(string[] array, int arrayIndex) => this.databaseSet.CopyTo(array, arrayIndex);
        public bool Remove(string item) { throw new NotSupportedException(); }
		public IEnumerator<string> GetEnumerator() { return this.databaseSet.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return this.databaseSet.GetEnumerator(); }

        private sealed class NameComparer : StringComparer
        {
            private ISchemaObjectNameConverter nameConverter;

            public NameComparer(ISchemaObjectNameConverter nameConverter)
            {
                this.nameConverter = nameConverter;
            }

            public override int Compare(string X, string Y) => nameConverter == null ? string.Compare(X, Y, true) : nameConverter.Compare(X, Y);
        

            public override bool Equals(string X, string Y) => this.Compare(X, Y) == 0;
        

            public override int GetHashCode(string obj)
            {
                if (this.nameConverter != null)
                {
                    // HashSet compares only names whose hashes match, so names the converter
                    // treats as equal must validate to the same ShortName form to be caught as
                    // duplicates.
                    return this.nameConverter.Validate(obj, ValidateOptions.ShortName).GetHashCode();
                }
                // Without a converter, Equals ignores case and so does this hash.
                return StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj);
            }
        }
    }

}
