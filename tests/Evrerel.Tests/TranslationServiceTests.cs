/*
 * Tests the translation service that AddEvrerelTranslateService registers, over substitutes for
 * preferences, the cache factory and the text store. Services() sets up those substitutes: "fr" is
 * the current language, the cache named "Lang" runs whatever factory it is given, and only French
 * has a dictionary. Each test resolves its own service, then checks the strings returned and which
 * calls reached the cache and the store.
 */
using Evrerel.Interfaces;
using Evrerel.Translation;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using NSubstitute.ReturnsExtensions;
using Xunit;

namespace Evrerel.Tests;

public class TranslationServiceTests
{
    private readonly IPreferenceService _preference = Substitute.For<IPreferenceService>();
    private readonly ICacheService _cache = Substitute.For<ICacheService>();
    private readonly IMultiLanguageContext _context = Substitute.For<IMultiLanguageContext>();

    private IServiceCollection Services()
    {
        var factory = Substitute.For<ICacheFactory>();
        factory.GetCache("Lang").Returns(_cache);
        // The cache calls the factory it is handed and returns that result, so nothing is kept and
        // every lookup reaches GetMultiLanguages.
        _cache.GetOrCreate(default!, default, Arg.Any<Func<IDictionary<string, string>?>>(), default)
            .ReturnsForAnyArgs(call => call.Arg<Func<IDictionary<string, string>?>>()());
        // The empty code maps to a bare "{0}", which the formatting test uses.
        _context.GetMultiLanguages("fr").Returns(new Dictionary<string, string> { ["Total"] = "Total: {0}", [""] = "{0}" });
        _context.GetValidLanguages().Returns(["en", "fr"]);
        // Null for every pair means each language counts as lacking every code unless a test
        // overrides one pair.
        _context.GetValue(default!, default!).ReturnsNullForAnyArgs();
        _preference.Language.Returns("fr");
        return new ServiceCollection().AddSingleton(_preference).AddSingleton(factory).AddSingleton(_context);
    }

    private ITranslationService Resolve()
        => Services().AddEvrerelTranslateService().BuildServiceProvider().GetRequiredService<ITranslationService>();

    [Fact]
    public void Registration_AddsTransientServiceAndKeepsAnEarlierOne()
    {
        var provider = Services().AddEvrerelTranslateService().BuildServiceProvider();
        Assert.IsType<TranslationService>(provider.GetRequiredService<ITranslationService>());
        // Two resolutions give two instances, which shows a transient lifetime.
        Assert.NotSame(provider.GetRequiredService<ITranslationService>(), provider.GetRequiredService<ITranslationService>());

        var earlier = Substitute.For<ITranslationService>();
        // An implementation registered before the call is still the one resolved, so registering
        // does not replace it.
        provider = Services().AddSingleton(earlier).AddEvrerelTranslateService().BuildServiceProvider();
        Assert.Same(earlier, provider.GetRequiredService<ITranslationService>());
    }

    [Fact]
    public void Translate_ReadsTheLanguagesDictionaryCachedForADay()
    {
        var service = Resolve();
        Assert.Equal("Total: {0}", service.Translate("Total"));
        // The French dictionary is read under key "Lang.fr" with a one-day expiry. With language "
        // ", where the store has no entry, the code itself comes back.
        _cache.Received(1).GetOrCreate("Lang.fr", TimeSpan.FromDays(1), Arg.Any<Func<IDictionary<string, string>?>>(), Arg.Any<CancellationToken>());
        Assert.Equal("Total", service.TranslateTo("Total", " "));
    }

    [Fact]
    public void TranslateFormat_FillsPlaceholdersButNotForAnEmptyCode()
    {
        var service = Resolve();
        Assert.Equal("Total: 5", service.TranslateFormat("Total", 5));
        // With an empty code, "{0}" comes back unfilled even though an argument is given.
        Assert.Equal("{0}", service.TranslateFormatTo("", "fr", 5));
    }

    /// <summary>
    /// Only the last dot-separated segment is kept, and its words are spaced. "Orders.Edit.Title"
    /// gives "Edit", a capital run stays whole ("HTML Parser"), and a digit starts a new word
    /// ("Page 2").
    /// </summary>
    [Theory]
    [InlineData("Orders.CustomerName", "Customer Name")]
    [InlineData("Orders.Edit.Title", "Edit")]
    [InlineData("HTMLParser", "HTML Parser")]
    [InlineData("Page2", "Page 2")]
    public void GenerateDefaultLanguageValue_SpacesTheLastSegmentsWords(string code, string expected)
        => Assert.Equal(expected, Resolve().GenerateDefaultLanguageValue(code));

    [Fact]
    public void GenerateDefaultLanguageValue_WritesOnlyToLanguagesThatLackTheCode()
    {
        var service = Resolve();
        // A last segment that starts in lower case gives "" and writes nothing.
        Assert.Equal("", service.GenerateDefaultLanguageValue("Orders.colNames"));
        _context.DidNotReceiveWithAnyArgs().SetValue(default!, default!, default!);

        // "fr" now holds the code, but its cached dictionary lacks it, so the generated text comes
        // back. Only "en" is written, and the token of the one "Lang.fr" lookup is cancelled,
        // which evicts a token-backed entry.
        _context.GetValue("fr", "Orders.CustomerName").Returns("Nom du client");
        Assert.Equal("Customer Name", service.TranslateTo("Orders.CustomerName", "fr"));
        _context.Received(1).SetValue("en", "Orders.CustomerName", "Customer Name");
        _cache.Received(1).GetOrCreate("Lang.fr", TimeSpan.FromDays(1), Arg.Any<Func<IDictionary<string, string>?>>(), Arg.Is<CancellationToken>(t => t.IsCancellationRequested));
        _context.ReceivedWithAnyArgs(1).SetValue(default!, default!, default!);
    }

    [Fact]
    public void GetUserLanguage_FallsBackToEnglish()
    {
        _preference.GetPreferenceValue("lang", "ann").Returns("de");
        _preference.GetPreferenceValue("lang", "bob").ReturnsNull();
        var service = Resolve();
        Assert.Equal("de", service.GetUserLanguage("ann"));
        // A stored user value wins. With none, the result is "en", not the current "fr".
        Assert.Equal("en", service.GetUserLanguage("bob"));
    }

    [Fact]
    public void ClearCaches_RemovesExactlyTheGivenKeys()
    {
        var service = Resolve();
        // An empty array removes nothing, and one key gives exactly one Remove for that key.
        service.ClearCaches([]);
        service.ClearCaches(["Lang.fr"]);
        _cache.Received(1).Remove("Lang.fr");
        _cache.ReceivedWithAnyArgs(1).Remove(default!);
    }
}
