/*
 * Keeps the option that lists databases to ignore, exposed as a read-only string set. The
 * Databases setter parses a semicolon-separated string into a hash set and then rebuilds the
 * stored string from that set. The set's equality comes from the schema name converter when the
 * container supplies one, and otherwise ignores case. Contains answers false whenever the option
 * is disabled. Saving is skipped, and loading just resets the defaults, when the
 * IgnoreDatabaseSuggesions feature is unavailable.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
	public class IgnoreDatabasesGroup : OptionGroup, ISet<string>
	{
		private readonly ISchemaObjectNameConverter converter;
		/// <summary>
		/// Text rebuilt from databaseNamesSet by the Databases setter; the setter is the only place
		/// either one is changed, so the two stay in step.
		/// </summary>
		private string databases;
		private readonly HashSet<string> databaseNamesSet;
		private bool enabled;

		[Persistent]
		[DefaultValue(false)]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		[Persistent]
		public string Databases
		{
			get { return databases; }
			set
			{
				databaseNamesSet.Clear();
				
				// Bracketed names are matched whole, so a semicolon inside brackets does not split
				// them. Example with no converter: "[a;b]; c;; c" yields [a;b] and c, with the
				// empty piece dropped and the second c collapsed by the comparer.
				var mathces = Regex.Matches(value ?? string.Empty, @"((\[.*?\])|(.*?))(;|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
				
				foreach (Match match in mathces)
				{
					string trimedValue = match.Groups[1].Value.Trim();
					if (!string.IsNullOrEmpty(trimedValue))
							databaseNamesSet.Add(converter == null ? trimedValue : converter.Validate(trimedValue, ValidateOptions.BareSyntax));
				}
					
				// Joining enumerates this object, which yields the set, so the stored string is
				// the de-duplicated list separated by semicolons.
				databases = string.Join(";", this);
			}
		}

		private readonly IIocContainer container;

		protected IIocContainer Container
		{
			get { return container; }			
		}

		public IgnoreDatabasesGroup(IIocContainer container)
		{
			this.container = container;
			// A null container leaves the converter null, in which case names compare ordinally,
			// ignoring case.
			converter = container != null ? container.Resolve<ISchemaObjectNameConverter>() : null;
			databaseNamesSet = new HashSet<string>(new IgnoredDatabasesStringComparer(converter));
		}

		public override void Save(RegistryKey key)
		{
			if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
				return;

			// The subkey is recreated to drop stale values. Enabled is stored as text such as
			// True, which bool.TryParse reads back on load.
			key.DeleteSubKey("IgnoredDatabases", false);
			using (RegistryKey registryKey = key.CreateSubKey("IgnoredDatabases"))
			{
				registryKey.SetValue("ValueTag", Databases);
				registryKey.SetValue("EnabledTag", Enabled);
			}
		}

		public override void Save(XmlWriter xmlOut)
		{
			if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
				return;

			xmlOut.WriteStartElement("IgnoredDatabases");
			xmlOut.WriteAttributeString("ValueTag", Databases);
			xmlOut.WriteAttributeString("EnabledTag", Enabled.ToString());
			xmlOut.WriteEndElement();
		}

		public override void Load(IObjectStorage storage)
		{
            if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
            {
                SetDefaults();
                return;
            }

            try
            {
                // The ValueTag child feeds the Databases setter, and EnabledTag falls back to the
                // declared default when it does not parse. Any exception resets all defaults.
                storage.OpenSubNode("IgnoredDatabases", false);
                foreach (string subNode in storage.GetChildrenNames())
                {
                    if ("ValueTag" == subNode)
                        Databases = (string)storage[subNode];
                    else if ("EnabledTag" == subNode)
                        Enabled = bool.TryParse((string)storage[subNode], out var value) ? value : GetDefaultValue<bool>("Enabled");
                }

                storage.CloseSubNode();
            }
            catch
            {
                SetDefaults();
            }
		}

        public override void Load(XmlReader xmlIn)
		{
            if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
            {
                SetDefaults();
                return;
            }

            // The reader must sit on an IgnoredDatabases element; a missing ValueTag arrives as
            // null and clears the list.
            while (xmlIn.NodeType == XmlNodeType.Element && xmlIn.Name == "IgnoredDatabases")
            {
                Enabled = bool.TryParse(xmlIn.GetAttribute("EnabledTag"), out var value) ? value : GetDefaultValue<bool>("Enabled");
                Databases = xmlIn.GetAttribute("ValueTag");
                xmlIn.Read();
            }
		}

		public override void SetDefaults()
		{
			// Clearing the text goes through the setter, which empties the set as well.
			Databases = string.Empty;
			base.SetDefaults();
		}

        public override object Clone()
        {
            // Derived types need a constructor that takes the container, since the copy is created
            // through it and then filled by the option-group CopyTo.
            var result = Activator.CreateInstance(GetType(), Container);
            CopyTo((IOptionGroup) result);
            return result;
        }

        #region ISet<string> Members
		/// <summary>
		/// The set changes only through Databases; each ISet mutator below throws
		/// NotSupportedException.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		public int Count
		{
			get { return databaseNamesSet.Count; }
		}
		public bool Add(string item)
		{
			throw new NotSupportedException();
		}
		public void UnionWith(IEnumerable<string> other)
		{
			throw new NotSupportedException();
		}
		public void IntersectWith(IEnumerable<string> other)
		{
			throw new NotSupportedException();
		}
		public void ExceptWith(IEnumerable<string> other)
		{
			throw new NotSupportedException();
		}
		public void SymmetricExceptWith(IEnumerable<string> other)
		{
			throw new NotSupportedException();
		}
		public bool IsSubsetOf(IEnumerable<string> other)
		{
			return databaseNamesSet.IsSubsetOf(other);
		}
		public bool IsSupersetOf(IEnumerable<string> other)
		{
			return databaseNamesSet.IsSupersetOf(other);
		}
		public bool IsProperSupersetOf(IEnumerable<string> other)
		{
			return databaseNamesSet.IsProperSupersetOf(other);
		}
		public bool IsProperSubsetOf(IEnumerable<string> other)
		{
			return databaseNamesSet.IsProperSubsetOf(other);
		}
		public bool Overlaps(IEnumerable<string> other)
		{
			return databaseNamesSet.Overlaps(other);
		}
		public bool SetEquals(IEnumerable<string> other)
		{
			return databaseNamesSet.SetEquals(other);
		}
		void ICollection<string>.Add(string item)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Unlike the other queries, which consult the stored names directly, Contains reports
		/// nothing while the option is disabled.
		/// </summary>
		public bool Contains(string item)
		{
			return Enabled ? databaseNamesSet.Contains(item) : false;
		}

		public void CopyTo(string[] array, int arrayIndex)
		{
			databaseNamesSet.CopyTo(array, arrayIndex);
		}

		public bool Remove(string item)
		{
			throw new NotSupportedException();
		}

		public IEnumerator<string> GetEnumerator()
		{
			return databaseNamesSet.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return databaseNamesSet.GetEnumerator();
		}
		#endregion
	}
	
    /// <summary>
    /// Gives the set its equality: the converter's comparison when a converter is present,
    /// otherwise ordinal ignoring case. Hash codes come from the converter's identifier validation
    /// or from the ordinal ignore-case hash.
    /// </summary>
    internal sealed class IgnoredDatabasesStringComparer : StringComparer
	{
		private readonly ISchemaObjectNameConverter databaseNameConverter;

		public IgnoredDatabasesStringComparer(ISchemaObjectNameConverter databaseNameConverter)
		{
			this.databaseNameConverter = databaseNameConverter;
		}

		public override int Compare(string x, string y)
		{
			return databaseNameConverter == null ? string.Compare(x, y, StringComparison.OrdinalIgnoreCase) : databaseNameConverter.Compare(x,y);
		}

		public override bool Equals(string x, string y)
		{
			return Compare(x,y) == 0;
		}

		public override int GetHashCode(string obj)
		{
			return databaseNameConverter == null ? StringComparer.OrdinalIgnoreCase.GetHashCode(obj) : databaseNameConverter.Validate(obj, ValidateOptions.IdentifiersAndShorthands).GetHashCode();
		}
	}
}
