/*
 * Mutable holder for player settings: sensitivity, controls direction as an int, and music and
 * sound volumes, all set in the constructor and changeable afterwards.
 */
namespace Tordalor
{
    public class Options
    {
        public Options(float parSensibility, int parControlsDirection, float parMusicVolume, float parSoundsVolume)
        {
            Sensibility = parSensibility;
            ControlsDirection = parControlsDirection;
            MusicVolume = parMusicVolume;
            SoundsVolume = parSoundsVolume;
        }

        public float Sensibility { get; set; }
        public int ControlsDirection { get; set; }
        public float MusicVolume { get; set; }
        public float SoundsVolume { get; set; }
    }
}
