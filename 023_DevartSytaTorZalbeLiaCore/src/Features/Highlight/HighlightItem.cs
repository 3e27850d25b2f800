/*
 * Describes one highlightable item: a group id, a location, and the token type numbers it is made
 * of. RequiredTokensCount starts at the number of tokens given but can be changed later, as can
 * Cascaded. The tokens array is stored as passed, not copied.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight {

    public sealed class HighlightItem {
        private bool _cascaded;
        private readonly int _groupId;
        private readonly ItemLocation _location;
        private int _requiredTokensCount;
        private readonly int[] _tokens;

        public HighlightItem(int groupId, ItemLocation location, params int[] tokens) {
            _groupId = groupId;
            _location = location;
            // With params, passing no tokens gives an empty array and a count of 0, while an
            // explicit null array throws here.
            RequiredTokensCount = tokens.Length;
            _tokens = tokens;
        }

        public bool Cascaded {
            get { return _cascaded; }
            set { _cascaded = value; }
        }

        public int GroupId {
            get { return _groupId; }
        }

        public ItemLocation Location {
            get { return _location; }
        }

        public int RequiredTokensCount {
            get { return _requiredTokensCount; }
            set { _requiredTokensCount = value; }
        }

        public int[] Tokens {
            get { return _tokens; }
        }
    }
}
