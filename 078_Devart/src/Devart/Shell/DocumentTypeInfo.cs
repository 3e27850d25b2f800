/*
 * Describes one document type by identifiers and text fixed at construction, a replaceable
 * document factory, and two growing lists of extensions and dialog filters. Extensions keep the
 * order they were added in, while filters are kept sorted by ascending priority as each is added.
 * Both lists are handed out only as fresh array copies, so changing a returned array leaves this
 * object unchanged.
 */
namespace Devart.Shell
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Describes a registered document type.
	/// </summary>
	internal sealed class DocumentTypeInfo
	{
		private string name;
		private string description;
		private Guid typeId;
		private Guid moduleId;
		private Guid viewId;
		private IDocumentFactory documentFactory;
		private List<DocumentExtension> extensions = new List<DocumentExtension>();
		private List<DocumentFilter> filters = new List<DocumentFilter>();

		public DocumentTypeInfo(string name, string description, Guid typeId, Guid moduleId, Guid viewId)
		{
			Name = name;
			Description = description;
			TypeId = typeId;
			ModuleId = moduleId;
			ViewId = viewId;
		}

		public string Name
		{
			get { return name; }
			private set { name = value; }
		}

		public string Description
		{
			get { return description; }
			private set { description = value; }
		}

		public Guid TypeId
		{
			get { return typeId; }
			private set { typeId = value; }
		}

		public Guid ModuleId
		{
			get { return moduleId; }
			private set { moduleId = value; }
		}

		public Guid ViewId
		{
			get { return viewId; }
			private set { viewId = value; }
		}

		public IDocumentFactory DocumentFactory
		{
			get { return documentFactory; }
			// Unlike the other properties, the factory can be replaced after construction.
			set { documentFactory = value; }
		}

		public DocumentExtension[] Extensions
		{
			get { return extensions.ToArray(); }
		}

		public DocumentFilter[] Filters
		{
			get { return filters.ToArray(); }
		}

		public void AddExtension(string extension, int priority)
		{
			extensions.Add(new DocumentExtension(extension, priority));
		}

		/// <summary>
		/// Adds a filter after all filters whose priority is not greater than its own.
		/// </summary>
		public void AddFilter(string filter, int priority, FilterUsages usage)
		{
			DocumentFilter newFilter = new DocumentFilter(filter, priority, usage);
			int index = 0;
			// The loop stops at the first filter with a higher priority, so equal priorities keep
			// the order they were added in: with priorities 1, 3, 5 and a new 3, index ends at 2,
			// giving 1, 3, 3, 5.
			while (index < filters.Count && newFilter.Priority >= Filters[index].Priority)
				index++;
			filters.Insert(index, newFilter);
		}
	}
}
