/*
 * Extends an owner entry with the FROM sources that a select column resolves to.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ScriptSupport
{
    public class SelectItem : OwnerItem
    {
        public IList<OwnerItem> Parents;
        public bool IsMultiIdentifier;
        public string ExpressionValue;
    }
}
