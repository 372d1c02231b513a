/*
 * Turns a shell catalog into a flat array of MAUI destinations. The projector pairs each catalog
 * entry with its visibility and resolved target. Entries that are hidden, unresolved or have no
 * target are dropped. Each remaining entry keeps its label, icon key, route and deep link, plus an
 * automation ID built from its stable ID.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Shell.Contracts;
using Core.Shell.Resolution;

namespace Core.Maui.ShellAdapters;

public sealed record MauiShellTarget(
    string Route,
    string? DeepLink = null);

public sealed record MauiShellDestination(
    string StableId,
    string Label,
    string IconKey,
    string Route,
    string? DeepLink,
    string AutomationId);

public static class MauiShellCatalogAdapter
{
    public static IReadOnlyList<MauiShellDestination> Project(
        ShellCatalog catalog,
        IShellTargetResolver<MauiShellTarget> targets,
        IShellVisibilityEvaluator visibility)
    {
        // The output keeps the projector's order, and ToArray runs resolution once so callers
        // don't repeat it each time they enumerate.
        return ShellCatalogProjector.ResolveDestinations(catalog, visibility, targets)
            .Where(item => item.IsVisible
                           && item.IsResolved
                           && item.Target is not null)
            .Select(item => new MauiShellDestination(
                item.Destination.Id,
                item.Destination.Label,
                item.Destination.IconKey,
                item.Target!.Route,
                item.Target.DeepLink,
                ToAutomationId(item.Destination.Id)))
            .ToArray();
    }

    /// <summary>
    /// Prefixes "shell-" and turns ':', '.' and '_' into '-', so "admin.users_list" becomes
    /// "shell-admin-users-list".
    /// </summary>
    public static string ToAutomationId(string stableId)
    {
        return "shell-" + stableId
            .Replace(':', '-')
            .Replace('.', '-')
            .Replace('_', '-');
    }
}
