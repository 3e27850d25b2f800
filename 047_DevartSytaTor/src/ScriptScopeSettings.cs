/*
 * Scope settings for a script that carry only a moniker, which callers set through the property.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor
{
    public class ScriptScopeSettings : IScriptScopeSettings
    {
        private readonly ILocation _location;
        private string _moniker;

        public ScriptScopeSettings()
        {
        }

        public ILocation Location
        {
            get { return _location; }
        }

        public string Moniker
        {
            get { return _moniker; }
            set { _moniker = value; }
        }

        /// <summary>
        /// Reports that no update is needed for any settings, and Update leaves this instance
        /// unchanged.
        /// </summary>
        public bool ShouldUpdate(IScopeSettings settings)
        {
            return false;
        }

        public void Update(IScopeSettings source)
        {
        }
    }
}
