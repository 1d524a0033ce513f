/*
 * Looks up a message code's text in a per-language dictionary and falls back to a readable default
 * when none is found. Each dictionary is cached for a day under "Lang." plus the language. The
 * default comes from the code's last dot segment and is written to every valid language that lacks
 * it. After that, the shared static reset token, which every cached dictionary is tied to, is
 * cancelled and replaced. Formatting passes the looked-up text through string.Format, and
 * ClearCaches drops entries by their exact keys.
 */
using System.Text.RegularExpressions;
using Evrerel.Interfaces;

namespace Evrerel.Translation;

public interface ITranslationService: ICacheClearable
{
    public string CurrentLanguage { get; }
    string Translate(string code);
    string TranslateTo(string code, string lang);
    string TranslateFormat(string code, params object[] fmts);
    string TranslateFormatTo(string code, string lang, params object[] fmts);
    string GenerateDefaultLanguageValue(string code);
    string GetUserLanguage(string userId);
}

public class TranslationService : ITranslationService
{
    private readonly IPreferenceService _preference;
    private readonly ICacheService _cache;
    private readonly IMultiLanguageContext _langService;

    public TranslationService( IPreferenceService preference, ICacheFactory memoryCache, IMultiLanguageContext languageService )
    {
        _preference = preference;
        _cache = memoryCache.GetCache("Lang");
        _langService = languageService;
    }

    public string CurrentLanguage => _preference.Language;
        
    public string Translate( string code ) => TranslateTo(code, CurrentLanguage);

    public string TranslateTo( string code, string lang )
    {
        // A blank language skips the lookup and returns the code unchanged.
        if (string.IsNullOrWhiteSpace(lang))
            return code;

        // The language context is called only on a cache miss, and the result is reused for one
        // day or until ResetCache cancels the token.
        CancellationToken resetToken;
        lock (_resetLock) resetToken = _resetCacheToken.Token;
        var langs = _cache.GetOrCreate("Lang." + lang, TimeSpan.FromDays(1), () => _langService.GetMultiLanguages(lang), resetToken);

        if (langs != null && langs.TryGetValue(code, out var v))
            return v;

        return GenerateDefaultLanguageValue(code);
    }
    
    public string GenerateDefaultLanguageValue(string? code)
    {
        if (string.IsNullOrEmpty(code))
            return "";
        
        var value = "";
        var namePart = code.Split('.');
        var name = namePart[^1];
        
        // For "Orders.CustomerName" the value is "Customer Name"; a final "colNames" yields an
        // empty string and writes nothing.
        if (name is not "colNames")
        {
            // A trailing Title uses the segment before it, so "Orders.Edit.Title" gives "Edit".
            if (name == "Title" && namePart.Length >= 3)
                name = namePart[^2];

            // Spaces go between an acronym and a capitalised word ("HTMLParser" to "HTML Parser"),
            // before a capital that follows a non-capital, and after a letter followed by a
            // non-letter ("Page2" to "Page 2").
            var rgx = new Regex(
                @"
                        (?<=[A-Z])(?=[A-Z][a-z]) |
                         (?<=[^A-Z])(?=[A-Z]) |
                         (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);

            var languages = _langService.GetValidLanguages();
            value = rgx.Replace(name, " ");
            foreach (var lang in languages)
            {
                if(_langService.GetValue(lang, code) is null) 
                    _langService.SetValue(lang, code, value);
            }
        }

        ResetCache();
        return value;
    }

    public string TranslateFormat(string code, params object[] fmts)
        => TranslateFormatTo(code, CurrentLanguage, fmts);

    public string TranslateFormatTo( string code, string lang, params object[] fmts )
    {
        var result = TranslateTo(code, lang);
        
        // An empty code skips formatting, so its result is returned as is.
        if (!string.IsNullOrEmpty(code))
            result = string.Format(result, fmts);

        return result;
    }

    /// <summary>
    /// A missing preference falls back to "en".
    /// </summary>
    public string GetUserLanguage(string userId) => _preference.GetPreferenceValue("lang", userId) ?? "en";
    
    private static CancellationTokenSource _resetCacheToken = new();
    private static readonly Lock _resetLock = new();

    public void ResetCache()
    {
        lock (_resetLock)
        {
            if (_resetCacheToken != null
                && !_resetCacheToken.IsCancellationRequested
                && _resetCacheToken.Token.CanBeCanceled)
            {
                _resetCacheToken.Cancel();
                _resetCacheToken.Dispose();
            }

            _resetCacheToken = new CancellationTokenSource();
        }
    }

    public void ClearCaches(string[] keys)
    {
        // A null array throws here; an empty one removes nothing.
        if (keys.Length > 0)
        {
            foreach (var key in keys)
                _cache.Remove(key);
        }
    }
}
