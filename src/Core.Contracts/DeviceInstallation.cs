namespace Core.Contracts;

/// <summary>A device's push registration: its id, its push token and the tags it listens to.</summary>
public sealed record DeviceInstallation(string DeviceId, string PushToken, IReadOnlyList<string> Tags);
