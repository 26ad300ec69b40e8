// Stands in for the `Security` namespace that NetworkErrorHandler imports; the game calls nothing in it.
namespace Security
{
    // Placeholder so `using Security;` resolves.
    public static class SecurityPlaceholder
    {
    }
}
