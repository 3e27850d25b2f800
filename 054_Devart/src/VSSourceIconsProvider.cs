/*
 * Supplies five custom Visual Studio text marker types and their colors. The constructor asks the
 * text manager for the marker type Id registered under each fixed Guid. It records one
 * MarkerTypeInfo per type in a list, whose order gives the colorable item indexes, and in a map
 * keyed by Guid for GetTextMarkerType. Each MarkerTypeInfo answers the editor's style queries: a
 * bordered visual, black-on-white defaults, priority 10, a display name taken from the marker enum
 * name, and per-type foreground and background colors as COLORREF values.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.Shell;

/// <summary>
/// The Guid attribute fixes the COM class identity of this provider.
/// </summary>
[Guid("B544DA4B-A90C-4FBF-A4A7-270666583598")]
class TextMarkerProvider : IVsTextMarkerTypeProvider, IVsProvideColorableItems, IVsTextMarkerService
{
    List<MarkerTypeInfo> types;
    System.Collections.Specialized.ListDictionary typemap;
    IVsTextManager textManager;

    public TextMarkerProvider(Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider)
    {
        // Must be set before the Add calls below, which query it for each registered Id.
        textManager = VsServiceProvider.GetService(provider, typeof(SVsTextManager)) as IVsTextManager;
        types = new List<MarkerTypeInfo>();
        typemap = new System.Collections.Specialized.ListDictionary();
        Add(new Guid("{44D1EEFC-72FD-4E03-A990-FA340F181632}"), TextMarkerType.GhostText);
        Add(new Guid("{44D7B0FA-45AD-4EA4-BA76-D9B175DEA5C4}"), TextMarkerType.MarkerUpdated);
        Add(new Guid("{44D8D575-14AC-4FEF-910C-B7EE43458821}"), TextMarkerType.MarkerDeleted);
        Add(new Guid("{44D91472-2DC6-4F3B-A81A-897C5DCECF51}"), TextMarkerType.MarkerInserted);
        Add(new Guid("{44D1EEFC-72FD-4E03-A990-FA340F181343}"), TextMarkerType.CodeDiffer);
    }

    /// <summary>
    /// Returns the first Id recorded for the type, or -1 when the type is absent or its
    /// registration lookup failed.
    /// </summary>
    public int ConvertMarkerTypeToID(TextMarkerType type)
    {
        for (int i = 0; i < types.Count; i++)
        {
            MarkerTypeInfo markerType = types[i];
            if (markerType.GetMarkerType() == type)
                return markerType.GetMarkerId();
        }
        return -1;
    }

    /// <summary>
    /// Only positive Ids are returned, which drops the -1 of any type the text manager did not
    /// report.
    /// </summary>
    public int[] GetCustomMarkersIDs()
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < types.Count; i++)
        {
            int id = types[i].GetMarkerId();
            if (id > 0)
                ids.Add(id);
        }
        return ids.ToArray();
    }

    private void Add(Guid theid, TextMarkerType markertype)
    {
        int markerID;
        // A negative HRESULT means no registration was found for this Guid; -1 marks the entry so
        // GetCustomMarkersIDs skips it.
        if (textManager.GetRegisteredMarkerTypeID(ref theid, out markerID) < 0)
            markerID = -1;
        MarkerTypeInfo type = new MarkerTypeInfo(markerID, markertype);
        types.Add(type);
        // ListDictionary.Add throws on a duplicate key, so each Guid may be added only once; keys
        // compare with Guid.Equals.
        typemap.Add(theid, type);
    }

    #region IVsTextMarkerTypeProvider Members

    public int GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType)
    {
        // A Guid not in the map yields null, and the call reports E_INVALIDARG.
        ppMarkerType = (IVsPackageDefinedTextMarkerType)typemap[pguidMarker];
        if (ppMarkerType == null)
            return VSConstants.E_INVALIDARG;
        else
            return VSConstants.S_OK;
    }

    #endregion

    #region IVsProvideColorableItems Members

    public int GetColorableItem(int iIndex, out IVsColorableItem ppItem)
    {
        // No range check is made: valid indexes run from 0 to GetItemCount minus 1 and follow the
        // Add order in the constructor.
        ppItem = types[iIndex];
        return VSConstants.S_OK;
    }

    public int GetItemCount(out int piCount)
    {
        piCount = types.Count;
        return VSConstants.S_OK;
    }

    #endregion
}

class MarkerTypeInfo : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsColorableItem, IVsHiColorItem
{
    int id;
    TextMarkerType marktype;

    public MarkerTypeInfo(int markerid, TextMarkerType type)
    {
        id = markerid;
        marktype = type;
    }

    public TextMarkerType GetMarkerType()
    {
        return marktype;
    }

    public int GetMarkerId()
    {
        return id;
    }

    /// <summary>
    /// Packs RGB into a Win32 COLORREF with red in the low byte and drops alpha: Color.FromArgb(40,
    /// 59, 241) gives 0x28 | 0x3B00 | 0xF10000 = 0x00F13B28.
    /// </summary>
    private uint ConvertColor(Color color)
    {
        return ((uint) (color.R) | ((uint) (color.G) << 8) | ((uint) (color.B) << 0x10));        
    }

    #region IVsPackageDefinedTextMarkerType Members

    /// <summary>
    /// Draws nothing and still reports success.
    /// </summary>
    public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType,
      IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
    {
        return VSConstants.S_OK;

    }

    public int GetBehaviorFlags(out uint pdwFlags)
    {
        pdwFlags = (uint)(MARKERBEHAVIORFLAGS.MB_LEFTEDGE_LEFTTRACK | MARKERBEHAVIORFLAGS.MB_RIGHTEDGE_RIGHTTRACK);
        return VSConstants.S_OK;
    }

    public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
    {
        if (piForeground.Length == 0 || piBackground.Length == 0)
            return VSConstants.E_INVALIDARG;
        // We just want 1 foreground and 1 background for our line style.
        piForeground[0] = COLORINDEX.CI_BLACK;
        piBackground[0] = COLORINDEX.CI_WHITE;
        return VSConstants.S_OK;
    }

    public int GetDefaultFontFlags(out uint pdwFontFlags)
    {
        pdwFontFlags = 0;
        return VSConstants.S_OK;
    }

    public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
    {            
        return VSConstants.E_NOTIMPL;
    }

    public int GetPriorityIndex(out int piPriorityIndex)
    {
        piPriorityIndex = 10;
        return VSConstants.S_OK;
    }

    public int GetVisualStyle(out uint pdwVisualFlags)
    {
        pdwVisualFlags = (uint)(MARKERVISUAL.MV_BORDER);
        return VSConstants.S_OK;
    }

    #endregion

    #region IVsMergeableUIItem Members

    public int GetCanonicalName(out string pbstrNonLocalizeName)
    {
        // The non-localized name is the same enum name as the display name, for example GhostText.
        return GetDisplayName(out pbstrNonLocalizeName);
    }

    public int GetDescription(out string pbstrDesc)
    {
        pbstrDesc = null;
        return VSConstants.E_NOTIMPL;
    }

    public int GetDisplayName(out string pbstrDisplayName)
    {
        pbstrDisplayName = marktype.ToString();
        return VSConstants.S_OK;
    }

    public int GetMergingPriority(out int piMergingPriority)
    {
        piMergingPriority = 0;
        return VSConstants.S_OK;
    }

    #endregion

    #region IVsHiColorItem Members

    /// <summary>
    /// Only foreground and background are answered. Any other element, or a marker type outside the
    /// switches, leaves 0 (black) and still returns S_OK. SystemColors entries are read on each
    /// call, so they follow the current system palette.
    /// </summary>
    public int GetColorData(int cdElement, out uint pcrColor)
    {
        pcrColor = 0;
        if (cdElement == ((int)__tagVSCOLORDATA.CD_FOREGROUND))
        {
            switch (marktype)
            {
                case TextMarkerType.MarkerUpdated: 
                    pcrColor = ConvertColor(System.Drawing.Color.Red);
                    break;
                case TextMarkerType.MarkerDeleted: 
                    pcrColor = ConvertColor(System.Drawing.Color.FromArgb(40, 59, 241));
                    break;
                case TextMarkerType.MarkerInserted: 
                    pcrColor = ConvertColor(System.Drawing.Color.Red); 
                    break;
                case TextMarkerType.GhostText: 
                    pcrColor = ConvertColor(System.Drawing.SystemColors.WindowText); 
                    break;
                case TextMarkerType.CodeDiffer: 
                    pcrColor = ConvertColor(System.Drawing.SystemColors.ControlDark); 
                    break;
            }
        }
        if (cdElement == ((int)__tagVSCOLORDATA.CD_BACKGROUND))
        {
            switch (marktype)
            {
                case TextMarkerType.MarkerUpdated: 
                    pcrColor = ConvertColor(System.Drawing.Color.FromArgb(207,216,243)); 
                    break;
                case TextMarkerType.MarkerDeleted:
                    pcrColor = ConvertColor(System.Drawing.Color.FromArgb(245,201,201)); 
                    break;
                case TextMarkerType.MarkerInserted:
                    pcrColor = ConvertColor(System.Drawing.Color.FromArgb(203, 237, 205)); 
                    break;
                case TextMarkerType.GhostText: 
                    pcrColor = ConvertColor(System.Drawing.SystemColors.Control); 
                    break;
                case TextMarkerType.CodeDiffer: 
                    pcrColor = ConvertColor(System.Drawing.SystemColors.Window); 
                    break;
            }
        }
        return VSConstants.S_OK;
    }

    #endregion
}
