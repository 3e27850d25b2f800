/*
 * Defines a single callback that receives progress notifications, each carrying a state argument
 * and an info argument.
 */
namespace SchemaTools {
    internal interface IProgressListener {
        void OnProgress(DmkUT1rokd8LPEUlEF.x5IsmmPXJLwXqdbBBc state, lQZlr9L5cy9NQri3v9.vBcm8puLUVjEepH3Xs info);
    }
}
