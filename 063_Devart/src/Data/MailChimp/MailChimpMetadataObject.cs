/*
 * Holds MailChimp-specific settings for one metadata entity: URL pieces, a link to a parent entity
 * through a foreign-key field, the name of a result property, and flags for limit and
 * fields-parameter support. AddField casts the base result to MailChimpMetadataField, which holds
 * when fields are built through CreateFieldInternal. GetAllParents follows the parent links
 * through Metadata and returns them with the topmost ancestor first. Write stores these settings
 * after the base data, and Read must consume them in the same order.
 */
using System.Linq;
using System.IO;

namespace Devart.Data.MailChimp
{
    internal sealed class MailChimpMetadataObject : MetadataObject
    {
        private bool _supportLimit;
        private bool _supportFieldsParameter;
        private string _url;
        private string _urlPrefix;
        private bool _hideParentUrl;
        private string _parentEntity;
        private string _parentFKField;
        private string _retrieveResultPropertyName;

        public MailChimpMetadataObject(ServiceMetadataBase metadata)
            : base(metadata)
        {
            // Both flags start as true for new objects; Read later overwrites them with the stored
            // values.
            SupportLimit = true;
            SupportFieldsParameter = true;
        }

        internal bool SupportLimit
        {
            get { return _supportLimit; }
            set { _supportLimit = value; }
        }

        internal bool SupportFieldsParameter
        {
            get { return _supportFieldsParameter; }
            set { _supportFieldsParameter = value; }
        }

        internal string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        internal string UrlFrefix
        {
            get { return _urlPrefix; }
            set { _urlPrefix = value; }
        }

        internal bool HideParentUrl
        {
            get { return _hideParentUrl; }
            set { _hideParentUrl = value; }
        }

        internal string ParentEntity
        {
            get { return _parentEntity; }
            set { _parentEntity = value; }
        }

        internal string ParentFKField
        {
            get { return _parentFKField; }
            set { _parentFKField = value; }
        }

        public string RetrieveResultPropertyName
        {
            get { return _retrieveResultPropertyName; }
            set { _retrieveResultPropertyName = value; }
        }

        internal MailChimpMetadataField AddField(string name)
        {
            return (MailChimpMetadataField)base.AddField(name);
        }

        protected override MetadataField CreateFieldInternal()
        {
            return new MailChimpMetadataField();
        }

        public System.Collections.Generic.Dictionary<MailChimpMetadataField, MailChimpMetadataObject> GetAllParents()
        {
            System.Collections.Generic.Dictionary<MailChimpMetadataField, MailChimpMetadataObject> dictionary = new System.Collections.Generic.Dictionary<MailChimpMetadataField, MailChimpMetadataObject>();
            MailChimpMetadataObject parentMetadataObject = this;
            // The walk stops at the first object whose ParentEntity is null or empty.
            while (!string.IsNullOrEmpty(parentMetadataObject.ParentEntity))
            {
                // The FK field is looked up in this object's Fields on every step, not in the
                // current ancestor's. First throws InvalidOperationException when no field has
                // that name.
                MailChimpMetadataField field = (MailChimpMetadataField)Fields.First(x => ((MailChimpMetadataField)x).Name == parentMetadataObject.ParentFKField);
                parentMetadataObject = (MailChimpMetadataObject)Metadata.GetObject(parentMetadataObject.ParentEntity);
                // If the same FK field is reached twice, Add throws ArgumentException.
                dictionary.Add(field, parentMetadataObject);
            }

            System.Collections.Generic.Dictionary<MailChimpMetadataField, MailChimpMetadataObject> result = new System.Collections.Generic.Dictionary<MailChimpMetadataField, MailChimpMetadataObject>();
            // Reverses the collected links so the topmost ancestor comes first. For example, if A
            // has parent B and B has parent C, the walk collects B then C, and the result lists C
            // then B.
            foreach (var item in dictionary.Reverse())
            {
                result.Add(item.Key, item.Value);
            }

            return result;
        }

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);

            // Null strings are written as empty strings, so Read returns them as empty. An empty
            // ParentEntity still ends the parent walk, just as null does.
            writer.Write(Url ?? string.Empty);
            writer.Write(UrlFrefix ?? string.Empty);
            writer.Write(HideParentUrl);
            writer.Write(ParentEntity ?? string.Empty);
            writer.Write(ParentFKField ?? string.Empty);
            writer.Write(RetrieveResultPropertyName ?? string.Empty);
            writer.Write(SupportLimit);
            writer.Write(SupportFieldsParameter);
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);

            // Values are read in the same sequence Write emits them; any change to one method must
            // be mirrored in the other.
            Url = reader.ReadString();
            UrlFrefix = reader.ReadString();
            HideParentUrl = reader.ReadBoolean();
            ParentEntity = reader.ReadString();
            ParentFKField = reader.ReadString();
            RetrieveResultPropertyName = reader.ReadString();
            SupportLimit = reader.ReadBoolean();
            SupportFieldsParameter = reader.ReadBoolean();
        }
    }
}
