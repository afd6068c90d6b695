/*
 * Platform locale contract: read the current locale, apply it, or force a given language.
 */
namespace SollaRia.Helpers
{
    public interface ILocale
    {
        string GetCurrent();

        void SetLocale();

        void OverideLocale(string lang);
    }
}
