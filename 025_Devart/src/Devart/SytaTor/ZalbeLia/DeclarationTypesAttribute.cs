/*
 * Attribute that tags a class with a set of code context declaration types, and a class may carry
 * several of these. TypeId packs all four filters into one bit set, so instances with different
 * filters have different identities.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DeclarationTypesAttribute: Attribute
    {
        public DeclarationTypesAttribute(CodeContextTypes types)
        {
            Types = types;
        }

        internal CodeContextTypes Types { get; private set; }

        public override object TypeId 
        {
            get 
            {
                
                // Each filter is shifted into its own band: types at bit 0, owner types at 64,
                // local owners at 128 and the mask at 256. A null filter leaves its band empty.
                var typeId = new BitSet();
                if (this.Types.TypesFilter != null)
                {
                    typeId |= this.Types.TypesFilter;
                }
                if (this.Types.OwnerTypesFilter != null)
                {
                    typeId |= this.Types.OwnerTypesFilter << 64;
                }
                if ((this.Types.LocalOwnersFilter != null))
                {
                    typeId |= this.Types.LocalOwnersFilter << 128;
                }
                if ((this.Types.LocalOwnersMask != null))
                {
                    typeId |= this.Types.LocalOwnersMask << 256;
                }


                return typeId;
            }

        }
    }
}
