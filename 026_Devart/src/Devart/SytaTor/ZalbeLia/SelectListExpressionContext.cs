/*
 * Select column context for select list expressions that allows aggregate functions, turns on
 * column checks and supplies one additional range holding sequences.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class SelectListExpressionContext : SelectColumnContext
    {
        private List<CodeContextTypes> _additionalRanges;

        public SelectListExpressionContext(string name) : base(name)
        {
            SetProperty("AllowCheckColumns", true);
        }

        protected override bool AllowAggregateFunction
        {
            get { return true; }
        }

        /// <summary>
        /// Built lazily on the first read and reused afterwards, so every read returns the same
        /// list. Its single entry has sequences in the first slot and the final flag set to true.
        /// </summary>
        protected override List<CodeContextTypes> AdditionalRanges
        {
            get
            {
                if (_additionalRanges == null)
                    _additionalRanges = new List<CodeContextTypes>
                        {
                            new CodeContextTypes(DeclarationType.Sequence, null, null, null, null, true)
                        };
                return _additionalRanges;
            }
        }
    }
}
