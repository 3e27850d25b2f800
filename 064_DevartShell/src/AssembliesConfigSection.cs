/*
 * Maps a custom configuration section onto typed classes. The section exposes one collection, read
 * from an "assemblies" element whose "assembly" entries each become an AssemblyConfigElement keyed
 * by its required "name" attribute. The configuration system builds entries through
 * CreateNewElement and indexes them through GetElementKey, so both must match the element type.
 */
using System.Configuration;
using System.Runtime.CompilerServices;


namespace Devart.Shell
{
    public class AssembliesConfigSection : ConfigurationSection
    {
        /// <summary>
        /// AddItemName makes each entry's tag "assembly" instead of the default "add". The getter
        /// reads through the same "assemblies" key, so renaming one without the other breaks the
        /// lookup.
        /// </summary>
        [ConfigurationCollection(typeof(AssemblyConfigElementCollection), AddItemName = "assembly")]
        [ConfigurationProperty("assemblies", IsDefaultCollection = false)]
        public AssemblyConfigElementCollection Assemblies
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (AssemblyConfigElementCollection)this["assemblies"]; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssembliesConfigSection()
            : base()
        {
        }
    }

    public class AssemblyConfigElement : ConfigurationElement
    {
        /// <summary>
        /// IsKey makes Name the identity of an entry in the collection, and IsRequired makes
        /// loading fail when an entry omits it.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["name"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["name"] = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblyConfigElement()
            : base()
        {
        }
    }

    public class AssemblyConfigElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            // AddRemoveClearMap makes the collection accept remove and clear tags alongside the
            // add item, with remove matched on the Name key.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
        }

        public AssemblyConfigElement this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (AssemblyConfigElement)BaseGet(index);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The setter first removes the entry already at that index, so the new element
                // takes its position instead of pushing it down.
                if (BaseGet(index) != null)
                    BaseRemoveAt(index);

                BaseAdd(index, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ConfigurationElement CreateNewElement()
        {
            return new AssemblyConfigElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((AssemblyConfigElement)element).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblyConfigElementCollection()
            : base()
        {
        }
    }
}
