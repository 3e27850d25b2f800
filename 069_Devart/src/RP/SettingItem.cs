/*
 * Models one node in a tree of settings. Each node holds a SettingType, a display name, a
 * description, a position and a list of child nodes. A node built without a label or category gets
 * SettingType.Empty, which lets it act as a pure grouping node. Every property is fixed at
 * construction, and only the contents of Children can change afterwards.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Devart.Shell;

namespace RP
{
    [DebuggerDisplay("{DisplayName} {Setting}")]
    sealed class SettingItem
    {
        private SettingType setting;
        private string displayName;
        private string description;
        private int position;
        private readonly List<SettingItem> children;
        public SettingItem(string label, string category, string[] additionalTypes, string displayName, string description, int position)
        {
            // The label becomes the SettingType's displayed type, and the category becomes its
            // first argument.
            this.Setting = new SettingType(category, label, additionalTypes);
            this.DisplayName = displayName;
            this.Description = description;
            this.Position = position;
            this.children = new List<SettingItem>();
        }
        public SettingItem(string displayName, string description, int position)
        {
            // Empty has a null Category, so SettingType.IsEmpty returns true for this node's
            // setting.
            this.Setting = SettingType.Empty;
            this.DisplayName = displayName;
            this.Description = description;
            this.Position = position;
            this.children = new List<SettingItem>();
        }
        public SettingType Setting
        {
            get
            {
                return setting;
            }
            private set
            {
                setting = value;
            }
        }
        
        public string DisplayName
        {
            get
            {
                return displayName;
            }
            private set
            {
                displayName = value;
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
            private set
            {
                description = value;
            }
        }
        public int Position
        {
            get
            {
                return position;
            }
            private set
            {
                position = value;
            }
        }
        /// <summary>
        /// Returns the stored list itself, so callers build the tree by adding to it directly.
        /// </summary>
        public List<SettingItem> Children
        {
            get
            {
                return children;
            }
        }
        
        /// <summary>
        /// An item with a null or empty display name is treated as hidden.
        /// </summary>
        public bool Visible()
        {
            return !string.IsNullOrEmpty(DisplayName);
        }
    }
}
