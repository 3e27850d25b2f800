/*
 * Keeps named parameters twice: a dictionary keyed by the lower-cased name for lookup, and a list
 * in insertion order for position access and enumeration. Add is the only writer and fills both.
 * Find, Contains and IndexOf look names up ignoring case through ToLower. CopyValuesFrom copies
 * values from another context, first by matching names, then for parameters named "?n" by their
 * 1-based position in the source.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  [DefaultMember("Item")]
  internal class ParameterCollection : CommandContext, IEnumerable<MailChimpField>, IEnumerable
  {
    private Dictionary<string, MailChimpField> byName;
    private List<MailChimpField> items;

    internal ParameterCollection()
    {
      this.byName = new Dictionary<string, MailChimpField>();
      this.items = new List<MailChimpField>();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetCount()
    {
      return this.byName.Count;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public MailChimpField GetByIndex(int A_0)
    {
      // Uses insertion order. An index out of range throws ArgumentOutOfRangeException.
      return this.items[A_0];
    }

    [System.Runtime.CompilerServices.SpecialName]
    public MailChimpField GetByName(string A_0)
    {
      return this.Find(A_0, true);
    }

    public bool Contains(string A_0)
    {
      return this.Find(A_0, false) != null;
    }

    public void Add(string A_0, DbType A_1, object A_2 = null)
    {
      NamedParameter parameter = new NamedParameter(A_0, A_1, A_2);
      // A name already present, in any letter case, makes Dictionary.Add throw ArgumentException
      // before the list is touched, so the two collections stay in step.
      this.byName.Add(A_0.ToLower(), (MailChimpField) parameter);
      this.items.Add((MailChimpField) parameter);
    }

    public void CopyValuesFrom(CommandContext A_0)
    {
      // Source entries whose bu3 key has no match here are skipped, not added.
      foreach (MailChimpField source in A_0)
      {
        MailChimpField target = this.Find(source.bu3(), false);
        if (target != null)
          target.bu8(source.bu7());
      }
      foreach (MailChimpField item in this.items)
      {
        if (item.bu3().StartsWith("?"))
        {
          // "?2" gives index 1. Text after "?" that is not an integer makes int.Parse throw
          // FormatException.
          int position = int.Parse(item.bu3().TrimStart('?')) - 1;
          // Positions past the end of the source leave the parameter unchanged.
          if (A_0.GetCount() > position)
            item.bu8(A_0.GetByIndex(position).bu7());
        }
      }
    }

    public int IndexOf(string A_0)
    {
      MailChimpField field;
      // Unlike Contains, an unknown name throws here.
      if (!this.byName.TryGetValue(A_0.ToLower(), out field))
        throw new InvalidOperationException(string.Format("Unknown parameter '{0}'.", (object) A_0));
      return this.items.IndexOf(field);
    }

    private MailChimpField Find(string A_0, bool A_1 = true)
    {
      MailChimpField field;
      // Returns null for an unknown name when A_1 is false, and throws when A_1 is true.
      if (!this.byName.TryGetValue(A_0.ToLower(), out field) && A_1)
        throw new InvalidOperationException(string.Format("Unknown parameter '{0}'.", (object) A_0));
      return field;
    }

    public IEnumerator<MailChimpField> GetEnumerator()
    {
      return (IEnumerator<MailChimpField>) this.items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return (IEnumerator) this.GetEnumerator();
    }
  }
}
