/*
 * Persists and restores the categories of every database provider through one shared XML-backed
 * object storage. Saving hands that storage to each provider whose container registers a category
 * provider that is also storable. Loading matches each top-level child name in the XML to a
 * provider DisplayName and lets that provider load. It then re-adds any category the provider held
 * before loading that can no longer be found by Id, renaming a clashing loaded category first.
 */
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;
using System;
using System.Collections.Generic;
using System.Xml;

static class CategoryStorage
{
    public static void SaveCategories(XmlTextWriter writer)
    {
        IObjectStorage treeStorage = new XmlStorageGeneral(null, writer);
        IDatabaseProviderService dataProviderService = ServiceManager.GetService<IDatabaseProviderService>();

        if (dataProviderService == null)
            return;

        foreach (IDatabaseProvider provider in dataProviderService)
        {
            IIocContainer container = ServiceManager.GetContainer(provider.Guid);

            if (((IIocContainerBuilder)container).IsRegistered<ICategoryProvider>())
            {
                IStorableObject storable = ServiceManager.GetContainer(provider.Guid).Resolve<ICategoryProvider>() as IStorableObject;
                if (storable != null)
                    storable.Save(treeStorage, true);
            }
        }
    }

    public static void LoadCategories(XmlTextReader reader)
    {
        IObjectStorage treeStorage = new XmlStorageGeneral(reader, null);
        string[] keys = treeStorage.GetChildrenNames();

        // A null or empty child list means nothing was saved, so every provider is left untouched.
        if (keys == null || keys.Length < 1)
            return;

        IDatabaseProviderService dataProviderService = ServiceManager.GetService<IDatabaseProviderService>();
        foreach (string key in keys)
        {
            foreach (IDatabaseProvider provider in dataProviderService)
            {
                if (provider.DisplayName == key)
                {
                    IIocContainer container = ServiceManager.GetContainer(provider.Guid);
                    if (((IIocContainerBuilder)container).IsRegistered<ICategoryProvider>())
                    {
                        ICategoryProvider prov = container.Resolve<ICategoryProvider>();

                        // Obtained before Load so that the categories the provider held beforehand
                        // can be checked once the saved ones are in.
                        IEnumerable<ICategory> allCategories = prov.GetCategories();

                        IStorableObject storable = ServiceManager.GetContainer(provider.Guid).Resolve<ICategoryProvider>() as IStorableObject;
                        if (storable != null)
                            storable.Load(treeStorage);

                        foreach (ICategory cat in allCategories)
                        {
                            // A category whose Id survived loading is kept as is; only missing
                            // ones are added back.
                            if (prov.GetCategory(cat.Id) == null)
                            {
                                // If a loaded category already uses the missing one's name, the
                                // loaded one is renamed and updated so that the re-added category
                                // keeps its own name.
                                ICategory dup = Contains(prov.GetCategories(), cat.Name);
                                if (dup != null)
                                {
                                    ICategory newCategory = AddOrUpdateWithNewName(dup, prov.GetCategories());
                                    prov.Update(newCategory.Id, newCategory);
                                }
                                prov.Add(cat);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Recursively appends _n to the fixed base name until no category in allCats has that name,
    /// keeping Id, Shape and Color. The first call checks newCat's own name, so a category taken
    /// from allCats always gets a suffix: with Work and Work_1 present, Work is tried, then Work_1,
    /// and Work_2 is returned.
    /// </summary>
    private static ICategory AddOrUpdateWithNewName(ICategory newCat, IEnumerable<ICategory> allCats, string baseName = null, int n = 1)
    {
        if (string.IsNullOrEmpty(baseName))
            baseName = newCat.Name;

        if (Contains(allCats, newCat.Name) != null)
            return AddOrUpdateWithNewName(new Category(newCat.Id, string.Format("{0}_{1}", baseName, n), newCat.Shape, newCat.Color), allCats, baseName, n + 1);

        return newCat;
    }

    /// <summary>
    /// Linear scan that returns the first category whose name equals newName exactly (ordinal,
    /// case-sensitive), or null.
    /// </summary>
    private static ICategory Contains(IEnumerable<ICategory> allCats, string newName)
    {
        foreach (ICategory cat in allCats)
            if (cat.Name == newName)
                return cat;

        return null;
    }
}
