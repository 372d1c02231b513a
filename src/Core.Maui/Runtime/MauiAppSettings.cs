using System.Collections.Generic;
using Microsoft.Maui.Storage;
using System.Text.Json;

namespace Core.Maui.Runtime;

public sealed record MauiAppSettings(
    string? BaseUrl,
    string? ApiKey,
    string BaseUrlSource,
    string ApiKeySource,
    IReadOnlyList<string> AppliedFiles);

/// <summary>
/// Later files override earlier ones key by key, and environment variables then override the files.
/// A source stays "none" when nothing set it.
/// </summary>
public static class MauiAppSettingsLoader
{
    public static MauiAppSettings Load(
        string sectionName,
        string[] appSettingFiles,
        string[] baseUrlEnvNames,
        string[] apiKeyEnvNames)
    {
        string? baseUrl = null;
        string? apiKey = null;
        var baseUrlSource = "none";
        var apiKeySource = "none";
        var appliedFiles = new List<string>();

        foreach (var fileName in appSettingFiles)
        {
            ApplyBundledSettings(sectionName, fileName, ref baseUrl, ref apiKey, ref baseUrlSource, ref apiKeySource, appliedFiles);
        }

        foreach (var envName in baseUrlEnvNames)
        {
            var envValue = Environment.GetEnvironmentVariable(envName);
            if (!string.IsNullOrWhiteSpace(envValue))
            {
                baseUrl = envValue;
                baseUrlSource = $"env:{envName}";
                // The first non-blank name in the list wins.
                break;
            }
        }

        foreach (var envName in apiKeyEnvNames)
        {
            var envValue = Environment.GetEnvironmentVariable(envName);
            if (!string.IsNullOrWhiteSpace(envValue))
            {
                apiKey = envValue;
                apiKeySource = $"env:{envName}";
                break;
            }
        }

        return new MauiAppSettings(baseUrl, apiKey, baseUrlSource, apiKeySource, appliedFiles);
    }

    private static void ApplyBundledSettings(
        string sectionName,
        string fileName,
        ref string? baseUrl,
        ref string? apiKey,
        ref string baseUrlSource,
        ref string apiKeySource,
        ICollection<string> appliedFiles)
    {
        try
        {
            // Blocks on the async open, so Load stays synchronous.
            using var stream = FileSystem.OpenAppPackageFileAsync(fileName).GetAwaiter().GetResult();
            using var document = JsonDocument.Parse(stream);
            // A file is listed as applied once it parses, even if it lacks the section.
            appliedFiles.Add(fileName);

            if (!document.RootElement.TryGetProperty(sectionName, out var section))
            {
                return;
            }

            if (section.TryGetProperty("BaseUrl", out var baseUrlElement))
            {
                // A JSON null clears a value from an earlier file. A non-string value throws into
                // the catch below, which also skips this file's ApiKey.
                baseUrl = baseUrlElement.GetString();
                baseUrlSource = $"bundle:{fileName}";
            }

            if (section.TryGetProperty("ApiKey", out var apiKeyElement))
            {
                apiKey = apiKeyElement.GetString();
                apiKeySource = $"bundle:{fileName}";
            }
        }
        catch
        {
            // A missing or unreadable bundled settings file is skipped.
        }
    }
}
