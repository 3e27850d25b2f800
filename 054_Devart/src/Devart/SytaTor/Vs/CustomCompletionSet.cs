/*
 * A completion set that shows the icons of its source's language service, and uses the base image
 * list only when that service returns none. Disposing it only closes the set.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.Vs.Common;
using Devart.SytaTor.Snippets;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.SytaTor.Vs
{
    public class CustomCompletionSet : Microsoft.VisualStudio.Package.CompletionSet
    {
        public CustomCompletionSet(ImageList images, Microsoft.VisualStudio.Package.Source src)
            : base(images, src)
        {
            // Any LanguageService works here; the image list comes from whatever service owns the
            // source.
            _LanguageSpecific = src.LanguageService;
        }

        public override int GetImageList(out System.IntPtr phImages)
        {
            ImageList il = _LanguageSpecific.GetImageList();

            if (il != null)
            {
                // The handle of the managed ImageList is returned; the list stays owned by the
                // language service.
                phImages = il.Handle;

                return VSConstants.S_OK;
            }

            return base.GetImageList(out phImages);
        }

        public override void Dispose()
        {
            Close();
        }

        private Microsoft.VisualStudio.Package.LanguageService _LanguageSpecific;
    }
}
