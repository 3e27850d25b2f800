/*
 * Defines a class attribute that carries a CodeContextTypes value and may be applied more than
 * once to a class. Also defines a default-value context that adds nothing to ExpressionContext.
 */
namespace Devart.SytaTor.ZalbeLia
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class DeclarationTypesAttribute : System.Attribute
    {
        private CodeContextTypes codeContextTypes;

        internal CodeContextTypes GetTypes()
        {
            return codeContextTypes;
        }

        private void SetTypes(CodeContextTypes value)
        {
            codeContextTypes = value;
        }

        public DeclarationTypesAttribute(CodeContextTypes types)
        {
            SetTypes(types);
        }

        public override object TypeId
        {
            // Merges the four filters into one bit set at bit offsets 0, 64, 128 and 256. A null
            // filter leaves its range clear.
            get
            {
                var result = new Shell.Common.BitSet();
                if (GetTypes().TypesFilter != null) result |= GetTypes().TypesFilter;
                if (GetTypes().OwnerTypesFilter != null) result |= GetTypes().OwnerTypesFilter << 64;
                if (GetTypes().LocalOwnersFilter != null) result |= GetTypes().LocalOwnersFilter << 128;
                if (GetTypes().LocalOwnersMask != null) result |= GetTypes().LocalOwnersMask << 256;
                return result;
            }
        }
    }

    public class DefaultValueContext : ExpressionContext
    {
        public DefaultValueContext(string name) : base(name)
        {
        }
    }
}
