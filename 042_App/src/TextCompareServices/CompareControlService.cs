/*
 * Creates text-compare controls and engines by querying an ordered list of providers.
 * DiffControlProvider comes first and CommandLineEngineProvider second. CreateControl and
 * FindEngine return the first non-null result in that order, while GetEngines concatenates every
 * provider's engine list. The positions matter: providers[0] is the fallback for control creation,
 * and providers[1] is cast to CommandLineEngineProvider inside GetEngine.
 */
using Devart.Shell;
using Devart.Shell.LanguageService;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MWVJDRwkepvQMsYK2I;
using oZx2F1t6VxTeNjp1A4;
using X0ixQyopQ4FqP9e1nU;

namespace TextCompareServices
{
    internal sealed class CompareControlService : ITextCompareService
    {
        private List<ICompareEngineProvider> providers = new List<ICompareEngineProvider>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompareControlService()
        {
            // The order of these Adds fixes the indexes that CreateControl and GetEngine rely on.
            // If the second entry were not a CommandLineEngineProvider, the "as" cast in GetEngine
            // would yield null and the call on it would throw.
            this.providers.Add(new DiffControlProvider());
            this.providers.Add(new CommandLineEngineProvider());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITextCompareControl CreateControl(string languageId, object languageService)
        {
            ITextCompareControl control = null;
            foreach (ICompareEngineProvider provider in this.providers)
            {
                // The "as" cast hands providers null for any languageService that is not an
                // ILanguageService, instead of throwing.
                control = provider.CreateControl(languageId, languageService as ILanguageService);
                if (control != null)
                {
                    return control;
                }
            }
            // When no provider builds a control for the requested language, the first provider is
            // asked again. This time it gets the Id of whatever its HBgdbTWq16(null) returns,
            // along with a null language service.
            ICompareEngineProvider defaultProvider = this.providers[0];
            return defaultProvider.CreateControl(defaultProvider.HBgdbTWq16(null).Id, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITextCompareControl CreateDefaultControl(string languageID)
        {
            return this.CreateControl(languageID, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITextCompareEngine[] GetEngines()
        {
            List<ITextCompareEngine> list = new List<ITextCompareEngine>();
            foreach (ICompareEngineProvider provider in this.providers)
            {
                // List.AddRange throws on a null collection, so every provider must return an
                // array here, even if it is empty.
                list.AddRange(provider.UZKdlvbHNx());
            }
            return list.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITextCompareEngine GetEngine(TextCompareEngineType type)
        {
            string languageID;
            // QuadeNiaimpleEngine is served from the command-line provider's engine list, taking
            // the first entry, and falls back to a null-language lookup only when that list is
            // null or empty.
            if (type != TextCompareEngineType.QuadeNiaimpleEngine)
            {
                // For example, CommandLineEngine resolves to a FindEngine("CommandLine") lookup.
                // Any other type except QuadeNiaimpleEngine resolves to FindEngine(null).
                if (type != TextCompareEngineType.CommandLineEngine)
                {
                    languageID = null;
                }
                else
                {
                    languageID = "CommandLine";
                }
            }
            else
            {
                ITextCompareEngine[] array = (this.providers[1] as CommandLineEngineProvider).UZKdlvbHNx();
                if (array != null && array.Length != 0)
                {
                    return array[0];
                }
                languageID = null;
            }
            return this.FindEngine(languageID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ITextCompareEngine FindEngine(string languageId)
        {
            foreach (ICompareEngineProvider provider in this.providers)
            {
                // Providers are tried in list order, so for a given languageId the first
                // provider's match wins. The method returns null only when every provider returns
                // null.
                ITextCompareEngine engine = provider.HBgdbTWq16(languageId);
                if (engine != null)
                {
                    return engine;
                }
            }
            return null;
        }
    }
}
