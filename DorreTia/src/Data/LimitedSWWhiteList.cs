/*
 * Lists seven model name strings in one shared static array.
 */
namespace DorreTia.Data
{
    public class LimitedSWWhiteList
    {
        public static string[] WhiteList = { "P2418HT", "UP3218K", "UP3218KA", "P1917S", "E1916HV", "E2016HV", "E1715S" };
    }
}
