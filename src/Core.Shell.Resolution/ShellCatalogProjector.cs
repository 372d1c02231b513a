/*
 * Pairs every catalog destination, in catalog order, with its visibility and platform target; a
 * destination that fails to resolve is kept with IsResolved false rather than dropped, and
 * visibility is asked for each one regardless.
 */
using Core.Shell.Contracts;

namespace Core.Shell.Resolution;

public sealed record ResolvedShellDestination<TTarget>(
    ShellDestination Destination,
    bool IsVisible,
    TTarget? Target,
    bool IsResolved);

public static class ShellCatalogProjector
{
    public static IReadOnlyList<ResolvedShellDestination<TTarget>> ResolveDestinations<TTarget>(
        ShellCatalog catalog,
        IShellVisibilityEvaluator visibility,
        IShellTargetResolver<TTarget> targets)
    {
        return catalog.Destinations
            .Select(destination =>
            {
                var isResolved = targets.TryResolve(destination, out var target);
                return new ResolvedShellDestination<TTarget>(destination, visibility.IsVisible(destination), target, isResolved);
            })
            .ToArray();
    }
}
