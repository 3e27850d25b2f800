namespace Devart.SytaTor
{
    /// <summary>
    /// Provides access to the plan items.
    /// </summary>
    public interface IPlanItem
    {
        /// <summary>
        /// Provides access to the name of the plan item. Every member of this interface is
        /// read-only except SetStep, so Step is the only value that callers can change, and only
        /// through SetStep with a number and a count.
        /// </summary>
        string Name { get;}
        /// <summary>
        /// Provides access to the Plan content.
        /// </summary>
        string Content { get;}

        /// <summary>
        /// Provides access to the Plan description.
        /// </summary>
        string Description { get;}
        /// <summary>
        /// Provides access to the id of the plan item.
        /// </summary>
        long ItemId { get;}
        /// <summary>
        /// Provides access to the id of the parent of the plan item.
        /// </summary>
        long ParentId { get; }
        /// <summary>
        /// Provides accces to the image index
        /// </summary>
        int ImageIndex { get;}
        /// <summary>
        /// Provides access to the step of planning.
        /// </summary>
        int Step { get;}
        /// <summary>
        /// Set step of plan item.
        /// </summary>
        void SetStep(int number, int count);
    }
}
