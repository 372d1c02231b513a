namespace Core.Shell.Contracts;

/// <summary>The app's navigation destinations, in order.</summary>
public sealed record ShellCatalog(IReadOnlyList<ShellDestination> Destinations);

public sealed record ShellDestination(string Id, string Label, string IconKey);
