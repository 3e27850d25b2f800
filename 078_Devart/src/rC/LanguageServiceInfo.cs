/*
 * Holds, as plain public fields, a language's identifier, display name, service identifier and the
 * language service object that go together.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace rC
{
	internal class LanguageServiceInfo
	{
        public Guid LanguageId;
        public string Name;
        public Guid ServiceId;
        public Devart.Shell.LanguageService.ILanguageService LanguageService;
	}
}
