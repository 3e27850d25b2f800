using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// Image ids of object types and of their folders in the shell's image repository. The image strip that held them was
  /// not shipped, so each type name gets an id of the studio's own on first use, the same one after (names compared without case).
  /// </summary>
  public static partial class SytaTorUtils
  {
    private const int FirstTypeImageId = 3800;
    private static readonly Dictionary<string, int> typeImageIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    /// <summary>The image id of an object type ("Table").</summary>
    public static int GetImageByType(string objectType)
    {
      lock (typeImageIds)
      {
        int id;
        if (!typeImageIds.TryGetValue(objectType ?? string.Empty, out id))
        {
          id = FirstTypeImageId + typeImageIds.Count;
          typeImageIds.Add(objectType ?? string.Empty, id);
        }
        return id;
      }
    }

    /// <summary>The image id of a folder of objects ("TableFolder").</summary>
    public static int GetImageByTypeCollection(string folderType)
    {
      return GetImageByType(folderType);
    }
  }
}
