/*
 * Background highlight marker for snippet macros that keeps a two-way link with the macros it
 * covers: AddLink and RemoveLink update both this marker's list and each macro's Marker property.
 * A black dashed border is configured, while DrawBorder starts as false.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace FoDi
{
    internal class SnippetMacroMarker : HighlightTextMarkerBase
    {
        #region Static Fields

        static readonly Color borderColor = Color.Black;

        #endregion

        SnippetMacros m_owner;
        List<SnippetMacro> m_macros;

        public SnippetMacroMarker(SnippetMacros owner, TextSpan ts, Color color) : base("NavigableSnippetMarker", ts)
        {
            m_owner = owner;
            Type = HighlightMarkerType.Background;
            DrawBackground = true;
            DrawBorder = false;
            BackColor = color;
            BorderColor = borderColor;
            BorderStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            RemovalPriority = 200;
        }

        #region Properties

        public SnippetMacros Owner
        {
            get
            {
                return m_owner;
            }
        }

        public List<SnippetMacro> LinkedMacros
        {
            get
            {
                // Null until the first AddLink call.
                return m_macros;
            }
        }

        #endregion

        #region Methods

        public void AddLink(SnippetMacro macro)
        {
            if (m_macros == null)
                m_macros = new List<SnippetMacro>();

            m_macros.Add(macro);

            // Overwrites any marker the macro was linked to before.
            macro.Marker = this;
        }

        public void RemoveLink(SnippetMacro macro)
        {
            // Before any AddLink the macro's Marker is left unchanged.
            if (m_macros != null)
            {
                m_macros.Remove(macro);
                macro.Marker = null;
            }
        }

        #endregion
    }
}
