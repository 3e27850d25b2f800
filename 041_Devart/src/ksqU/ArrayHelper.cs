/*
 * Moves a block of array elements to insert or remove slots, after clamping the positions to
 * count. It returns true only when the array was resized.
 */
namespace ksqU
{
  using System;

  #region class ArrayHelper

  /// <summary>
  /// The ArrayHelper class.
  /// </summary>
  internal static class ArrayHelper
  {
    #region methods

    public static bool Empty<T>(int count, bool fill, ref T[] array, ref int index, ref int tail, out int start, out T next)
    {
      start = 0;
      next = default(T);
      if (count != 0 && tail != 0)
      {
        // Alignment to the head of the array.
        int nextToHead = index - tail;
        // If tail is larger than index, index is raised so the source position starts at 0.
        if (nextToHead < 0)
        {
          index -= nextToHead;
          nextToHead = 0;
        }

        // Align to the tail of the array.
        if (index >= count + tail)
          index = count + tail - 1;
        if (index < 0)
          index = 0;
        if (nextToHead >= count)
          nextToHead = count - 1;
        if (nextToHead < 0)
          nextToHead = 0;

        // For example, with count 5, index 1 and tail -2, nextToHead is 3, tail stays -2 and start
        // is 1.
        tail = index - nextToHead;
        start = Math.Min(index, nextToHead);

        if (array != null && tail != 0)
        {
          next = array[start];
          T current = default(T);
          if (fill && start >= 0 && start < array.Length)
            current = array[start];

          if (tail < 0)
          {
            // Shifts the elements from nextToHead left to index, then shrinks the array. In the
            // example, elements 1 and 2 are removed.
            Array.Copy(array, nextToHead, array, index, array.Length - nextToHead);
            Array.Resize(ref array, array.Length + tail);
          }
          else
          {
            int imax = array.Length;
            Array.Resize(ref array, imax + tail);
            Array.Copy(array, nextToHead, array, index, imax - nextToHead);
            // The slots between the kept element at nextToHead and index get a copy of
            // array[start] when fill is set, or default(T) when it is not.
            for (int i = nextToHead + 1; i < index; i++)
              array[i] = current;
          }
          return true;
        }
      }
      return false;
    }

    #endregion
  }

  #endregion class ArrayHelper
}
