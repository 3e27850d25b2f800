/*
 * Ties each ScrollAnnotation to the ScrollAnnotationVisual that created it through the
 * annotation's Tag, which can be set only once. Ownership checks compare the Tag by reference,
 * while kind checks compare the marker categories of the two visuals. A second part is a small
 * provider for server errors. It only supplies the category, the LinkError marker type and the
 * "ServerError" colour key to ErrorScrollBarBase.
 */
using System;
using Devart.ComponentModel;
using Devart.Shell;
using DevExpress.XtraEditors.Annotations;

namespace CodeEditorUi
{
    internal static class AnnotationExtensions
    {
        /// <exception cref="ArgumentNullException"/>
        public static ScrollAnnotationVisual GetDescription(this ScrollAnnotation annotation)
        {
            Argument.VerifyNotNull(annotation, nameof(annotation));

            // The result is null when the Tag is null or holds an object of another type.
            return annotation.Tag as ScrollAnnotationVisual;
        }

        /// <exception cref="ArgumentNullException"/>
        public static bool IsDescriptionOf(this ScrollAnnotation annotation, ScrollAnnotationVisual description)
        {
            Argument.VerifyNotNull(annotation, nameof(annotation));
            Argument.VerifyNotNull(description, nameof(description));

            // This is reference identity, so a different instance of the same kind is not counted
            // as the owner.
            return ReferenceEquals(annotation.Tag, description);
        }

        /// <exception cref="ArgumentNullException"/>
        public static bool HasSameKind(this ScrollAnnotation annotation, ScrollAnnotationVisual description)
        {
            Argument.VerifyNotNull(description, nameof(description));

            // GetDescription performs the null check on annotation.
            var annotationDescription = annotation.GetDescription();
            // An annotation with no description never matches.
            return annotationDescription != null && annotationDescription.GetMarkerKind() == description.GetMarkerKind();
        }

        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="InvalidOperationException">The description is assigned to the annotation.</exception>
        public static void SetDescription(this ScrollAnnotation annotation, ScrollAnnotationVisual description)
        {
            Argument.VerifyNotNull(annotation, nameof(annotation));
            Argument.VerifyNotNull(description, nameof(description));

            // Any second assignment throws, even one with the same description.
            if (annotation.Tag != null)
            {
                throw new InvalidOperationException("Description can not be reassigned.");
            }

            annotation.Tag = description;
        }
    }

    internal class ServerErrorAnnotationProvider : ErrorScrollBarBase
    {
        private readonly AnnotationCategory annotationId = AnnotationCategory.ShowServerErrors;
        private readonly string regionKeyText = "ServerError";

        public override AnnotationCategory GetMarkerKind()
        {
            return annotationId;
        }

        public override TextMarkerType MarkerType
        {
            // This marker type identifies server error markers.
            get { return TextMarkerType.LinkError; }
        }

        protected override string GetColorKey()
        {
            // The text returned here is the colour key.
            return regionKeyText;
        }
    }
}
