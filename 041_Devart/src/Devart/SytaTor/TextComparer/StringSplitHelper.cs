/*
 * Splits strings into lines on CRLF, CR or LF, and caches each result against the string instance
 * through a weak reference. Later calls with the same string object return the same shared array,
 * so callers must not modify it. Entries whose string has been collected are pruned during each
 * lookup and after each garbage-collection notification. All access to the cache goes through
 * listLock.
 */
namespace Devart.SytaTor.TextComparer
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public static class StringSplitHelper
  {
    #region fields

    /// <summary>
    /// CRLF comes before CR because, when separators match at the same position, Split uses the
    /// first one listed, so CRLF counts as one break and not two.
    /// </summary>
    private static readonly string[] newlines = new string[] { "\r\n", "\r", "\n" };

    private static object listLock = new object();
    private static List<KeyValuePair<WeakReference, string[]>> ceche = new List<KeyValuePair<WeakReference, string[]>>();

    #endregion fields

    #region constructor

    static StringSplitHelper()
    {
      Devart.Common.GCNotifier.GarbageCollected += delegate (object sender, EventArgs e)
      {
        // TryEnter keeps the handler from blocking. If GetLines holds the lock, pruning is skipped
        // and the next lookup does it instead.
        if (System.Threading.Monitor.TryEnter(listLock))
        {
          try
          {
            int i = 0;
            while (i < ceche.Count)
            {
              if (ceche[i].Key.IsAlive)
              {
                ++i;
              }
              else
              {
                ceche.RemoveAt(i);
              }
            }
          }
          finally
          {
            System.Threading.Monitor.Exit(listLock);
          }
        }
      };
    }

    #endregion constructor

    #region methods

    public static string[] GetLines(string s)
    {
      if (s == null)
      {
        return null;
      }

      lock (listLock)
      {
        int i = 0;
        string[] res = null;
        while (i < ceche.Count)
        {
          KeyValuePair<WeakReference, string[]> el = ceche[i];
          if (el.Key.IsAlive)
          {
            // This compares references, so an equal but distinct string gets its own split and its
            // own cache entry.
            if (el.Key.Target == (object)s)
            {
              res = el.Value;
            }

            ++i;
          }
          else
          {
            ceche.RemoveAt(i);
          }
        }

        if (res == null)
        {
          res = s.Split(newlines, StringSplitOptions.None);

          // A trailing empty element becomes "\0". For example, "a\n" splits to ["a", ""] and is
          // stored as ["a", "\0"], and "" becomes ["\0"].
          if (string.IsNullOrEmpty(res[res.Length - 1]))
            res[res.Length - 1] = "\0";

          ceche.Add(new KeyValuePair<WeakReference, string[]>(new WeakReference(s), res));
        }

        return res;
      }
    }

    #endregion methods
  }
}
