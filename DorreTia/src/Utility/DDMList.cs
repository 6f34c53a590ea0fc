namespace DorreTia.Utility
{
    public static class DDMList
    {
        /// <summary>
        /// UI languages; English is 12, the settings' default.
        /// </summary>
        public enum Language
        {
            Lan_de_DE = 0,
            Lan_es_ES = 1,
            Lan_fr_CA = 2,
            Lan_fr_FR = 3,
            Lan_ja_JP = 4,
            Lan_pt_BR = 5,
            Lan_ru_RU = 6,
            Lan_zh_TW = 7,
            Lan_zh_CN = 8,
            Lan_it_IT = 9,
            Lan_ko_KR = 10,
            Lan_en_US = 12,
        }
    }
}
