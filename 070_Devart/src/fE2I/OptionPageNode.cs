/*
 * Builds a tree of option pages. AddChild keeps each node's children ordered: pages with a
 * non-negative position come first, in ascending position, and pages with a negative position
 * follow, sorted by display name. Save writes a node's fields, then its child count, then each
 * child recursively, depth first. Load reads the same layout back and restores the Parent links.
 * CreatePage builds the page from its stored class name and package id, and only when both a page
 * id and a class name are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using Devart.Shell ;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;


namespace fE2I
{
	/// <summary>Element of option pages structure.</summary>
	[DebuggerDisplay(("Page:{PageId}; Display:{DisplayName}"))]
	internal sealed class OptionPageNode
	{
		private readonly Guid packageId;
		private readonly string className;
		private readonly string pageId;
		private readonly string displayName;
		/// <summary>
		/// A negative value marks an unpositioned page, which sorts by display name after every
		/// positioned sibling.
		/// </summary>
		private readonly int position;
		private readonly List<OptionPageNode> children;
		/// <summary>
		/// Not set by the constructor; AddChild and Load assign it when the node is attached.
		/// </summary>
		private OptionPageNode parent;

		public OptionPageNode(Guid packageId, string pageId, string className, string displayName, int page)
		{
			this.packageId = packageId;
			this.className = className;
			this.pageId = pageId;
			this.displayName = displayName;
			this.position = page;
			this.children = new List<OptionPageNode>();
		}

		public string PageId
		{
			get
			{
				return this.pageId;
			}
		}

		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
		}

		public int Position
		{
			get
			{
				return this.position;
			}
		}

		public List<OptionPageNode> Children
		{
			get
			{
				return this.children;
			}
		}
		
		public OptionPageNode Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				this.parent = value;
			}
		}


		/// <summary>
		/// Finds the insertion index by a linear scan, so equal keys insert after existing ones.
		/// Example: children with positions [0, 2, -1 "B"]. Adding position 2 passes 0 and 2 and
		/// stops at the -1 entry, giving index 2. Adding -1 "A" skips both positioned entries, then
		/// stops before "B" because "A" compares lower, also giving index 2.
		/// </summary>
		public void AddChild(OptionPageNode page)
		{
			int index = 0;
			if (page.Position < 0)
			{
				while (index < this.Children.Count)
				{
					OptionPageNode subpage = this.Children[index];
					// An unpositioned page steps over every positioned child, wherever that child
					// sits in the list.
					if (subpage.Position >= 0)
					{
						++index;
					}
					else
					{
						// string.Compare here is culture-sensitive; a page whose name equals an
						// existing one goes after it.
						if (string.Compare(page.DisplayName, subpage.DisplayName) >= 0)
							++index;
						else
							break;
					}
				}
			}
			else
			{
				// Stops at the first unpositioned child, so a positioned page never lands after
				// one.
				while (index < this.Children.Count && (this.Children[index].Position > -1 && page.Position >= this.Children[index].Position))
					++index;
			}
			this.Children.Insert(index, page);
			page.Parent = this;
		}

		///<summary> Returns true if page has both an identifier and a class name </summary>
		public bool CanCreatePage
		{
			get
			{
				if (string.IsNullOrEmpty(this.PageId))
					return false;
				return !string.IsNullOrEmpty(this.className);
			}
		}

		public IOptionPage CreatePage()
		{
			if (!this.CanCreatePage)
				return null;
			return MiscUtils.CreateInstanceWithContainer<IOptionPage>(this.className, packageId);
		}

		/// <summary>
		/// The write order here must match the read order in Load exactly, field by field, or
		/// loading will misread the stream.
		/// </summary>
		public void Save(Stream stream)
		{
			StreamHelper.WriteString(stream, this.PageId);
			StreamHelper.WriteString(stream, this.DisplayName);
			StreamHelper.WriteString(stream, this.className);
			StreamHelper.WriteInt(stream, this.Position);
			// The Guid is stored as its string form; Load parses it back with the Guid string
			// constructor.
			StreamHelper.WriteString(stream, this.packageId.ToString());
			StreamHelper.WriteInt(stream, this.Children.Count);
			foreach (OptionPageNode child in this.Children)
				child.Save(stream);
		}

		public static OptionPageNode Load(Stream stream)
		{
			string pageId = StreamHelper.ReadString(stream);
			string displayName = StreamHelper.ReadString(stream);
			string className = StreamHelper.ReadString(stream);
			int position = StreamHelper.ReadInt(stream);
			// The Guid is read after the position but is the constructor's first argument.
			OptionPageNode page = new OptionPageNode(new Guid(StreamHelper.ReadString(stream)), pageId, className, displayName, position);
			int childCount = StreamHelper.ReadInt(stream);
			// Children are appended in stored order without going through AddChild, so the saved
			// order is kept and not re-sorted.
			for (int index = 0; index < childCount; ++index)
			{
				OptionPageNode child = OptionPageNode.Load(stream);
				child.Parent = page;
				page.Children.Add(child);
			}
			return page;
		}
	}
}
