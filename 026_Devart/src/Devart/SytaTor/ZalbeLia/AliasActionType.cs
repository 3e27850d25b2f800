namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Specifies possible values that control the result of the <see cref="IZalbeLiaUser.AliasAction"/> method invokation.
    /// </summary>
    public enum AliasActionType
    {
         /// <summary>
        /// Specifies that completion control set alias of the completion item automatically.
        /// </summary>
        Custom,

        /// <summary>
        /// Specifies that completion control will not add an alias for the table name to the resulting string.
        /// </summary>
        NoAlias,
    }
}
