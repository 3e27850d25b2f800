/*
 * Lists the licensing states a product can be in, as integers.
 */
namespace Devart.Licensing {
    internal enum ProductState : int {
        NotInstalled = 0,
        Activated = 1,
        Expired = 2,
        Trial = 3,
        TrialExpired = 4,
        Incompatible = 5
    }
}
