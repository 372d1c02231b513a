/*
 * Decides whether one navigation destination should be shown.
 */
using Core.Shell.Contracts;

namespace Core.Shell.Resolution;

public interface IShellVisibilityEvaluator
{
    bool IsVisible(ShellDestination destination);
}
