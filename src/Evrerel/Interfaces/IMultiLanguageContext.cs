/*
 * The caller's store of texts: per language, a dictionary from message code to text.
 */
namespace Evrerel.Interfaces;

public interface IMultiLanguageContext
{
    IDictionary<string, string>? GetMultiLanguages(string lang);
    IEnumerable<string> GetValidLanguages();
    string? GetValue(string lang, string code);
    void SetValue(string lang, string code, string value);
}
