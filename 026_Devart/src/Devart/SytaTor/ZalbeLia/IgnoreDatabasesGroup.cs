/*
 * Holds a persisted list of database names to ignore, plus an on/off switch, and exposes the list
 * as a read-only string set. Assigning Databases parses a semicolon-separated string and passes
 * each name through the schema name converter resolved from the container. It then rebuilds the
 * string from the resulting set. Save writes both values to a registry subkey or an XML element,
 * and Load reads them from an object storage node or an XML reader. The feature check makes Save
 * do nothing and Load reset to defaults. Contains reports a hit only while Enabled is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.Shell.Common.OptionGroup;
using System.Xml;
using Microsoft.Win32;
using Devart.Shell;
using System.Text.RegularExpressions;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
    public class IgnoreDatabasesGroup : OptionGroup, ISet<string>
    {
        /// <summary>
        /// Semicolon-joined text rebuilt from databasesSet on every assignment; it stays null until
        /// Databases or SetDefaults assigns it.
        /// </summary>
        private string databases;
        /// <summary>
        /// Uses StringCompararer, so membership and duplicate removal follow the converter's name
        /// rules rather than ordinal equality.
        /// </summary>
        private readonly HashSet<string> databasesSet;
        /// <summary>
        /// Null when no container was given; the setter then stores names as typed, and the
        /// comparer falls back to case-insensitive comparison.
        /// </summary>
        private readonly ISchemaObjectNameConverter nameConverter;
        private bool enabled;
        private IIocContainer container;

        [PersistentAttribute, System.ComponentModel.DefaultValue(true)]
        public bool Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return enabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { enabled = value; }
        }

        [PersistentAttribute]
        public string Databases
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return databases; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                databasesSet.Clear();

                // Each match is either a bracketed name or the shortest run up to the next
                // semicolon or the end. A bracketed segment may itself contain semicolons, so
                // "a;[b;c];d" yields "a", "[b;c]" and "d".
                foreach (Match match in Regex.Matches(value, @"((\[.*?\])|(.*?))(;|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                {
                    String db = match.Groups[1].Value.Trim();
                    // Empty segments are skipped, such as those from "a;;b", from a trailing
                    // semicolon or from the final empty match at the end of the string.
                    if (!String.IsNullOrEmpty(db))
                        databasesSet.Add(nameConverter == null ? db : nameConverter.Validate(db, ValidateOptions.Quote));
                }

                // Rebuilding from the set drops entries the comparer treats as equal. Without a
                // converter, "db;DB" becomes just "db". The order follows the set's enumeration,
                // not necessarily the input order.
                databases = String.Join(";", databasesSet);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IgnoreDatabasesGroup(IIocContainer container)
        {
            this.Container = container;
            // Must run before the set is created, because the comparer captures this converter at
            // construction.
            this.nameConverter = container == null ? null : container.Resolve<ISchemaObjectNameConverter>();
            this.databasesSet = new HashSet<String>(new StringCompararer(this.nameConverter));
        }

        protected IIocContainer Container
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return container; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { container = value; }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save(RegistryKey key)
        {
            // When the feature is unavailable nothing is written, and any earlier registry data is
            // left untouched.
            if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions")) { return; }

            // Deleting first, with no error if the subkey is absent, ensures values from an
            // earlier save do not linger in the new subkey.
            key.DeleteSubKey("IgnoredDatabases", false);
            using (RegistryKey subKey = key.CreateSubKey("IgnoredDatabases"))
            {
                subKey.SetValue("ValueTag", Databases);
                // SetValue stores the bool in its string form, which is the form bool.TryParse
                // accepts when loading.
                subKey.SetValue("EnabledTag", Enabled);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save(XmlWriter xmlOut)
        {
            if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions")) { return; }

            xmlOut.WriteStartElement("IgnoredDatabases");
            xmlOut.WriteAttributeString("ValueTag", Databases);
            xmlOut.WriteAttributeString("EnabledTag", Enabled.ToString());
            xmlOut.WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Load(IObjectStorage storage)
        {
            if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
            {
                // Unlike Save, loading with the feature off resets the values instead of leaving
                // them as they were.
                SetDefaults();
                return;
            }

            try
            {
                storage.OpenSubNode("IgnoredDatabases", false);
                IEnumerable<String> names = storage.GetChildrenNames();
                // Unknown child names are ignored, and a missing entry leaves its property
                // unchanged.
                foreach (String name in names)
                {
                    if ("ValueTag" == name)
                        Databases = (String)storage[name];
                    else if ("EnabledTag" == name)
                    {
                        bool value;
                        // An unparsable flag falls back to the declared default of Enabled instead
                        // of aborting the load.
                        if (!bool.TryParse((String)storage[name], out value))
                            Enabled = Enabled = GetDefaultValue<bool>("Enabled");
                        else
                            Enabled = value;
                    }
                }
                storage.CloseSubNode();
            }
            catch
            {
                // Any failure, such as a missing subnode or a value the string cast rejects,
                // resets everything to defaults.
                SetDefaults();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Load(XmlReader xmlIn)
        {
            if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
            {
                SetDefaults();
                return;
            }

            // Expects the reader to be positioned on an IgnoredDatabases element; otherwise
            // nothing changes. Each consecutive such element is applied in turn and Read advances
            // past it, so the last one wins.
            while (xmlIn.NodeType == XmlNodeType.Element && xmlIn.Name == "IgnoredDatabases")
            {
                bool hl;
                // A missing or invalid EnabledTag attribute falls back to the default value of
                // Enabled.
                Enabled = bool.TryParse(xmlIn.GetAttribute("EnabledTag"), out hl) ? hl : GetDefaultValue<bool>("Enabled");
                Databases = xmlIn.GetAttribute("ValueTag");
                xmlIn.Read();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetDefaults()
        {
            // Going through the setter clears databasesSet as well as the text.
            Databases = String.Empty;
            base.SetDefaults();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Object Clone()
        {
            // Derived types need a public constructor taking the container, or CreateInstance
            // throws. The cast to IOptionGroup selects the option-copying CopyTo rather than the
            // set's array CopyTo.
            Object clone = Activator.CreateInstance(GetType(), this.Container);
            this.CopyTo((IOptionGroup)clone);
            return clone;
        }

        public bool IsReadOnly
        {
            // The set's contents change only through the Databases string; every ISet mutator
            // below throws NotSupportedException.
            [MethodImpl(MethodImplOptions.NoInlining)] get { return true; }
        }

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return databasesSet.Count; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Add(string item)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnionWith(IEnumerable<string> other)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void IntersectWith(IEnumerable<string> other)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExceptWith(IEnumerable<string> other)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SymmetricExceptWith(IEnumerable<string> other)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSubsetOf(IEnumerable<string> other)
        {
            // The comparison methods delegate straight to the inner set, so unlike Contains they
            // ignore Enabled.
            return this.databasesSet.IsSubsetOf(other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSupersetOf(IEnumerable<string> other)
        {
            return this.databasesSet.IsSupersetOf(other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsProperSupersetOf(IEnumerable<string> other)
        {
            return this.databasesSet.IsProperSupersetOf(other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsProperSubsetOf(IEnumerable<string> other)
        {
            return this.databasesSet.IsProperSubsetOf(other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Overlaps(IEnumerable<string> other)
        {
            return this.databasesSet.Overlaps(other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetEquals(IEnumerable<string> other)
        {
            return this.databasesSet.SetEquals(other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ICollection<string>.Add(string item)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(string item)
        {
            // While disabled every name is reported absent, though Count and enumeration still
            // expose the stored names.
            return Enabled && this.databasesSet.Contains(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyTo(string[] array, int arrayIndex)
        {
            this.databasesSet.CopyTo(array, arrayIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(string item)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator<string> GetEnumerator()
        {
            return this.databasesSet.GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.databasesSet.GetEnumerator();
        }

        /// <summary>
        /// Equality and hashing both go through the converter, so names it treats as equal also get
        /// equal hashes. Without a converter, both comparison and hashing ignore case.
        /// </summary>
        private class StringCompararer : StringComparer
        {
            ISchemaObjectNameConverter converter;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringCompararer(ISchemaObjectNameConverter converter)
            {
                this.converter = converter;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override int Compare(string x, string y)
            {
                if (this.converter == null)
                    return String.Compare(x, y, true);
                return this.converter.Compare(x, y);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Equals(string x, string y)
            {
                // Equality is defined as Compare returning zero, so it follows the same rule as
                // ordering.
                return this.Compare(x, y) == 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override int GetHashCode(string obj)
            {
                if (this.converter != null)
                    return this.converter.Validate(obj, ValidateOptions.ObjectName).GetHashCode();
                return StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj);
            }
        }
    }
}
