/*
 * Script scope settings that also carry a project moniker, set at construction and changeable
 * later through the property.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor
{
    public class ProjectScopeSettings : ScriptScopeSettings, IProjectScopeSettings
    {
        private string _projectMoniker;

        public ProjectScopeSettings(string projectMoniker)
        {
            ProjectMoniker = projectMoniker;
        }

        public string ProjectMoniker
        {
            get { return _projectMoniker; }
            set { _projectMoniker = value; }
        }
    }
}
