/*
 * Combines declaration filters into one that allows a declaration only when every held filter
 * allows it, and allows everything while it holds none. Init hands the whole declaration list to
 * each held filter before IsAllowed is asked.
 */
using System.Collections.Generic;
using System.Linq;

using Devart.SytaTor.DeclarationRepository;


namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    public class CompositeFilter: IDeclarationFilter
    {
        private readonly List<IDeclarationFilter> m_filters = new List<IDeclarationFilter>();

        public bool IsSingleScopeFilter => true;
        public void AddFilter(IDeclarationFilter filter)
        {
            // Filters are matched by runtime type. A held filter of the same type is replaced only
            // when it reports IsSingleScopeFilter; otherwise the new filter is dropped and the
            // held one stays.
            var existingFilter = m_filters.FirstOrDefault(f => f.GetType() == filter.GetType());
            if (existingFilter != null)
            {
                if (existingFilter.IsSingleScopeFilter)
                    m_filters.Remove(existingFilter);
                else
                    return;
            }

            m_filters.Add(filter);
        }

        public void Init(IEnumerable<IDeclaration> wholeList)
        {
            m_filters.ForEach(f => f.Init(wholeList));
        }

        public bool IsAllowed(IDeclaration declaration)
        {
            return m_filters.Count == 0 || m_filters.All(f => f.IsAllowed(declaration));
        }


    }
}
