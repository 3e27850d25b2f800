/*
 * Describes a linked Magento resource as an entity definition whose columns are ApiField
 * instances, holding the names that tie it to a parent resource and to the next link in a chain.
 * ResolveLinkChain follows the next-link names from link to link through the context, pairing each
 * step with the field whose name equals the result path. Write and Read serialize these extra
 * settings after the base definition, in one fixed order that both must keep.
 */
namespace Devart.Data.Magento2
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    internal sealed class EntityLink : EntityDefinition
    {
        private bool isReadOnly;
        private bool isSortable;
        private bool isDefault;
        private string resourceName;
        private string parentFieldName;
        private string childFieldName;
        private string parentResourceName;
        private string parentKeyName;
        private bool isRequired;
        private string nextLinkName;
        private string resultPath;
        private string resultName;
        private string resultKind;

        /// <summary>
        /// A new link starts as the default with resource name "items"; Read replaces both with the
        /// stored values.
        /// </summary>
        public EntityLink(SchemaObjectCache context)
            : base(context)
        {
            this.SetIsDefault(true);
            this.SetResourceName("items");
        }

        internal bool GetIsReadOnly() => this.isReadOnly;

        internal void SetIsReadOnly(bool value) => this.isReadOnly = value;

        internal bool GetIsSortable() => this.isSortable;

        internal void SetIsSortable(bool value) => this.isSortable = value;

        internal bool GetIsDefault() => this.isDefault;

        internal void SetIsDefault(bool value) => this.isDefault = value;

        internal string GetResourceName() => this.resourceName;

        internal void SetResourceName(string value) => this.resourceName = value;

        internal string GetParentFieldName() => this.parentFieldName;

        internal void SetParentFieldName(string value) => this.parentFieldName = value;

        internal string GetChildFieldName() => this.childFieldName;

        internal void SetChildFieldName(string value) => this.childFieldName = value;

        internal string GetParentResourceName() => this.parentResourceName;

        internal void SetParentResourceName(string value) => this.parentResourceName = value;

        internal string GetParentKeyName() => this.parentKeyName;

        internal void SetParentKeyName(string value) => this.parentKeyName = value;

        internal bool GetIsRequired() => this.isRequired;

        internal void SetIsRequired(bool value) => this.isRequired = value;

        internal string GetNextLinkName() => this.nextLinkName;

        internal void SetNextLinkName(string value) => this.nextLinkName = value;

        internal string GetResultPath() => this.resultPath;

        internal void SetResultPath(string value) => this.resultPath = value;

        internal string GetResultName() => this.resultName;

        internal void SetResultName(string value) => this.resultName = value;

        internal string GetResultKind() => this.resultKind;

        internal void SetResultKind(string value) => this.resultKind = value;

        /// <summary>
        /// The cast to ApiField relies on CreateField below returning ApiField for the columns this
        /// definition makes.
        /// </summary>
        internal ApiField GetField2(string _Name) => (ApiField)this.AddField(_Name);

        // EntityDefinition's flags under the schema's names, in the order both declare them:
        // Insertable, Updatable, Deletable and Searchable are IsSelectable, IsUpdatable,
        // IsInsertable and IsDeletable (a read-only link clears the last three, as Bigcommerce's
        // read-only tables do).
        internal bool Insertable() => this.IsSelectable;

        internal void Insertable(bool value) => this.IsSelectable = value;

        internal bool Updatable() => this.IsUpdatable;

        internal void Updatable(bool value) => this.IsUpdatable = value;

        internal bool Deletable() => this.IsInsertable;

        internal void Deletable(bool value) => this.IsInsertable = value;

        internal bool Searchable() => this.IsDeletable;

        internal void Searchable(bool value) => this.IsDeletable = value;

        internal IColumnCollection Context() => this.Database;

        /// <summary>
        /// Overrides the column factory so a link's fields carry the API name, path and update
        /// flags that ApiField adds.
        /// </summary>
        protected override ColumnDefinition CreateField() => new ApiField();

        /// <summary>
        /// At each step the key is the field of this link whose bpm name equals the current node's
        /// result path. The value is the link the context returns for the current next-link name,
        /// and that link becomes the current node. The walk stops at a link whose next-link name is
        /// null or empty, so a link with none yields an empty dictionary. First throws if no field
        /// matches, and Add throws if two steps find the same field.
        /// </summary>
        public Dictionary<ApiField, EntityLink> ResolveLinkChain()
        {
            EntityLink oNode = this;
            Dictionary<ApiField, EntityLink> values = new Dictionary<ApiField, EntityLink>();
            while (!string.IsNullOrEmpty(oNode.GetNextLinkName()))
            {
                // Fields are searched on this link, not on oNode, while the result path comes from
                // the node reached so far.
                var prop = this.Fields().First(a => ((ApiField)a).bpm() == oNode.GetResultPath());

                oNode = (EntityLink)this.Context().bo1(oNode.GetNextLinkName());
                values.Add((ApiField)prop, oNode);
            }

            // The pairs are copied back in reverse. For a chain A to B to C started at A, the walk
            // adds (field named by A's result path, B) then (field named by B's result path, C),
            // and the result lists the C pair first.
            Dictionary<ApiField, EntityLink> swapValues = new Dictionary<ApiField, EntityLink>();
            foreach (KeyValuePair<ApiField, EntityLink> keyValuePair in values.Reverse())
                swapValues.Add(keyValuePair.Key, keyValuePair.Value);
            return swapValues;
        }

        public override void Write(BinaryWriter bw)
        {
            // The base definition is written first and read first, so Read must mirror this
            // sequence value by value.
            base.Write(bw);

            // Null strings are stored as empty strings, so after Read an unset name comes back as
            // "" rather than null. ResolveLinkChain's IsNullOrEmpty check treats both the same.
            bw.Write(this.GetParentFieldName() ?? string.Empty);
            bw.Write(this.GetChildFieldName() ?? string.Empty);
            bw.Write(this.GetParentResourceName() ?? string.Empty);
            bw.Write(this.GetParentKeyName() ?? string.Empty);
            bw.Write(this.GetIsRequired());
            bw.Write(this.GetNextLinkName() ?? string.Empty);
            bw.Write(this.GetResultPath() ?? string.Empty);
            bw.Write(this.GetResultName() ?? string.Empty);
            bw.Write(this.GetResultKind() ?? string.Empty);
            bw.Write(this.GetIsReadOnly());
            bw.Write(this.GetIsSortable());
            bw.Write(this.GetIsDefault());
        }

        public override void Read(BinaryReader br)
        {
            base.Read(br);

            this.SetParentFieldName(br.ReadString());
            this.SetChildFieldName(br.ReadString());
            this.SetParentResourceName(br.ReadString());
            this.SetParentKeyName(br.ReadString());
            this.SetIsRequired(br.ReadBoolean());
            this.SetNextLinkName(br.ReadString());
            this.SetResultPath(br.ReadString());
            this.SetResultName(br.ReadString());
            this.SetResultKind(br.ReadString());
            this.SetIsReadOnly(br.ReadBoolean());
            this.SetIsSortable(br.ReadBoolean());
            this.SetIsDefault(br.ReadBoolean());
        }
    }
}
