/*
 * Event data that carries the IDiffEditorRenderer to a render event's handlers. The renderer is
 * set once in the constructor and can only be read afterwards.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public class RenderEventArgs : EventArgs
    {
        private readonly IDiffEditorRenderer editorRender;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RenderEventArgs(IDiffEditorRenderer editorRender)
        {
            this.editorRender = editorRender;
        }

        public IDiffEditorRenderer EditorRender
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return editorRender;
            }
        }
    }
}
