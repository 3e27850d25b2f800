/*
 * Builds and caches a two-level tree of categories and document entries for the new-item form.
 * EnsureLoaded asks the MEF service for document factory exports and reads their item and category
 * attributes. It creates one root node per distinct category name and description, then attaches
 * each enabled item under the root whose Id matches the item's category. SaveToCache rebuilds that
 * tree and writes it as counts, strings and ints, and LoadFromCache reads the same sequence back
 * into m_rootNodes, so the two methods must keep their field order in step. Items exposes the root
 * list.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.Shell.Common;

#endregion

namespace Devart.Shell.NewItemForm
{
	internal class NewItemFormService : IService, ICacheable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DiscardLoadedData()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Load()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadFromCache(Stream stream)
		{
			// Clearing first makes a load replace any tree already built or loaded instead of
			// appending to it.
			m_rootNodes.Clear();
			// The layout per root is name, description, order and child count, followed by the ten
			// fields of each child; a child count of 0 gives a root with no children.
			int rootNodeCount = StreamHelper.ReadInt(stream);
			for(var nodeIndex = 0; nodeIndex < rootNodeCount; nodeIndex++)
			{
				var node = new Node
					{
						Name = StreamHelper.ReadString(stream), 
						Description = StreamHelper.ReadString(stream),
						Order = StreamHelper.ReadInt(stream)
					};
				m_rootNodes.Add(node);
				int childNodeCount = StreamHelper.ReadInt(stream);
				for(int childNodeIndex = 0; childNodeIndex < childNodeCount; childNodeIndex++)
				{
					// The read order here must match the writes in SaveToCache field for field;
					// the factory id is stored in its string form and parsed back by the Guid
					// constructor.
					var child = new DocumentNode
						{
							FactoryId = new Guid(StreamHelper.ReadString(stream)), 
							Name = StreamHelper.ReadString(stream),
							Description = StreamHelper.ReadString(stream),
							Order = StreamHelper.ReadInt(stream), 
							IconLarge = StreamHelper.ReadString(stream),
							IconSmall = StreamHelper.ReadString(stream), 
							InitialView = StreamHelper.ReadString(stream), 
							Pattern = StreamHelper.ReadString(stream),
							Extension = StreamHelper.ReadString(stream), 
							ResourceAssembly = StreamHelper.ReadString(stream)
						};
					node.Items.Add(child);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveToCache(Stream stream)
		{
			// EnsureLoaded only appends, so the tree is cleared first to keep it from duplicating
			// roots or items left from earlier calls.
			m_rootNodes.Clear();
			EnsureLoaded();
			StreamHelper.WriteInt(stream, m_rootNodes.Count);
			foreach(var node in m_rootNodes)
			{
				StreamHelper.WriteString(stream, node.Name);
				StreamHelper.WriteString(stream, node.Description);
				StreamHelper.WriteInt(stream, node.Order);
				StreamHelper.WriteInt(stream, node.Items.Count);
				// The cast works for children added by EnsureLoaded and LoadFromCache, since both
				// add DocumentNode instances.
				foreach(DocumentNode child in node.Items)
				{
					StreamHelper.WriteString(stream, child.FactoryId.ToString());
					StreamHelper.WriteString(stream, child.Name);
					StreamHelper.WriteString(stream, child.Description);
					StreamHelper.WriteInt(stream, child.Order);
					StreamHelper.WriteString(stream, child.IconLarge);
					StreamHelper.WriteString(stream, child.IconSmall);
					StreamHelper.WriteString(stream, child.InitialView);
					StreamHelper.WriteString(stream, child.Pattern);
					StreamHelper.WriteString(stream, child.Extension);
					StreamHelper.WriteString(stream, child.ResourceAssembly);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unload()
		{
		}

		/// <summary>
		/// Root category nodes shared by the load, cache and Items members; each root holds its
		/// document entries in its own Items list.
		/// </summary>
		private readonly List<Node> m_rootNodes = new List<Node>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnsureLoaded()
		{
			IEnumerable<IExportDefinition> types = ServiceManager.GetService<IMefService>().GetExports<IDocumentFactory>();
			Type itemAttributeType = typeof(NewFileDialogItemAttribute);
			Type categoryAttributeType = typeof(NewFileDialogCategoryAttribute);
			foreach(IExportDefinition type in types)
			{
				Type documentFactoryType = Type.GetType(type.Type);
				object[] itemAttributes = documentFactoryType.GetCustomAttributes(itemAttributeType, false);
				// Factories without an item attribute are skipped, but a factory that has items
				// must also declare at least one category, or initialization stops with an
				// exception.
				if(itemAttributes != null && itemAttributes.Length > 0)
				{
					object[] categoryAttributes = documentFactoryType.GetCustomAttributes(categoryAttributeType, false);
					if(categoryAttributes == null || categoryAttributes.Length == 0)
					{
						throw new NewItemFormInitializtionException("Item category was not specified.");
					}
					foreach(NewFileDialogCategoryAttribute category in categoryAttributes)
					{
						string description = StringResourceAttribute.GetValue(category.Resource, category.Description);
						string name = StringResourceAttribute.GetValue(category.Resource, category.Name);
						// Categories are merged by localized name and description, so two
						// factories that declare the same category share one root, which keeps the
						// Id and Order of the first declaration seen.
						Node node = m_rootNodes.FirstOrDefault(n => n.Name == name && n.Description == description);
						if(node == null)
						{
							node = new Node
								{
									Id = category.Id,
									Name = name,
									Description = description,
									Order = category.Order
								};
							m_rootNodes.Add(node);
						}
					}
					foreach(NewFileDialogItemAttribute itemAttribute in itemAttributes)
					{
						// An item with no feature is always added; otherwise it is added only when
						// the feature service reports that feature as available.
						if(String.IsNullOrEmpty(itemAttribute.Feature) || ServiceManager.Features.IsAvailable(itemAttribute.Feature))
						{
							// Name and description are resolved through the item's resource, and
							// the resource assembly's full name is stored alongside them.
							var documentNode = new DocumentNode
								{
									FactoryId = documentFactoryType.GUID, 
									Name = StringResourceAttribute.GetValue(itemAttribute.Resource, itemAttribute.Name),
									Description = StringResourceAttribute.GetValue(itemAttribute.Resource, itemAttribute.Description),
									Order = itemAttribute.Order, 
									IconLarge = itemAttribute.IconLarge,
									IconSmall = itemAttribute.IconSmall, 
									InitialView = itemAttribute.InitialView,
									Extension = itemAttribute.ExtensionPattern,
									ResourceAssembly = itemAttribute.Resource.Assembly.FullName,
									Pattern = itemAttribute.NamePatternResource == null ? itemAttribute.NamePattern : StringResourceAttribute.GetValue(itemAttribute.NamePatternResource, itemAttribute.NamePattern)
								};
							// Items are placed by category Id, not by name, so each one goes under
							// the first root whose Id equals the item's category.
							m_rootNodes.FirstOrDefault(n => n.Id == itemAttribute.Category).Items.Add(documentNode);
						}
					}		
				}
			}
		}

		/// <summary>
		/// Returns the live list rather than a copy, so a later load or save that clears and
		/// refills it changes what callers see.
		/// </summary>
		public IEnumerable<Node> Items { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_rootNodes; } }
	}
}
