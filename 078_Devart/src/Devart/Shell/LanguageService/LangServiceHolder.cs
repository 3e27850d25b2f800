/*
 * Plain record that pairs a language service with its ID, name and module ID.
 */
using System;
using IServiceProvider = System.IServiceProvider;

namespace Devart.Shell.LanguageService
{
	internal struct LangServiceHolder
	{
		public Guid ID;
		public String Name;
		public Guid ModuleId;

		public ILanguageService Service;

	}
}
