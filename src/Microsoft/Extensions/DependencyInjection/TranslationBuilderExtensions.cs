/*
 * Registers the translation service as transient, leaving any earlier ITranslationService
 * registration in place.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Evrerel.Translation;

namespace Microsoft.Extensions.DependencyInjection;

public static class TranslationBuilderExtensions
{
    public static IServiceCollection AddEvrerelTranslateService(this IServiceCollection services)
    {
        services.TryAddTransient<ITranslationService, TranslationService>();
        return services;
    }
}
