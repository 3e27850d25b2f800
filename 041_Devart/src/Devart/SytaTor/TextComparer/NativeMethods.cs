/*
 * Declares the native route functions and exposes wrappers that first call EnsureLoaded. This
 * makes sure the architecture-specific library is loaded into the process before the runtime binds
 * the import by its file name. Pointer arguments go straight to native code, so the caller must
 * keep the buffers pinned and sized for targetLexemCount entries for the whole call.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.SytaTor.TextComparer
{
  internal static partial class NativeMethods
  {
    [DllImport(NativeLibraryName, EntryPoint = "GetSimpleRouteNative", ExactSpelling = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetSimpleRouteNativeImport(
      int itemLexem,
      IntPtr pLexemValuesPrev,
      IntPtr pDistancesPrev,
      IntPtr pDistancesCur,
      int targetLexemCount,
      IntPtr pSimilarPercentsCur);

    [DllImport(NativeLibraryName, EntryPoint = "GetSimilarRouteNative", ExactSpelling = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetSimilarRouteNativeImport(
      IntPtr pRoute,
      IntPtr pLexemValuesPrev,
      IntPtr pDistancesPrev,
      IntPtr pDistancesCur,
      int targetLexemCount,
      int itemIndex,
      IntPtr pSimilarPercents);

    /// <summary>
    /// Called once per source row by LexemsPatchAlgorithmNative. It receives the current source
    /// hash, the target hashes, the previous and current distance buffers, and the route row to
    /// fill.
    /// </summary>
    public static int GetSimpleRouteNative(
      int itemLexem,
      IntPtr pLexemValuesPrev,
      IntPtr pDistancesPrev,
      IntPtr pDistancesCur,
      int targetLexemCount,
      IntPtr pSimilarPercentsCur)
    {
      EnsureLoaded();
      return GetSimpleRouteNativeImport(itemLexem, pLexemValuesPrev, pDistancesPrev, pDistancesCur, targetLexemCount, pSimilarPercentsCur);
    }

    /// <summary>
    /// Same loading step as the simple route, followed by the similar-route native entry point.
    /// </summary>
    public static int GetSimilarRouteNative(
      IntPtr pRoute,
      IntPtr pLexemValuesPrev,
      IntPtr pDistancesPrev,
      IntPtr pDistancesCur,
      int targetLexemCount,
      int itemIndex,
      IntPtr pSimilarPercents)
    {
      EnsureLoaded();
      return GetSimilarRouteNativeImport(pRoute, pLexemValuesPrev, pDistancesPrev, pDistancesCur, targetLexemCount, itemIndex, pSimilarPercents);
    }
  }
}
