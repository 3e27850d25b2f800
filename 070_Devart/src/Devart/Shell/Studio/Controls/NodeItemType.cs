/*
 * Identifies a node kind by category and type, with an optional list of interaction types.
 * Equality and hashing use only Category and Type, so two values with different interaction lists
 * compare equal. Empty is the default value with all fields null. IsEmpty treats any value whose
 * Category is null or empty as empty.
 */
using System.Diagnostics;

namespace Devart.Shell.Studio.Controls
{
    [DebuggerDisplay("{Category} [{Type}]")]
    struct NodeItemType
    {
        public string Type;
        public string Category;
        public string[] InteractionTypes;

        public static readonly NodeItemType Empty = new NodeItemType();

        /// <summary>
        /// Without interaction types, HasInteractionType always returns false.
        /// </summary>
        public NodeItemType(string category, string type)
        {
            this.Type = type;
            this.Category = category;
            this.InteractionTypes = null;
        }

        public NodeItemType(string category, string type, string[] interactionTypes) : this(category, type)
        {
            this.InteractionTypes = interactionTypes;
        }

        /// <summary>
        /// A null argument gives false. Category and Type are compared with ordinal string
        /// equality, where two nulls count as equal, and InteractionTypes is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = false;
            if(obj != null)
            {
                NodeItemType that = (NodeItemType)obj;
                result = this.Category == that.Category && this.Type == that.Type;
            }

            return result;
        }

        public override int GetHashCode()
        {
            // Null parts hash to 0 and the two hashes are XORed. This uses the same fields as
            // Equals, so equal values hash alike.
            return (this.Category == null ? 0 : this.Category.GetHashCode()) ^ (this.Type == null ? 0 : this.Type.GetHashCode());
        }

        public bool HasInteractionType(string aInteractionType)
        {
            if(this.InteractionTypes != null)
            {
                foreach (string it in this.InteractionTypes)
                {
                    // InvariantCulture comparison is case-sensitive, so "Drag" does not match
                    // "drag".
                    if (string.Equals(aInteractionType, it, System.StringComparison.InvariantCulture))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only Category is checked, so a value with a Type but no Category still counts as empty.
        /// </summary>
        public static bool IsEmpty(NodeItemType nodeItem)
        {
            return string.IsNullOrEmpty(nodeItem.Category);
        }
    }
}
