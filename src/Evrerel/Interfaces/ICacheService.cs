/*
 * A cache whose entries are made on a miss and kept until they expire or are removed.
 */
namespace Evrerel.Interfaces;

public interface ICacheService
{
    T GetOrCreate<T>(string key, TimeSpan expiration, Func<T> factory);
    void Remove(string key);
}
