/*
 * Pairs a language name with its code; ToString shows only the name.
 */
namespace BelleNex.Util
{
    class LanguageTTS
    {
        public string lang;
        public string langCode;
        public override string ToString() {
            return lang;
        }
    }
}
