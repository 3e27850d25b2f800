using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents single types tree node. Contains flags of child types.
	/// </summary>
	[DebuggerDisplay("{Type} -> {ChildrenMask}")]
	public class TypesTreeNode : IEnumerable<TypesTreeNode> {

		List<TypesTreeNode> children;

		/// <summary>
		/// Initializes an instance of class TypesTreeNode.
		/// </summary>
		/// <param name="type">Type for the node.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TypesTreeNode(DbObjectType type) {
			Type = type;
			ChildrenMask = DbObjectType.Unknown;
		}

		/// <summary>
		/// Type for the node.
		/// </summary>
		public DbObjectType Type {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		/// <summary>
		/// Mask for the types of children for the node.
		/// </summary>
		public DbObjectType ChildrenMask {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		/// <summary>
		/// Parent of the node.
		/// </summary>
		public TypesTreeNode Parent {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		/// <summary>
		/// Adds child type.
		/// </summary>
		/// <param name="type">Child type to be added.</param>
		/// <returns>Added child node.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TypesTreeNode Add(DbObjectType type) {
			if (children == null) {
				children = new List<TypesTreeNode>();
			}
			// SingleOrDefault throws if two children share a type; Add keeps types unique, which
			// keeps that from happening.
			TypesTreeNode result = children.SingleOrDefault(node => node.Type == type);
			if (result == null) {
				result = new TypesTreeNode(type) { Parent = this };
				children.Add(result);
				// The mask gathers the flags of all direct children so callers can test allowed
				// child types without enumerating.
				ChildrenMask |= type;
			}
			return result;
		}

		/// <summary>
		/// Adds child types tree node.
		/// </summary>
		/// <param name="node">Child types tree node to be added.</param>
		/// <returns>Added child node.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TypesTreeNode Add(TypesTreeNode node) {
			if (children == null) {
				children = new List<TypesTreeNode>();
			}
			// A node whose type already exists is merged into the existing child, and the passed
			// node itself is not attached.
			TypesTreeNode result = children.SingleOrDefault(candidate => candidate.Type == node.Type);
			if (result == null) {
				// The given instance is attached and its Parent is set to this node.
				result = node;
				result.Parent = this;
				children.Add(result);
				ChildrenMask |= node.Type;
			} else {
				// merge into the existing node: add all children
				foreach (TypesTreeNode child in node) {
					result.Add(child);
				}
			}
			return result;
		}

		/// <summary>
		/// Makes a deep copy of the node (and its children too).
		/// </summary>
		/// <returns>A copy of the TypesTreeNode.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TypesTreeNode GetDeepCopy() {
			TypesTreeNode result = new TypesTreeNode(Type);
			foreach (TypesTreeNode child in this) {
				// Copies go through Add, so the copied children and the ChildrenMask are rebuilt
				// in the copy.
				result.Add(child.GetDeepCopy());
			}
			return result;
		} // GetDeepCopy

		/// <summary>
		/// Gets enumerator for node children.
		/// </summary>
		/// <returns>Enumerator for node children.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerator<TypesTreeNode> GetEnumerator() {
			// A node without children yields an empty enumerator; the list is created only on the
			// first Add.
			return children != null ? children.GetEnumerator() : CollectionUtils.GetEmptyEnumerator<TypesTreeNode>();
		}

		/// <summary>
		/// Gets enumerator for node children.
		/// </summary>
		/// <returns>Enumerator for node children.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	} // TypesTreeNode class definition
} // Devart.SytaTor.ZalbeLia namespace
