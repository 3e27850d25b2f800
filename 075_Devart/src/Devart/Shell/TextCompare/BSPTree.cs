/*
 * Stores non-overlapping half-open intervals [Start, End), each with one item, in an unbalanced
 * binary search tree whose shape follows insertion order. Insert and GetItemsAt share one
 * root-to-leaf walk, FindNodesByKey, which records the nearest intervals on each side of a key, or
 * the interval that contains it.
 */
using System; using System.Collections.Generic; using System.Text;
namespace Devart.Shell.TextCompare {
	sealed class BSPTreeNode<TValue, TItem> where TValue : IComparable< TValue > {
		public TValue Start, End;
		public BSPTreeNode<TValue, TItem> Left, Right;
		public TItem Item;
	}
	sealed class BSPTree<TValue, TItem> where TValue : IComparable< TValue > {
		private BSPTreeNode< TValue, TItem > root;
		private int itemCount;
		public void Initialize(TValue start, TValue finish) { }
		public void Insert(TValue start, TValue finish, TItem item) {
			if(root == null) {
				root = new BSPTreeNode< TValue, TItem >();
				root.Item = item;
				root.Start = start;
				root.End = finish;
				itemCount++;
				return;
			}
			BSPTreeNode< TValue, TItem > parent, startNode, finishNode;
			// The walk fills (succ, pred, item), so finishNode is the nearest interval left of
			// start, startNode the nearest right of it (both are the containing interval if start
			// falls inside one), and parent is the last node visited.
			FindNodesByKey(start, out finishNode, out startNode, out parent);
			BSPTreeNode< TValue, TItem > item2Insert = new BSPTreeNode< TValue, TItem >();
			item2Insert.Item = item;
			item2Insert.Start = start;
			item2Insert.End = finish;
			// With [10,15) at the root and [0,5) on its left, inserting [5,12) reaches the
			// right-hand test with parent [0,5) and throws, because it would run into [10,15).
			if(finish.CompareTo(parent.Start) <= 0)
				parent.Left = item2Insert;
			else if(start.CompareTo(parent.End) >= 0 && (startNode == null || finish.CompareTo(startNode.Start) <= 0))
				parent.Right = item2Insert;
			else throw new ArgumentException("Node intersection is not allowed.");
			itemCount++;
		}
		public void GetItemsAt(TValue key, out TItem predItem, out TItem succItem) {
			predItem = default(TItem);
			succItem = default(TItem);
			if(itemCount == 0) return;
			BSPTreeNode< TValue, TItem > pred, succ, item2Find;
			// The walk's succ lies before key, so it becomes predItem; with [0,5) and [10,15)
			// stored, key 7 gives [0,5) and [10,15), and key 3 gives [0,5) twice.
			FindNodesByKey(key, out succ, out pred, out item2Find);
			if(succ != null)
				predItem = succ.Item;
			if(pred != null)
				succItem = pred.Item;
		}
		void FindNodesByKey(TValue key, out BSPTreeNode< TValue, TItem > succ,
				   out BSPTreeNode< TValue, TItem > pred, out BSPTreeNode< TValue, TItem > item) {
			succ = null;
			pred = null;
			BSPTreeNode< TValue, TItem > node = root;
			while(true) {
				item = node;
				if(key.CompareTo(node.Start) >= 0 && key.CompareTo(node.End) < 0) {
					succ = pred = item;
					break;
				}
				if(key.CompareTo(node.Start) < 0) {
					pred = node;
					if(node.Left == null) break;
					node = node.Left;
				} else {
					succ = node;
					if(node.Right == null) break;
					node = node.Right;
				}
			}
		}
	}
}
