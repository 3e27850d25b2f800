/*
 * Record pairing a language service's name and GUIDs with its lazily created instance.
 */
using System;
using Devart.Shell.LanguageService;

namespace YX
{
	internal class LanguageServiceInfo
	{
        public Guid ServiceId;
        public string id;
        public Guid ModuleId;
        public ILanguageService service;
    }
}
