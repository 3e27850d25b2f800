/*
 * Compares an assembly's public key token with two expected eight-byte tokens and returns true if
 * either one matches. On no match it starts a foreground thread and returns false without waiting
 * for it. That thread passes the product info to b3.a with two zero arguments. The product info
 * reaches the thread through a ProductCheckContext, whose RunVerification method is the
 * ThreadStart target.
 */
using Devart.Shell;
using System.Reflection;
using System.Threading;

internal static class StrongNameVerifier
{
    internal static bool VerifyStrongName(Assembly assembly, Devart.Shell.IProductInfo productInfo)
    {
        byte[] alternateToken;
        byte[] primaryToken;
        byte[] actualToken;
        bool matchesPrimary;
        bool matchesAlternate;
        int primaryIndex;
        int alternateIndex;
        Thread thread;
        ThreadStart threadStart = null;
        StrongNameVerifier.ProductCheckContext context = new StrongNameVerifier.ProductCheckContext();
        context.ProductInfo = productInfo;
        alternateToken = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        primaryToken = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        actualToken = assembly.GetName().GetPublicKeyToken();
        matchesPrimary = false;
        matchesAlternate = false;
        // The lengths are checked before any byte is compared. A token that is not eight bytes
        // long fails the match without any indexing, and the first differing byte ends the loop.
        matchesPrimary = actualToken.Length == primaryToken.Length;
        if (matchesPrimary)
        {
            for (primaryIndex = 0; primaryIndex < actualToken.Length; primaryIndex++)
            {
                if (actualToken[primaryIndex] != primaryToken[primaryIndex])
                {
                    matchesPrimary = false;
                    break;
                }
            }
        }
        matchesAlternate = actualToken.Length == alternateToken.Length;
        if (matchesAlternate)
        {
            for (alternateIndex = 0; alternateIndex < actualToken.Length; alternateIndex++)
            {
                if (actualToken[alternateIndex] != alternateToken[alternateIndex])
                {
                    matchesAlternate = false;
                    break;
                }
            }
        }
        // The thread starts only when neither comparison succeeded.
        if (!matchesAlternate && !matchesPrimary)
        {
            if (threadStart == null)
            {
                threadStart = new ThreadStart(context.RunVerification);
            }
            thread = new Thread(threadStart);
            // A foreground thread keeps the process alive until RunVerification returns, even if
            // every other thread has ended.
            thread.IsBackground = false;
            thread.Start();
            // Returns false straight after Start, while the thread may still be running.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Carries ProductInfo from VerifyStrongName to the new thread. The field is set before the
    /// thread is created.
    /// </summary>
    private sealed class ProductCheckContext
    {
        public Devart.Shell.IProductInfo ProductInfo;

        public ProductCheckContext()
        {
        }

        public void RunVerification()
        {
            b3.a(ProductInfo, 0, 0);
        }
    }
}
