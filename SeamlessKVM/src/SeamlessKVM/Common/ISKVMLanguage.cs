/*
 * Language lookup contract and the supported languages. changeLanguage returns a language and
 * saves by default, and preferred is the last enum member.
 */
namespace SeamlessKVM.Common
{
    public interface ILanguageLibrary
    {
        SKVMLanguages changeLanguage(SKVMLanguages language, bool save = true);

        string GetLocalizationString(string key, SKVMLanguages language);

        string FindResourceString(string key);
    }

    public enum SKVMLanguages
    {
        en,
        de,
        es,
        fr,
        ja_JP,
        pt_BR,
        ru_RU,
        zh_CN,
        zh_TW,
        ko_KR,
        it_IT,
        preferred,
    }
}
