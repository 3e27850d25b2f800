/*
 * Recognition error that records which token type was expected; ToString shows the unexpected
 * type, taken from the base exception, beside it.
 */
using System;

namespace Antlr.Runtime
{
    [Serializable]
    internal class MismatchedTokenException2 : RecognitionException
    {
        /// <summary>
        /// Expected token type; the parameterless constructor leaves it 0.
        /// </summary>
        public int Expecting;

        public MismatchedTokenException2()
        {
        }

        public MismatchedTokenException2(int expecting, IIntStream input) : base(input)
        {
            Expecting = expecting;
        }

        public override string ToString()
        {
            return "MismatchedTokenException(" + GetUnexpectedType() + "!=" + Expecting + ")";
        }
    }
}
