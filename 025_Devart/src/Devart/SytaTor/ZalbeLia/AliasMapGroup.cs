/*
 * Keeps the list of alias actions as a persisted option group and moves it between an object
 * storage, a registry key and XML. Storage loading reads an AliasMap subnode in which each value
 * name is a condition and each value is the alias text, with an empty value meaning no alias. When
 * that fails, it rebuilds actions from the older exclude-name settings. Every load clears Actions
 * first, so a load replaces the list rather than merging into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Microsoft.Win32;

namespace Devart.SytaTor.ZalbeLia
{
    public class AliasMapGroup : OptionGroup
    {
        #region internal opts

        /// <summary>
        /// Order is kept as loaded or added, and each entry's Condition setter normalises the text
        /// it is given.
        /// </summary>
        [Persistent]
        public readonly List<AliasAction> Actions = new List<AliasAction>();
        /// <summary>
        /// Value names of the older exclude settings, read only by LoadObsolete and deleted by the
        /// registry Save.
        /// </summary>
        private const string ExcludeNames = "ExcludeNames";
        private const string ExcludeNamePrefixes = "ExcludeNamePrefixes";
        private const string UseExcludeNamePrefixesList = "UseExcludeNamePrefixesList";
        private const string UseExcludeNamesList = "UseExcludeNamesList";
        /// <summary>
        /// Element and attribute names for the XML form; the alias attribute shares the element's
        /// name "Action".
        /// </summary>
        private const string ActionTag = "Action";
        private const string ConditionAttribute = "Condition";
        private const string TypeAttribute = "Type";
        private const string AliasAttribute = "Action";

        #endregion

        #region OptionGroup overrides

        public override void Load(IObjectStorage storage)
        {
            Actions.Clear();
            // Any exception from opening the subnode or reading its values falls back to the older
            // layout on the same storage.
            try
            {
                storage.OpenSubNode("AliasMap", false);
                LoadInternal(storage);
            }
            catch
            {
                LoadObsolete(storage);
            }
        }

        public override void Load(XmlReader xmlIn)
        {
            Actions.Clear();
            // The reader must already sit on the first Action element, and the loop stops at the
            // first node that is not one, leaving the reader there. A missing or unknown Type
            // attribute makes Enum.Parse throw.
            while (xmlIn.NodeType == XmlNodeType.Element && xmlIn.Name == ActionTag)
            {
                var action = new AliasAction();
                action.Condition = xmlIn.GetAttribute(ConditionAttribute);
                action.Alias = xmlIn.GetAttribute(AliasAttribute);
                action.Type = (AliasActionType)Enum.Parse(typeof(AliasActionType), xmlIn.GetAttribute(TypeAttribute));
                Actions.Add(action);
                xmlIn.Read();
            }
        }

        public override void Save(RegistryKey key)
        {
            // Older exclude values are removed so a later Load does not see them, and the subkey
            // is deleted and recreated so removed actions do not remain. Conditions become value
            // names, so two actions with the same condition leave only the last one's value.
            if (key.GetValueNames().Contains(ExcludeNamePrefixes))
                key.DeleteValue(ExcludeNamePrefixes);
            if (key.GetValueNames().Contains(ExcludeNames))
                key.DeleteValue(ExcludeNames);
            if (key.GetValueNames().Contains(UseExcludeNamePrefixesList))
                key.DeleteValue(UseExcludeNamePrefixesList);
            if (key.GetValueNames().Contains(UseExcludeNamesList))
                key.DeleteValue(UseExcludeNamesList);
            key.DeleteSubKey("AliasMap", false);
            using (var map = key.CreateSubKey("AliasMap"))
            {
                foreach (var action in Actions)
                {
                    // NoAlias is written as an empty string, which LoadInternal reads back as
                    // NoAlias.
                    map.SetValue(action.Condition, action.Type == AliasActionType.NoAlias ? string.Empty : action.Alias);
                }
            }
        }

        public override void Save(XmlWriter xmlOut)
        {
            foreach (var aliasAction in Actions)
            {
                xmlOut.WriteStartElement(ActionTag);
                xmlOut.WriteAttributeString(ConditionAttribute, aliasAction.Condition);
                xmlOut.WriteAttributeString(AliasAttribute, aliasAction.Alias);
                xmlOut.WriteAttributeString(TypeAttribute, aliasAction.Type.ToString());
                xmlOut.WriteEndElement();
            }
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            Actions.Clear();
        }

        #endregion


        #region private implementation
        private void LoadInternal(IObjectStorage storage)
        {
            foreach (var childrenName in storage.GetChildrenNames())
            {
                // A child whose value is null or empty becomes NoAlias, and anything else becomes
                // a Custom alias with that text.
                var aliasing = (string)storage[childrenName];
                Actions.Add(new AliasAction
                            { 
                                Condition = childrenName, 
                                Type = string.IsNullOrEmpty(aliasing) 
                                            ? AliasActionType.NoAlias 
                                            : AliasActionType.Custom,
                                Alias = aliasing
                            });
            }
        }

        internal void LoadObsolete(IObjectStorage storage)
        {
            var str = (string)storage[UseExcludeNamePrefixesList];
            // A missing flag counts as true, so absent settings still convert their lists.
            bool useExcludeNamePrefixes = str == null || bool.Parse((string)storage[UseExcludeNamePrefixesList]);

            str = (string)storage[UseExcludeNamesList];
            bool useExcludeNames = str == null || bool.Parse((string)storage[UseExcludeNamesList]);

            var excludeNames = this.LoadStringList(ExcludeNames, storage);
            var excludeNamePrefixes = this.LoadStringList(ExcludeNamePrefixes, storage);

            if (useExcludeNames)
                UpdateExcludeNamesOptions(excludeNames);
            if (useExcludeNamePrefixes)
                UpdateExcludePrefixesOptions(excludeNamePrefixes);
        }

        private List<string> LoadStringList(string valueName, IObjectStorage storage)
        {
            string value = (string)storage[valueName];
            List<string> result = null;
            if (!string.IsNullOrEmpty(value))
            {
                var cnv = new ListStringTypeConverter();
                result = (List<string>)cnv.ConvertFrom(value);
            }
            // A missing or empty value yields an empty list, never null.
            return result ?? new List<string>();
        }

        private void UpdateExcludeNamesOptions(List<string> names)
        {
            foreach (var name in names)
            {
                Actions.Add(new AliasAction { Condition = string.Format("<{0}>", name), Type = AliasActionType.NoAlias });
            }
        }

        private void UpdateExcludePrefixesOptions(List<string> exPrefixes)
        {
            foreach (var exPrefix in exPrefixes)
            {
                // Example: prefix "tbl" gives condition "<tbl*>" and alias "<[tbl]1>", and
                // GetSignificantPart for part 1 then strips an optional leading "tbl", turning
                // "tblOrders" into "Orders".
                Actions.Add(new AliasAction { Condition = string.Format("<{0}*>", exPrefix), Alias = string.Format("<[{0}]1>", exPrefix), Type = AliasActionType.Custom });
            }
        }

        #endregion
    }
}
