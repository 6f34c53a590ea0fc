/*
 * Nests a power-nap mode enum whose uppercase names alias its two values.
 */
namespace DorreTia.Utility
{
    public class OthersStructure
    {
        public enum PowerNapMode
        {
            ReduceBrightness,
            PutDisplaySleep,
            /// <summary>
            /// Aliases share values, so BACKLIGHTOFF equals ReduceBrightness (0).
            /// </summary>
            BACKLIGHTOFF = ReduceBrightness,
            DISPLAYSLEEP = PutDisplaySleep,
        }
    }
}
