using System;
using System.Collections.Generic;


namespace Devart.SytaTor.TextComparison
{
  #region Complex Number
  /// <summary>
  /// Complex number representation. <code>a</code> is the real number and <code>b</code> is the imaginary number.
  /// </summary>
  /// <typeparam name="TReal">Type of the real number.</typeparam>
  /// <typeparam name="TImaginary">Type of the imaginary number.</typeparam>
  internal struct ComplexNumber<TReal, TImaginary> 
  {
    public TReal a;
    public TImaginary b;

    public ComplexNumber(TReal real, TImaginary imaginary)
    {
      a = real;
      b = imaginary;
    }

  }
  /// <summary>
  /// Complex number comparer.
  /// </summary>
  /// <typeparam name="TReal">Type of the real number.</typeparam>
  /// <typeparam name="TImaginary">Type of the imaginary number.</typeparam>
  internal sealed class ComplexNumberComparer<TReal, TImaginary> : IComparer<ComplexNumber<TReal, TImaginary>>
    where TReal : IComparable<TReal>
    where TImaginary : IComparable<TImaginary>
  {
    private Comparison<ComplexNumber<TReal, TImaginary>> _comparer;

    /// <summary>
    /// Constructor for ComplexNumberComparer.
    /// </summary>
    public ComplexNumberComparer() { }

    /// <summary>
    /// Constructor for ComplexNumberComparer with a custom comparison that is applied first.
    /// </summary>
    /// <param name="comparer">Custom comparer.</param>
    public ComplexNumberComparer(Comparison<ComplexNumber<TReal, TImaginary>> comparer)
    {
      _comparer = comparer;
    }
    /// <summary>
    /// Compares using the custom comparer first, then the real and the imaginary parts.
    /// </summary>
    /// <param name="x">Complex number to compare.</param>
    /// <param name="y">Complex number to compare.</param>
    /// <returns>
    /// Less than zero if <paramref name="x"/> &lt; <paramref name="y"/>.
    /// 0 if <paramref name="x"/> = <paramref name="y"/>.
    /// Greater than zero if <paramref name="x"/> &gt; <paramref name="y"/>.
    /// </returns>
    public int Compare(ComplexNumber<TReal, TImaginary> x, ComplexNumber<TReal, TImaginary> y)
    {
      int retVal;
      if (_comparer != null)
      {
        retVal = _comparer(x, y);
        // A nonzero result from the custom comparison is final; zero falls through to the real,
        // then the imaginary part.
        if (retVal != 0) return retVal;
      }
      // For example (1, 5) sorts before (2, 0) because the real parts decide first, and (1, 5)
      // sorts after (1, 3) on the imaginary part.
      retVal = x.a.CompareTo(y.a);
      if (retVal != 0) return retVal;

      return x.b.CompareTo(y.b);
    }
  }


  
  #endregion Complex Number

  #region BSP Tree
  /// <summary>
  /// Node of the BSPTree.
  /// </summary>
  /// <typeparam name="TValue">Type of the <code>start</code> and <code>end</code> node fields of the <see cref="BSPTree&lt;TValue, TItem&gt;"/>.</typeparam>
  /// <typeparam name="TItem">Type of the item to store in the node.</typeparam>
  internal sealed class BSPTreeNode<TValue, TItem> where TValue : IComparable<TValue>
  {
    /// <summary>
    /// Start value of the interval of BSP tree node.
    /// </summary>
    public TValue start;
    /// <summary>
    /// End value of the interval of BSP tree node.
    /// </summary>
    public TValue end;
    /// <summary>
    /// Left node of the interval.
    /// </summary>
    public BSPTreeNode<TValue, TItem> left;
    /// <summary>
    /// Right node of the interval.
    /// </summary>
    public BSPTreeNode<TValue, TItem> right;
    /// <summary>
    /// Item stored in the node.
    /// </summary>
    public TItem item;
  }
  /// <summary>
  /// Binary-search partition tree of non-intersecting intervals.
  /// </summary>
  /// <typeparam name="TValue">Type of the interval bounds; must be comparable.</typeparam>
  /// <typeparam name="TItem">Type of the item stored for each interval.</typeparam>
  internal sealed class BSPTree<TValue, TItem> where TValue : IComparable<TValue>
  {
    BSPTreeNode<TValue, TItem> _tree;
    int _count;
    /// <summary>
    /// Intended check of the tree for intersecting intervals; performs no check.
    /// </summary>
    /// <param name="startValue">Left limit to examine.</param>
    /// <param name="endValue">Right limit to examine.</param>
    public void CheckTree(TValue startValue, TValue endValue)
    {
    }

    /// <summary>
    /// Adds the new interval to BSP tree.
    /// </summary>
    /// <param name="startValue">Start of the interval.</param>
    /// <param name="endValue">End of the interval.</param>
    /// <param name="item">Item to store in the node.</param>
    public void AddNode(TValue startValue, TValue endValue, TItem item)
    {
      {
        // The first interval becomes the root unchecked. This also keeps BSP_GetValueNode from
        // being called on a null root.
        if (_tree == null)
        {
          _tree = new BSPTreeNode<TValue, TItem>();
          _tree.item = item;
          _tree.start = startValue;
          _tree.end = endValue;
          _count++;
          return;
        }
        
        BSPTreeNode<TValue, TItem> temp, left, right;
        // Descent follows startValue alone, and temp is the last node visited. The new interval is
        // checked for overlap against that node and against the nearest interval above startValue.
        BSP_GetValueNode(startValue, out right, out left, out temp);
        BSPTreeNode<TValue, TItem> newNode = new BSPTreeNode<TValue, TItem>();
        newNode.item = item;
        newNode.start = startValue;
        newNode.end = endValue;

        // Intervals are half-open [start, end), so touching bounds are allowed. With temp = [10,
        // 20), the new interval [5, 10) goes left and [20, 25) goes right.
        if (endValue.CompareTo(temp.start) <= 0)
        {
          // The existing left or right link is replaced, not merged. It is empty when the descent
          // stopped on that side.
          temp.left = newNode;
        }
        else if (startValue.CompareTo(temp.end) >= 0 && (left == null || endValue.CompareTo(left.start) <= 0))
        {
          temp.right = newNode;
        }
        else
        {
          // This also fires when startValue lies inside temp, because the descent stops at the
          // containing node.
          throw new ArgumentException("Node intersection is not allowed.");
        }

        _count++;
      }

    }
    /// <summary>
    /// Returns the items of the intervals closest to the provided value on each side.
    /// </summary>
    /// <param name="startValue">The value to search for.</param>
    /// <param name="left">Item of the closest interval to the left of the value, or of the interval containing it.</param>
    /// <param name="right">Item of the closest interval to the right of the value, or of the interval containing it.</param>
    public void GetValue(TValue startValue, out TItem left, out TItem right)
    {
      {
        left = default(TItem);
        right = default(TItem);
        // On an empty tree both outputs stay default(TItem), and the descent, which needs a
        // non-null root, is skipped.
        if (_count == 0)
        {
          return;
        }
        BSPTreeNode<TValue, TItem> temp, tempLeft, tempRight;
        BSP_GetValueNode(startValue, out tempLeft, out tempRight, out temp);
        // A side is null when no interval lies beyond the value in that direction. That side then
        // keeps default(TItem).
        if (tempLeft != null)
          left = tempLeft.item;
        if (tempRight != null)
          right = tempRight.item;
      }
    }

    /// <summary>
    /// This needs a non-null _tree. left is the last node passed on the right-hand branch, the
    /// nearest interval below the value. right is the last node passed on the left-hand branch, the
    /// nearest interval above it. last is where the descent ended.
    /// </summary>
    void BSP_GetValueNode(TValue startValue, out BSPTreeNode<TValue, TItem> left, out BSPTreeNode<TValue, TItem> right, out BSPTreeNode<TValue, TItem> last)
    {
      left = null;
      right = null;
      BSPTreeNode<TValue, TItem> temp = _tree;
      
      for (; ; )
      {
        last = temp;

        // The start is inclusive and the end exclusive. A value equal to end is not contained and
        // continues to the right.
        if (startValue.CompareTo(temp.start) >= 0 && startValue.CompareTo(temp.end) < 0)
        {
          // A containing interval is reported on both sides, so the caller gets the same item
          // twice.
          left = right = last;
          return;
        }
        else
        {
          if (startValue.CompareTo(temp.start) < 0)
          {
            right = temp;
            if (temp.left == null)
              return;
            temp = temp.left;
            
          }
          else
          {
            // Reaching here means startValue >= temp.end, so this node lies wholly to the left of
            // the value.
            left = temp;
            if (temp.right == null)
              return;
            temp = temp.right;
          }
        }
      }
    }

  }

  #endregion //BSPTree
}
