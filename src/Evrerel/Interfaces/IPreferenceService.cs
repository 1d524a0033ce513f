/*
 * The caller's preferences: the current language, and a user's stored value for a key or null.
 */
namespace Evrerel.Interfaces;

public interface IPreferenceService
{
    string Language { get; }
    string? GetPreferenceValue(string key, string userId);
}
