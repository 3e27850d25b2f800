using System;
using System.Collections.Generic;
using Devart.Shell;
using FilterSettings;
using NamedIndexing;

namespace DocumentManagement
{
	/// <summary>
	/// A document factory as the add-in's document service (DocumentCollection) registers it: its
	/// ids and names, the extensions it opens (with their priority), its dialog filters and the
	/// factory itself once it is created.
	/// </summary>
	internal sealed class FactoryInfo
	{
		private readonly Guid id;
		private readonly string displayName;
		private IDocumentFactory factory;
		private readonly List<NamedIndex> extensions = new List<NamedIndex>();
		private readonly List<FilterSetting> filters = new List<FilterSetting>();

		public FactoryInfo(string name, string displayName, Guid id, Guid moduleId, Guid mainModuleId)
		{
			this.Name = name;
			this.displayName = displayName;
			this.id = id;
			this.ModuleId = moduleId;
			this.MainModuleId = mainModuleId;
		}

		public string Name { get; private set; }

		public Guid ModuleId { get; private set; }

		public Guid MainModuleId { get; private set; }

		public NamedIndex[] Extensions
		{
			get { return extensions.ToArray(); }
		}

		public FilterSetting[] Filters
		{
			get { return filters.ToArray(); }
		}

		public Guid GetId()
		{
			return id;
		}

		public string GetDisplayName()
		{
			return displayName;
		}

		public IDocumentFactory GetFactory()
		{
			return factory;
		}

		public void SetFactory(IDocumentFactory value)
		{
			factory = value;
		}

		public void AddExtension(string extension, int priority)
		{
			extensions.Add(new NamedIndex(extension, priority));
		}

		public void AddFilter(string filter, int displayPosition, FilterUsages usage)
		{
			filters.Add(new FilterSetting(filter, displayPosition, usage));
		}
	}
}
