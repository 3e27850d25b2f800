/*
 * Represents one marker over a span of editor text, and reports its changes through events rather
 * than acting on them itself. Setting TextSpan raises TextOffsetChanged with the previous span. A
 * permitted type change raises TypeChanged. Delete only raises RemoveRequested, so a subscriber
 * does the actual removal. The drawing layer is chosen from the type once, in the constructor.
 */
using System;

namespace Devart.Shell
{
  internal class TextMarker : ITextMarker
  {
    TextMarkerType type;
    TextMarkerLayer layer;
    TextSpan textSpan;
    string tooltip;

    /// <summary>
    /// Handlers receive the span held before the change, because the marker already holds the new
    /// one when the event fires.
    /// </summary>
    public delegate void TextOffsetChangedHandler( TextMarker textMarker, TextSpan oldTextSpan );

    public TextMarker( TextMarkerType type, TextSpan textSpan )
    {
      this.type = type;
      this.textSpan = textSpan;
      layer = GetLayerByType( type );
    }

    public int Priority
    {
      get { return TextMarkers.GetPriority( type ); }
    }

    public TextMarkerType MarkerType
    {
      get { return type; }
      // Setting the current type does nothing. Otherwise TextMarkers.CanChangeType decides, and a
      // refusal throws before TypeChanged is raised.
      set
      {
        if (type != value)
        {
          if ( TextMarkers.CanChangeType( this ) )
            type = value;
          else
            throw new InvalidOperationException( "Cannot change this marker type." );
          OnTypeChanged();
        }
      }
    }

    public TextSpan TextSpan
    {
      get { return textSpan; }
      // TextOffsetChanged is raised on every set, even when the new span equals the old one.
      set
      {
        TextSpan oldTextSpan = textSpan;
        textSpan = value;
        OnTextOffsetChanged( oldTextSpan );
      }
    }

    public string ToolTip
    {
      get { return tooltip; }
      set { tooltip = value; }
    }

    #region Events

    public event TextOffsetChangedHandler TextOffsetChanged;
    public event EventHandler TypeChanged;
    public event EventHandler RemoveRequested;

    #endregion

    #region Public methods

    public void Delete()
    {
      OnRemoveRequested();
    }

    #endregion

    #region Internal methods

    internal TextMarkerLayer LayerType
    {
      get { return layer; }
    }

    /// <summary>
    /// SelectionMarker maps to Selection, the four listed types map to Background, and every other
    /// type maps to Text.
    /// </summary>
    private TextMarkerLayer GetLayerByType( TextMarkerType type )
    {
      switch ( type )
      {
        case TextMarkerType.SelectionMarker:
          return TextMarkerLayer.Selection;
        case TextMarkerType.DocHilight:
        case TextMarkerType.IncSearchResult:
        case TextMarkerType.FormalParamUsage:
        case TextMarkerType.ActualParamUsage:
          return TextMarkerLayer.Background;
        default:
          return TextMarkerLayer.Text;
      }
    }

    void OnTextOffsetChanged(TextSpan oldTextSpan)
    {
      if ( TextOffsetChanged != null )
        TextOffsetChanged( this, oldTextSpan );
    }

    void OnRemoveRequested()
    {
      if ( RemoveRequested != null )
        RemoveRequested( this, EventArgs.Empty );
    }

    private void OnTypeChanged()
    {
      if ( TypeChanged != null )
        TypeChanged( this, EventArgs.Empty );
    }

    #endregion
  }
}
