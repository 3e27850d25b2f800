/*
 * Raises a static event whenever the garbage collector finalizes a sentinel object. The static
 * constructor creates an unreferenced instance, and each finalizer creates its replacement before
 * invoking subscribers on the finalizer thread. The event accessors update the shared delegate
 * with compare-and-swap loops rather than a lock, and AdjustThreshold separately tunes a level the
 * caller owns.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
  public class GCNotifier
  {
    // Fields
    private static EventHandler staticEventGarbageCollected;

    // Events
    public static event EventHandler GarbageCollected
    {      
      [ MethodImpl( MethodImplOptions.NoInlining )]
      add
      {
        EventHandler expected;
        EventHandler staticEventGarbageCollected = GCNotifier.staticEventGarbageCollected;
        do
        {
          expected = staticEventGarbageCollected;
          EventHandler updated = (EventHandler)Delegate.Combine(expected, value);
          // CompareExchange returns the value it found, and the loop exits only when that equals
          // expected, meaning no other thread changed the list in between, so concurrent
          // subscriptions are not lost.
          staticEventGarbageCollected = System.Threading.Interlocked.CompareExchange<EventHandler>(ref GCNotifier.staticEventGarbageCollected, updated, expected);
        }
        while (staticEventGarbageCollected != expected);
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      remove
      {
        EventHandler expected;
        EventHandler staticEventGarbageCollected = GCNotifier.staticEventGarbageCollected;
        do
        {
          expected = staticEventGarbageCollected;
          EventHandler updated = (EventHandler)Delegate.Remove(expected, value);
          staticEventGarbageCollected = System.Threading.Interlocked.CompareExchange<EventHandler>(ref GCNotifier.staticEventGarbageCollected, updated, expected);
        }
        while (staticEventGarbageCollected != expected);
      }
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    static GCNotifier()
    {
      // Nothing keeps this instance, so the first collection that reclaims it runs the finalizer.
      new GCNotifier();
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public GCNotifier()
    {
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    ~GCNotifier()
    {
      // During shutdown or unload no replacement is made, which ends the chain.
      if (Environment.HasShutdownStarted || AppDomain.CurrentDomain.IsFinalizingForUnload())
      {
        return;
      }

      new GCNotifier();
      // The local copy keeps a concurrent unsubscribe between the null check and the call from
      // leaving a null delegate.
      EventHandler handler = staticEventGarbageCollected;
      if (handler != null)
      {
        handler(null, EventArgs.Empty);
      }
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    internal static void AdjustThreshold(int lastGen0CollCount, int gen0Threshold, ref int memoryLevelBefore)
    {
      // Example: a count of 10 gives 20. A level of 15 rises to 20, a level of 30 stays, and a
      // level of 50 falls to max(gen0Threshold, 20).
      int num = lastGen0CollCount * 2;
      if (num > memoryLevelBefore)
      {
        memoryLevelBefore = num;
      }
      else if (num * 2 < memoryLevelBefore)
      {
        memoryLevelBefore = Math.Max(gen0Threshold, num);
      }
    }
  }
}
