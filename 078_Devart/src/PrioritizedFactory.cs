/*
 * Pairs a factory GUID with an integer priority, both fixed at construction, for ordering by
 * PrioritizedFactoryComparer.
 */
using System;

internal sealed class PrioritizedFactory
{
  private Guid id;
  private int priority;

  public PrioritizedFactory(Guid id, int priority)
  {
    this.SetId(id);
    this.SetPriority(priority);
  }

  public Guid GetId()
  {
    return this.id;
  }

  private void SetId(Guid value)
  {
    this.id = value;
  }

  public int GetPriority()
  {
    return this.priority;
  }

  private void SetPriority(int value)
  {
    this.priority = value;
  }
}
