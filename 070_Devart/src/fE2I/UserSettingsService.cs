/*
 * Builds the tree of setting categories and options from attributes on exported IUserSettings
 * types, and reads and writes that tree in a recursive binary form. EnsureTree fills the tree once
 * per service; RemoveEmptyNodes prunes it before WriteNode writes each node's fields followed by
 * its children, and ReadNode reads them back in the same order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using System.Linq;

namespace fE2I
{
    internal partial class UserSettingsService : IUserSettingsService
    {
        /// <summary>
        /// Splits a semicolon list into trimmed, non-empty parts: "a; ;b" gives ["a","b"], and
        /// null, empty or all-blank input gives null.
        /// </summary>
        private static string[] SplitOptions(string value)
        {
            if (value == null || value.Length == 0)
                return null;

            var parts = value.Split(new char[] { ';' });
            var options = new List<string>();

            for (int index = 0; index < parts.Length; index++)
            {
                string option = parts[index].Trim();

                if (!string.IsNullOrEmpty(option))
                    options.Add(option);
            }

            if (options.Count <= 0)
                return null;

            return options.ToArray();
        }

        /// <summary>
        /// The field order must match WriteNode exactly: two strings, display name, description,
        /// position, obsolete count and strings, then child count and each child recursively. The
        /// first two strings go to the constructor in swapped order, controller first.
        /// </summary>
        private cQ9A ReadNode(Stream stream)
        {
            string option = StreamHelper.ReadString(stream);
            string controller = StreamHelper.ReadString(stream);
            string displayName = StreamHelper.ReadString(stream);
            string descriprion = StreamHelper.ReadString(stream);
            int position = StreamHelper.ReadInt(stream);
            int obsoleteCount = StreamHelper.ReadInt(stream);
            string[] obsoleteOptions = new string[obsoleteCount];
            for (int index = 0; index < obsoleteCount; index++)
            {
                obsoleteOptions[index] = StreamHelper.ReadString(stream);
            }

            cQ9A node = new cQ9A(controller, option, obsoleteOptions, displayName, descriprion, position);
            int childCount = StreamHelper.ReadInt(stream);
            for (int i = 0; i < childCount; i++)
            {
                cQ9A child = ReadNode(stream);
                node.zQ9e().Add(child);
            }

            return node;
        }

        private void WriteNode(Stream stream, cQ9A node)
        {
            StreamHelper.WriteString(stream, node.MQ9F().gQ9Z);
            StreamHelper.WriteString(stream, node.MQ9F().hQ9g);
            StreamHelper.WriteString(stream, node.DisplayName);
            StreamHelper.WriteString(stream, node.Description);
            StreamHelper.WriteInt(stream, node.Position);
            // A null obsolete list is written as count 0, so it reads back as an empty array
            // rather than null.
            if (node.MQ9F().GQ9P != null)
            {
                StreamHelper.WriteInt(stream, node.MQ9F().GQ9P.Length);
                foreach (string obsoleteOption in node.MQ9F().GQ9P)
                {
                    StreamHelper.WriteString(stream, obsoleteOption);
                }
            }
            else
            {
                StreamHelper.WriteInt(stream, 0);
            }

            StreamHelper.WriteInt(stream, node.zQ9e().Count);
            foreach (cQ9A child in node.zQ9e())
            {
                WriteNode(stream, child);
            }
        }

        /// <summary>
        /// Walks children from last to first so RemoveAt does not shift entries not yet visited,
        /// and prunes each subtree first so a category emptied by pruning is removed too. A child
        /// stays only if it has a display name and either a controller or children.
        /// </summary>
        private void RemoveEmptyNodes(cQ9A node)
        {
            for (int i = node.zQ9e().Count - 1; i >= 0; i--)
            {
                cQ9A childRoot = node.zQ9e()[i];
                RemoveEmptyNodes(childRoot);
                bool hasController = !string.IsNullOrEmpty(childRoot.MQ9F().hQ9g);

                if (childRoot.DisplayName != null && (hasController || childRoot.zQ9e().Count > 0))
                    continue;

                node.zQ9e().RemoveAt(i);
            }
        }

        /// <summary>
        /// Creates a root if none exists, then adds nodes from exports only on the first call, so a
        /// root loaded from the cache is extended rather than replaced.
        /// </summary>
        private void EnsureTree()
        {
            if (root == null)
                root = new cQ9A(null, null, -1);

            if (initialized)
                return;

            initialized = true;

            // Maps category Id to node across all exports, so a category declared by several types
            // is created once.
            var categories = new Dictionary<string, cQ9A>();
            var exports = ServiceManager.GetService<IMefService>().GetExports<IUserSettings>();
            foreach (var export in exports)
            {
                var declarationType = Type.GetType(export.Type);
                var declarations = declarationType.GetCustomAttributes(
                    typeof(UserSettingsCategoryAttribute), false);

                var optionsDeclarations = declarationType.GetCustomAttributes(
                    typeof(UserSettingsOptionAttribute), false);

                foreach (UserSettingsCategoryAttribute item in declarations)
                {
                    if (item.Parent == null && !categories.ContainsKey(item.Id))
                    {
                        var category = new cQ9A(StringResourceAttribute.GetValue(item.Resource, item.Name),
                            item.Description == null ? string.Empty : StringResourceAttribute.GetValue(item.Resource, item.Description),
                            item.Order);

                        categories.Add(item.Id, category);
                        root.zQ9e().Add(category);
                    }
                }

                // Child categories come in parent-first chain order, so each parent is already
                // mapped when its child is reached; an unmapped parent throws.
                foreach (UserSettingsCategoryAttribute item in GetOrderedSettings(declarations))
                {
                    if (item.Parent != null && !categories.ContainsKey(item.Id))
                    {
                        cQ9A parent;
                        if (categories.TryGetValue(item.Parent, out parent))
                        {
                            var category = new cQ9A(StringResourceAttribute.GetValue(item.Resource, item.Name),
                                item.Description == null ? string.Empty : StringResourceAttribute.GetValue(item.Resource, item.Description),
                                item.Order);

                            parent.zQ9e().Add(category);
                            categories.Add(item.Id, category);
                        }
                        else
                        {
                            throw new InvalidOperationException("Cannot find parent option category for " + item.Id);
                        }
                    }
                }

                foreach (UserSettingsOptionAttribute item in optionsDeclarations)
                {
                    var optionNode = new cQ9A(export.Type, item.Option, SplitOptions(item.ObsoleteOptions), StringResourceAttribute.GetValue(item.Resource, item.Name),
                        StringResourceAttribute.GetValue(item.Resource, item.Description),
                        item.Order);

                    cQ9A owner = null;
                    // Options without a category go under root; an option whose category Id is not
                    // mapped is not added.
                    if (string.IsNullOrEmpty(item.Category))
                        root.zQ9e().Add(optionNode);
                    else if (categories.TryGetValue(item.Category, out owner))
                        owner.zQ9e().Add(optionNode);
                }
            }
        }

        /// <summary>
        /// Expects the declarations to form one chain: one with no parent, each next the single
        /// child of the previous. For A, B (parent A), C (parent B) it yields A, B, C; Single
        /// throws if a step finds none or several.
        /// </summary>
        private IEnumerable<UserSettingsCategoryAttribute> GetOrderedSettings(object[] categoriesDeclarations)
        {
            if (categoriesDeclarations.Length == 0)
                yield break;

            var list = categoriesDeclarations.Cast<UserSettingsCategoryAttribute>();
            var current = list.Single(x => x.Parent == null);

            yield return current;

            for (int index = 1; index < categoriesDeclarations.Length; index++)
                yield return current = list.Single(x => x.Parent == current.Id);
        }

        /// <summary>
        /// Returns a new list with the same entries in order, so adding or removing items in it
        /// leaves settings unchanged.
        /// </summary>
        private List<mQ98> GetSettingsCopy()
        {
            List<mQ98> list = new List<mQ98>();
            foreach (mQ98 setting in settings)
            {
                list.Add(setting);
            }

            return list;
        }
    }
}
