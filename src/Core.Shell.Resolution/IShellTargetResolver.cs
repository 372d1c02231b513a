using System.Diagnostics.CodeAnalysis;
using Core.Shell.Contracts;

namespace Core.Shell.Resolution;

/// <summary>Gives a destination's platform target, or none.</summary>
public interface IShellTargetResolver<TTarget>
{
    bool TryResolve(ShellDestination destination, [MaybeNullWhen(false)] out TTarget target);
}
