/*
 * Stores the list of alias rules as an option group, both in object storage (with registry keys on
 * save) and in XML. In the registry, each rule is one value under the AliasMap subkey: the value
 * name is the condition, and the data is the alias, or empty for NoAlias. Loading from storage
 * falls back to the legacy exclude-name and exclude-prefix settings when reading AliasMap throws,
 * and turns those settings into equivalent rules. Saving to the registry deletes the legacy
 * values. Each Load clears the list first.
 */
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
    public class AliasMapGroup : OptionGroup
    {
        /// <summary>
        /// The field is readonly, so Load and SetDefaults clear and refill this same list rather
        /// than replacing it.
        /// </summary>
        [Persistent]
        public readonly List<AliasAction> Actions = new List<AliasAction>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Load(IObjectStorage storage)
        {
            this.Actions.Clear();
            try
            {
                // Any exception here, from opening the subnode or from reading, sends control to
                // the legacy loader. Rules added by LoadActions before the exception stay in the
                // list, and legacy rules are appended after them.
                storage.OpenSubNode("AliasMap", false);
                LoadActions(storage);
            }
            catch
            {
                this.LoadLegacyActions(storage);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Load(XmlReader xmlIn)
        {
            this.Actions.Clear();
            // Reads consecutive Action elements starting at the reader's current node and stops at
            // the first node that is not one. Enum.Parse throws when Type is missing or unknown.
            while (xmlIn.NodeType == XmlNodeType.Element && xmlIn.Name == "Action")
            {
                AliasAction aliasAction = new AliasAction();
                aliasAction.Condition = xmlIn.GetAttribute("Condition");
                aliasAction.Alias = xmlIn.GetAttribute("Action");
                aliasAction.Type = (AliasActionType)Enum.Parse(typeof(AliasActionType), xmlIn.GetAttribute("Type"));
                this.Actions.Add(aliasAction);
                xmlIn.Read();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save(RegistryKey key)
        {

            // Drops the legacy exclude settings that LoadLegacyActions reads.
            if (key.GetValueNames().Contains("ExcludeNamePrefixes"))
                key.DeleteValue("ExcludeNamePrefixes");
            if (key.GetValueNames().Contains("ExcludeNames"))
                key.DeleteValue("ExcludeNames");
            if (key.GetValueNames().Contains("UseExcludeNamePrefixesList"))
                key.DeleteValue("UseExcludeNamePrefixesList");
            if (key.GetValueNames().Contains("UseExcludeNamesList"))
                key.DeleteValue("UseExcludeNamesList");
            // Deleting and recreating the subkey removes rules no longer in the list; passing
            // false means a missing subkey is not an error.
            key.DeleteSubKey("AliasMap", false);
            using (var r = key.CreateSubKey("AliasMap"))
            {
                foreach (AliasAction a in this.Actions)
                {
                    // The condition is the value name, so rules with equal conditions keep only
                    // the last one's data. A Custom rule with an empty alias is read back by
                    // LoadActions as NoAlias.
                    r.SetValue(a.Condition, a.Type == AliasActionType.NoAlias ? string.Empty : a.Alias);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save(XmlWriter xmlOut)
        {
            foreach (AliasAction aliasAction in Actions)
            {
                xmlOut.WriteStartElement("Action");
                xmlOut.WriteAttributeString("Condition", aliasAction.Condition);
                xmlOut.WriteAttributeString("Action", aliasAction.Alias);
                xmlOut.WriteAttributeString("Type", aliasAction.Type.ToString());
                xmlOut.WriteEndElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetDefaults()
        {
            base.SetDefaults();
            this.Actions.Clear();
        }

        #region Private methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadActions(IObjectStorage storage)
        {
            foreach (string a in storage.GetChildrenNames())
            {
                // Each child name is a condition, and its empty or missing data marks a NoAlias
                // rule.
                string value = (string)storage[a];
                this.Actions.Add(
                    new AliasAction
                    {
                        Condition = a,
                        Type = string.IsNullOrEmpty(value) ? AliasActionType.NoAlias : AliasActionType.Custom,
                        Alias = value
                    }
                );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadLegacyActions(IObjectStorage objectStorage)
        {
            string value = (string)objectStorage["UseExcludeNamePrefixesList"];
            // A missing flag counts as true; any text other than a boolean makes bool.Parse throw.
            bool useExcludeNamePrefixesList = value == null || bool.Parse(value);

            string value2 = (string)objectStorage["UseExcludeNamesList"];
            bool useExcludeNamesList = value2 == null || bool.Parse((string)objectStorage["UseExcludeNamesList"]);

            List<string> names = this.ReadStringList("ExcludeNames", objectStorage);
            List<string> prefixes = this.ReadStringList("ExcludeNamePrefixes", objectStorage);
            if (useExcludeNamesList)
            {
                this.AddExcludedNames(names);
            }
            if (useExcludeNamePrefixesList)
            {
                this.AddExcludedPrefixes(prefixes);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> ReadStringList(string key, IObjectStorage objectStorage)
        {
            string text = (string)objectStorage[key];
            List<string> list = null;
            if (!string.IsNullOrEmpty(text))
            {
                StringListConverters.StringListConverter stringListConverter = new StringListConverters.StringListConverter();
                list = (List<string>)stringListConverter.ConvertFrom(text);
            }
            // A missing or empty setting yields an empty list.
            return list ?? new List<string>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddExcludedNames(List<string> names)
        {
            foreach (string text in names)
            {
                // Each excluded name becomes an exact one-segment condition with no alias.
                this.Actions.Add(new AliasAction
                {
                    Condition = string.Format("<{0}>", text),
                    Type = AliasActionType.NoAlias
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddExcludedPrefixes(List<string> exPrefixes)
        {
            foreach (string text in exPrefixes)
            {
                // Each prefix p becomes the condition "<p*>" and the alias "<[p]1>".
                // GetSignificantPart reads that alias as: remove prefix p from segment 1.
                this.Actions.Add(new AliasAction
                {
                    Condition = string.Format("<{0}*>", text),
                    Alias = string.Format("<[{0}]1>", text),
                    Type = AliasActionType.Custom
                });
            }
        }
        #endregion
    }
}
