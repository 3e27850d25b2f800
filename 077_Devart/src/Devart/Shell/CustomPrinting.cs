/*
 * Extends the editor's printing so that each run uses CustomEditorPrintDocument for its pages.
 * Print editor copies created during a run get the "TextPrint" option group. Print raises the
 * inPrinting flag and wraps the run in an update block on the source editor. After printing it
 * reapplies the editor's options, and it drops the flag and ends the update even when printing
 * fails.
 */
using System;
using VelneNo.Editor;

namespace Devart.Shell
{
    internal class CustomPrinting : Printing
    {
        CustomSyntaxEdit editor;
        /// <summary>
        /// True only between the start and end of Print; OnCreatePrintEdit reads it.
        /// </summary>
        bool inPrinting;

        public CustomPrinting(CustomSyntaxEdit editor)
            : base(editor)
        {
            this.editor = editor;
            this.AllowedOptions = PrintOptions.LineNumbers | PrintOptions.PageNumbers | PrintOptions.WordWrap | PrintOptions.PrintSelection |
                PrintOptions.UseColors | PrintOptions.UseHeader | PrintOptions.DisplayProgress;
            this.Options = (PrintOptions)(-187);
            this.PrintDialog.ShowHelp = false;
        }

        public override ISyntaxEdit OnCreatePrintEdit()
        {
            CustomSyntaxEdit edit = (CustomSyntaxEdit)base.OnCreatePrintEdit();
            // Copies created outside a Print call keep the option group the base gave them.
            if (inPrinting)
                edit.OptionGroup = "TextPrint";
            return edit;
        }

        public override void Print()
        {
            this.inPrinting = true;
            editor.BeginUpdate();
            try
            {
                base.Print();
                this.editor.ApplyOptions();
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException is swallowed only while no print document exists;
                // otherwise it is rethrown.
                if (this.PrintDocument != null)
                    throw;
            }
            finally
            {
                editor.EndUpdate();
                this.inPrinting = false;
            }
        }

        protected override EditorPrintDocument CreatePrintDocument(System.Drawing.Printing.PrinterSettings settings)
        {
            return new CustomEditorPrintDocument(this, settings);
        }
    }
}
