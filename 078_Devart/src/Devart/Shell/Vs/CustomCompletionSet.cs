/*
 * Completion list that takes its icons, as a native handle, from the owning language service's
 * image list. When that list is null it uses the base set's images. Dispose only closes the set.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Package;

namespace Devart.Shell.Vs
{
    public class CustomCompletionSet : CompletionSet
    {
        private Microsoft.VisualStudio.Package.LanguageService language;

        public CustomCompletionSet(ImageList images, Source src) : base(images, src)
        {
            this.language = src.LanguageService;
        }

        public override int GetImageList(out IntPtr phImages)
        {
            // For a BaseLanguageService this is its ImageList property, which defaults to the
            // shared shell images.
            ImageList list = language.GetImageList();
            if (list != null)
            {
                phImages = list.Handle;
                return VSConstants.S_OK;
            }
            else
                return base.GetImageList(out phImages);
        }

        public override void Dispose()
        {
            Close();
        }
    }
}
