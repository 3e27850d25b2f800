using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A declaration of the repository: a name of a kind, with its image, place and owner, and named properties.
    /// </summary>
    public class Declaration : IDeclaration, ICompletionItem, IFilterableItem
    {
        private DeclarationProperties properties = new DeclarationProperties();

        public Declaration(string name, BitSet type, ImageResource image, ILocation location)
        {
            Name = name;
            Type = type ?? DeclarationType.None;
            Image = image;
            Location = location;
            ApplicableForCompletion = true;
        }

        public string Name { get; protected set; }

        public BitSet Type { get; protected internal set; }

        public ImageResource Image { get; set; }

        public ILocation Location { get; protected set; }

        public IDeclaration Parent { get; set; }

        public virtual string Description { get; set; }

        public virtual string Details { get; set; }

        public int Priority { get; set; }

        public bool ApplicableForCompletion { get; set; }

        public string CompletionAlias { get; set; }

        /// <summary>The parts of the text that a typed prefix is matched against, or null for the name.</summary>
        public string[] FilterParts { get; set; }

        public virtual bool CanSelectAsBestMatch
        {
            get { return true; }
        }

        public virtual string Text
        {
            get { return Name; }
        }

        public ImageResource Overlay { get; set; }

        public CompletionTextOptions Options { get; set; }

        public bool IsFormattingAllowed
        {
            get { return (Options & CompletionTextOptions.NonFormatting) == 0; }
        }

        public bool IsCodeItem
        {
            get { return false; }
        }

        public IDeclarationProperties Properties
        {
            get { return properties; }
        }

        public T GetProperty<T>(string name)
        {
            return properties.GetProperty<T>(name);
        }

        public void SetProperty(string name, object value)
        {
            properties.SetProperty(name, value);
        }

        public bool CheckPropertyStatus(string name, PropertyStatus status)
        {
            return properties.GetPropertyStatus(name) == status;
        }

        public List<string> GetFullName(IDefaultNameMap map)
        {
            List<string> names = new List<string>();
            for (IDeclaration d = this; d != null; d = d.Parent)
                if (d.Name != null)
                    names.Insert(0, d.Name);
            // Leading owners that are the current defaults (the current database...) need not be written.
            IDeclaration owner = Root;
            while (map != null && names.Count > 1 && owner != this && owner.Name == map.GetCurrentOwner(owner.Type))
            {
                names.RemoveAt(0);
                owner = ChildOf(owner);
            }
            return names;
        }

        private IDeclaration Root
        {
            get
            {
                IDeclaration d = this;
                while (d.Parent != null)
                    d = d.Parent;
                return d;
            }
        }

        private IDeclaration ChildOf(IDeclaration owner)
        {
            IDeclaration d = this;
            while (d.Parent != owner)
                d = d.Parent;
            return d;
        }

        public virtual void CopyMembers(IDeclaration source)
        {
        }

        public DeclarationUpdateInfo GetUpdateInfo(DeclarationUpdateReason reason, BitSet mask)
        {
            return new DeclarationUpdateInfo(this, reason, DeclarationUpdateType.Members, mask);
        }

        public virtual object Clone()
        {
            Declaration clone = (Declaration)MemberwiseClone();
            clone.CloneFrom(this);
            return clone;
        }

        /// <summary>Called on a memberwise copy: gives it its own properties.</summary>
        protected virtual void CloneFrom(Declaration source)
        {
            properties = source.properties.Clone();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
