using System.Collections.Generic;
using System.Linq;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.Shell.UI;
using DevExpress.XtraEditors.Annotations;

namespace CodeEditorUi
{
  /// <summary>
  /// Scroll-bar marks of the text references (the highlighted uses of a symbol): one mark a
  /// reference, on its line, in the colour the reference is drawn with. The references come and go
  /// through the SyntaxEditScrollAnnotationManager's Handle*TextReference* calls.
  /// </summary>
  internal class TextReferenceAnnotation : ScrollAnnotationVisual
  {
    private readonly string ShowReferencesOption = "ShowReferences";
    private readonly AnnotationCategory markerKind = AnnotationCategory.SearchResult;

    public override AnnotationCategory GetMarkerKind()
    {
      return markerKind;
    }

    protected override string GetOptionKey()
    {
      return ShowReferencesOption;
    }

    public void AddReference(ScrollAnnotationData data, TextReferenceAddedEventArgs args)
    {
      Argument.VerifyNotNull(data, "data");
      Argument.VerifyNotNull(args, "args");

      AddReference(data, args.Data, args.LineNumber, args.DrawColor);
    }

    public bool RemoveReference(ScrollAnnotationData data, TextReferenceRemovedEventArgs args)
    {
      Argument.VerifyNotNull(args, "args");
      return RemoveAnnotation(data, args.LineNumber, args.Data);
    }

    /// <summary>The reference's mark is taken from its previous line and put on its new one.</summary>
    public bool ModifyReference(ScrollAnnotationData data, TextReferenceModifiedEventArgs args)
    {
      Argument.VerifyNotNull(data, "data");
      Argument.VerifyNotNull(args, "args");

      int index;
      ScrollAnnotation annotation;
      if (TryFindAnnotation(data, args.PreviousLineNumber, out index, out annotation))
      {
        data.Data[annotation.Kind].RemoveAt(index);
        annotation.Index = args.LineNumber;
        annotation.Color = args.DrawColor;
        AddAnnotation(data, annotation);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Replaces all marks by those of the given references when the option is on, or just drops
    /// them when it is off. True when anything was removed or added.
    /// </summary>
    public bool ToggleReferences(ScrollAnnotationData data, TextReferencesToggledEventArgs args)
    {
      Argument.VerifyNotNull(data, "data");
      Argument.VerifyNotNull(args, "args");

      bool changed = RemoveAllAnnotations(data);
      if (IsEnabled())
      {
        foreach (object marker in args.Markers.ToList())
        {
          AddReference(data, marker, args.GetMarkerLine(marker), args.GetMarkerColor(marker));
          changed = true;
        }
      }
      return changed;
    }

    private void AddReference(ScrollAnnotationData data, object marker, int line, System.Drawing.Color color)
    {
      ScrollAnnotation annotation = CreateAnnotation(marker, line);
      annotation.Color = color;
      AddAnnotation(data, annotation);
    }
  }
}
