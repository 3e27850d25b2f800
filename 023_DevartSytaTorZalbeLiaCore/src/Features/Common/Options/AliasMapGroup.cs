/*
 * Holds the ordered list of alias rules and moves it between option storage, the registry and XML.
 * Object storage keeps each rule as a child of the AliasMap node, named by its condition, with the
 * alias as its value; an empty value means no alias. If that node cannot be read, older
 * exclude-name and exclude-prefix settings are converted into rules instead. Saving to the
 * registry also deletes those older values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Win32;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
	public class AliasMapGroup : OptionGroup
	{
		[Persistent]
		public readonly List<AliasAction> Actions = new List<AliasAction>();

		public override void Load(IObjectStorage storage)
		{
			Actions.Clear();
			// Any exception while reading the AliasMap node switches to the older-format reader.
			try
			{
                storage.OpenSubNode("AliasMap", false);
				LoadNew(storage);
                storage.CloseSubNode();
			}
			catch
			{
				LoadOld(storage);
			}
		}

		public override void Load(XmlReader xmlIn)
		{
			Actions.Clear();
            // The reader must be positioned on the first Action element, and reading stops at the
            // first node that is not one. Enum.Parse throws when Type is missing or unknown.
            while (xmlIn.NodeType == XmlNodeType.Element && xmlIn.Name == "Action")
            {
                AliasAction action = new AliasAction();
                action.Condition = xmlIn.GetAttribute("Condition");
                action.Alias = xmlIn.GetAttribute("Action");
                action.Type = (AliasActionType)Enum.Parse(typeof(AliasActionType), xmlIn.GetAttribute("Type"));
                Actions.Add(action);
                xmlIn.Read();
            }
		}

		public override void Save(RegistryKey key)
		{
			if (key.GetValueNames().Contains("ExcludeNamePrefixes"))
				key.DeleteValue("ExcludeNamePrefixes");
			if (key.GetValueNames().Contains("ExcludeNames"))
				key.DeleteValue("ExcludeNames");
			if (key.GetValueNames().Contains("UseExcludeNamePrefixesList"))
				key.DeleteValue("UseExcludeNamePrefixesList");
			if (key.GetValueNames().Contains("UseExcludeNamesList"))
				key.DeleteValue("UseExcludeNamesList");

			// The subkey is recreated so that rules removed from the list do not linger. Rules
			// with the same condition share one value name, so the last one wins.
			key.DeleteSubKey("AliasMap", false);
			using (RegistryKey subKey = key.CreateSubKey("AliasMap"))
			{
				foreach (AliasAction aliasAction in Actions)
				{
					// NoAlias is written as an empty string, which LoadNew reads back as NoAlias.
					subKey.SetValue(
                        aliasAction.Condition,
						(aliasAction.Type == AliasActionType.NoAlias ? string.Empty : aliasAction.Alias));
				}
			}
		}

		public override void Save(XmlWriter xmlOut)
		{
			foreach (var action in Actions)
			{
				xmlOut.WriteStartElement("Action");

				xmlOut.WriteAttributeString("Condition", action.Condition);
				// The alias goes in the Action attribute and the enum name in Type, matching what
				// the XML loader reads.
				xmlOut.WriteAttributeString("Action", action.Alias);
                xmlOut.WriteAttributeString("Type", action.Type.ToString());

				xmlOut.WriteEndElement(); //!Action
			}
		}

		public override void SetDefaults()
		{
			base.SetDefaults();
			Actions.Clear();
		}

		private void LoadNew(IObjectStorage storage)
		{
			foreach (var name in storage.GetChildrenNames())
			{
                string alias = (string)storage[name];
				Actions.Add(new AliasAction { Condition = name, Type = string.IsNullOrEmpty(alias) ? AliasActionType.NoAlias : AliasActionType.Custom, Alias = alias });
			}
		}
		internal void LoadOld(IObjectStorage storage)
        {
            // A missing flag counts as enabled; text other than true or false makes bool.Parse
            // throw.
            string value = (string)storage["UseExcludeNamePrefixesList"];
            bool useExcludeNamePrefixesList = (value == null || bool.Parse(value));
            value = (string)storage["UseExcludeNamesList"];
            bool useExcludeNamesList = (value == null || bool.Parse((string)storage["UseExcludeNamesList"]));

            List<string> excludeNames = GetOldList("ExcludeNames", storage);
            List<string> excludePrefixes = GetOldList("ExcludeNamePrefixes", storage);

            if (useExcludeNamesList)
                UpgradeExcludeNames(excludeNames);
            if (useExcludeNamePrefixesList)
                UpgradeExcludePrefixes(excludePrefixes);
		}

        private List<string> GetOldList(string name, IObjectStorage storage)
        {
            string value = (string)storage[name];
            List<string> excludeNames = null;
            if (!string.IsNullOrEmpty(value))
            {
                Converter converter = new Converter();
                    excludeNames = (List<string>)converter.ConvertFrom(value);
            }
            return excludeNames ?? new List<string>();
        }

        internal void UpgradeExcludeNames(List<string> excludeNames)
        {
            // Each excluded name becomes a <name> rule with no alias.
            foreach (string name in excludeNames)
                Actions.Add(new AliasAction { Condition = string.Format("<{0}>", name), Type = AliasActionType.NoAlias });
        }

        internal void UpgradeExcludePrefixes(List<string> excludePrefixes)
        {
            // Example: prefix tbl gives the condition <tbl*> and the alias <[tbl]1>, so tblOrders
            // matches and GetSignificantPart for slot 1 returns Orders.
            foreach (string name in excludePrefixes)
                Actions.Add(new AliasAction
                    { Condition = string.Format("<{0}*>", name), Alias = string.Format("<[{0}]1>", name),
                        Type = AliasActionType.Custom });
        }
	}
}
