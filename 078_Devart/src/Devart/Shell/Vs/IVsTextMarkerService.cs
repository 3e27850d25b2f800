using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
    /// <summary>
    /// Marker ids are plain integers. Obtain them through these methods rather than hard-coding
    /// numbers, and keep the Guid fixed.
    /// </summary>
    [Guid("B544DA4B-A90C-4fbf-A4A7-270666583598")]
    public interface IVsTextMarkerService {
        //
        // Summary:
        //     Convert TextMarkerType to internal.
        //
        // Parameters:
        //   type:
        //     The marker's type.
        //
        // Returns:
        //     Id assoсiated with custom type.
        int ConvertMarkerTypeToID(TextMarkerType type);
        //
        // Summary:
        //     Return ids of all registered markers.
        //
        // Returns:
        //     Id's of all registered markers.
        int[] GetCustomMarkersIDs();
    }
}
