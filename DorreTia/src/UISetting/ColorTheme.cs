/*
 * Defines two color themes, Dark as 0 and Light as 1, each with an alias sharing its value.
 */
namespace DorreTia.UISetting
{
    public enum ColorTheme
    {
        Dark = 0,
        Light = 1,
        // The UI's (071) spelling.
        DarkMode = Dark,
        LightMode = Light,
    }
}
