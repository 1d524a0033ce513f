/*
 * The cache members of a service that a caller may call to drop what it has cached.
 */
namespace Evrerel.Interfaces;

public interface ICacheClearable
{
    void ResetCache();
    void ClearCaches(string[] keys);
}
