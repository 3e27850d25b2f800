/*
 * Exposes an ICodeEditor's text, length and lines through ICodeEditorBuffer, reading and writing
 * straight through to the editor.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
    public class CodeEditorBuffer : ICodeEditorBuffer
    {
        public CodeEditorBuffer(ICodeEditor textEditor)
        {
            // A null editor is rejected here, so every member can use CodeEditor without a null
            // check.
            if (textEditor == null)
            {
                throw new ArgumentNullException("textEditor");
            }
            CodeEditor = textEditor;
        }

        public ICodeEditor CodeEditor { get; private set; }

        public string Text
        {
            get { return CodeEditor.Text; }
            set { CodeEditor.Text = value; }
        }

        public int TextLength
        {
            get { return CodeEditor.TextLength; }
        }

        public IList<string> Strings
        {
            get { return CodeEditor.Lines; }
        }
    }
}
