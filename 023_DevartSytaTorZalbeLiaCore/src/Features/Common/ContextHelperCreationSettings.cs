/*
 * Carries options for creating a context helper; IsSelectionExists stays false until set.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.Common {
    public sealed class ContextHelperCreationSettings {
        private bool _isSelectionExists;

        public bool IsSelectionExists {
            get { return _isSelectionExists; }
            set { _isSelectionExists = value; }
        }
    }
}
