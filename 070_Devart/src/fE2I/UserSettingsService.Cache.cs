/*
 * Keeps the settings tree and the flat list of its entries that carry a controller, and moves the
 * tree to and from a stream cache. LoadFromCache reads the tree and collects every node whose
 * MQ9F().hQ9g is non-empty, each before its descendants. SaveToCache first builds the tree from
 * exported types if needed and prunes empty nodes before writing.
 */
using System.Collections.Generic;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common;

namespace fE2I
{
    internal partial class UserSettingsService : IUserSettingsService
    {
        private cQ9A root;
        private List<mQ98> settings;
        private bool initialized;

        public cQ9A Root
        {
            get { return root; }
        }

        public IEnumerable<mQ98> Settings
        {
            get { return settings; }
        }

        public void Load()
        {
        }

        public void Unload()
        {
        }

        public void DiscardLoadedData()
        {
        }

        public void LoadFromCache(Stream stream)
        {
            root = ReadNode(stream);
            settings = new List<mQ98>(30);
            CollectSettings(root, settings);
        }

        private void CollectSettings(cQ9A node, List<mQ98> result)
        {
            foreach (cQ9A child in node.zQ9e())
            {
                if (!string.IsNullOrEmpty(child.MQ9F().hQ9g))
                    result.Add(child.MQ9F());

                CollectSettings(child, result);
            }
        }

        public void SaveToCache(Stream stream)
        {
            EnsureTree();
            RemoveEmptyNodes(root);
            WriteNode(stream, root);
        }


        public void ResetSettings()
        {
            // Resets the service's own settings with no handler, keeping window layouts.
            UserSettingsHelper.ResetSettings(null, null, false);
        }
    }
}
