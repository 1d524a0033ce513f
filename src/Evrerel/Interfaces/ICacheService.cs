/*
 * A cache whose entries are made on a miss and kept until expiry, token cancellation or removal.
 */
namespace Evrerel.Interfaces;

public interface ICacheService
{
    T GetOrCreate<T>(string key, TimeSpan expiration, Func<T> factory, CancellationToken expirationToken);
    void Remove(string key);
}
