/*
 * Shifts array elements after a run of items is inserted or removed, so that the item once at
 * newPosition - deltaCount ends up at newPosition. Modify clamps both positions to the old and new
 * ranges and writes the corrected newPosition and deltaCount back. It then copies the tail and
 * resizes, returning true only when the array changed. A shrink drops the items between the two
 * positions.
 */
using System;

internal static class ArrayShifter
{
  public static bool Modify<T>(int oldCount, bool copyValuesOnExpand, ref T[] values, ref int newPosition, ref int deltaCount, out int firstPosition, out T firstValue)
  {
    firstPosition = 0;
    firstValue = default(T);
    if (oldCount == 0 || deltaCount == 0)
      return false;

    // Example: newPosition 3 and deltaCount 2 give oldPosition 1; after resizing, the tail from
    // index 1 moves to 3 and index 2 gets fillValue.
    int oldPosition = newPosition - deltaCount;
    if (oldPosition < 0)
    {
      newPosition -= oldPosition;
      oldPosition = 0;
    }
    if (newPosition >= oldCount + deltaCount)
      newPosition = oldCount + deltaCount - 1;
    if (newPosition < 0)
      newPosition = 0;
    if (oldPosition >= oldCount)
      oldPosition = oldCount - 1;
    if (oldPosition < 0)
      oldPosition = 0;

    deltaCount = newPosition - oldPosition;
    firstPosition = Math.Min(newPosition, oldPosition);
    if (values == null || deltaCount == 0)
      return false;

    firstValue = values[firstPosition];
    T fillValue = default(T);
    if (copyValuesOnExpand && firstPosition >= 0 && firstPosition < values.Length)
      fillValue = values[firstPosition];

    if (deltaCount < 0)
    {
      Array.Copy(values, oldPosition, values, newPosition, values.Length - oldPosition);
      Array.Resize(ref values, values.Length + deltaCount);
    }
    else
    {
      int length = values.Length;
      Array.Resize(ref values, length + deltaCount);
      Array.Copy(values, oldPosition, values, newPosition, length - oldPosition);
      for (int i = oldPosition + 1; i < newPosition; i++)
        values[i] = fillValue;
    }
    return true;
  }
}
