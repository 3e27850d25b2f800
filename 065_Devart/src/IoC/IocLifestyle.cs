namespace Devart.IoC
{
    /// <summary>
    /// Specifies the object lifestyle in container.
    /// </summary>
    public enum IocLifestyle
    {
        /// <summary>
        /// A single instance of the object returned by any query.
        /// </summary>
        Singletone,

        /// <summary>
        /// A separate instance created for each resolving.
        /// </summary>
        Transient,
    }
}
