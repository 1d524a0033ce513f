/*
 * A caller of the library: prints the text of each code given after the language.
 */
using Evrerel.Interfaces;
using Evrerel.Translation;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;

// Builds a container whose current language is args[0], whose named caches all come from the
// memory cache, and whose texts come from the in-memory store. The translation service resolved
// from it then translates each later argument in turn.
var translator = new ServiceCollection()
    .AddMemoryCache()
    .AddSingleton<IPreferenceService>(new Preferences(args[0]))
    .AddSingleton<ICacheFactory, MemoryCacheFactory>()
    .AddSingleton<IMultiLanguageContext, LanguageStore>()
    .AddEvrerelTranslateService()
    .BuildServiceProvider()
    .GetRequiredService<ITranslationService>();

foreach (var code in args[1..])
    Console.WriteLine(translator.Translate(code));

record Preferences(string Language) : IPreferenceService
{
    /// <summary>
    /// Holds no per-user values, so every lookup by key and user returns null.
    /// </summary>
    public string? GetPreferenceValue(string key, string userId) => null;
}

class MemoryCacheFactory(IMemoryCache cache) : ICacheFactory, ICacheService
{
    /// <summary>
    /// Every name gets this same object, so all named caches share the one IMemoryCache and its key
    /// space.
    /// </summary>
    public ICacheService GetCache(string name) => this;

    public T GetOrCreate<T>(string key, TimeSpan expiration, Func<T> factory, CancellationToken expirationToken)
        => cache.GetOrCreate(key, entry =>
        {
            // An entry expires after the given span, or earlier once expirationToken is cancelled,
            // because the CancellationChangeToken evicts it.
            entry.AbsoluteExpirationRelativeToNow = expiration;
            entry.AddExpirationToken(new CancellationChangeToken(expirationToken));
            return factory();
        })!;

    public void Remove(string key) => cache.Remove(key);
}

class LanguageStore : IMultiLanguageContext
{
    private readonly Dictionary<string, Dictionary<string, string>> _texts = new()
    {
        ["en"] = new() { ["Orders.CustomerName"] = "Customer name" },
        ["fr"] = new() { ["Orders.CustomerName"] = "Nom du client" },
    };

    public IDictionary<string, string>? GetMultiLanguages(string lang) => _texts.GetValueOrDefault(lang);
    public IEnumerable<string> GetValidLanguages() => _texts.Keys;
    /// <summary>
    /// Indexes _texts[lang] directly, so a language other than "en" or "fr" throws
    /// KeyNotFoundException rather than returning null; SetValue does the same.
    /// </summary>
    public string? GetValue(string lang, string code) => _texts[lang].GetValueOrDefault(code);
    public void SetValue(string lang, string code, string value) => _texts[lang][code] = value;
}
