/*
 * Hands out the caller's named caches.
 */
namespace Evrerel.Interfaces;

public interface ICacheFactory
{
    ICacheService GetCache(string name);
}
