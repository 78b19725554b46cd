using System;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// Represents the sound pressure level at the given frequency.
    /// </summary>
    [Serializable]
    public class AudioDataSet
    {
        /// <summary>
        /// Constructor don't have parameterless constructor
        /// </summary>
        /// <param name="frequency"></param>
        /// <param name="minSPLevel"></param>
        /// <param name="maxSPLevel"></param>
        public AudioDataSet(int frequency, int? minSPLevel, int? maxSPLevel)
        {
            // Frequency is in Hz. Either sound-pressure bound may be null when no level is set for
            // that frequency.
            Frequency = frequency;
            // No check is made that MinSPLevel is at most MaxSPLevel. For example, 1000 Hz with
            // min 80 and max 20 is accepted as given.
            MinSPLevel = minSPLevel;
            MaxSPLevel = maxSPLevel;
        }

        /// <summary>
        /// Frequency in Hz
        /// </summary>
        public int Frequency
        {
            get; set;
        }
        /// <summary>
        /// Sound prezssure min level 
        /// </summary>
        public int? MinSPLevel
        {
            get; set;
        }
        /// <summary>
        /// Sound pressure max level
        /// </summary>
        public int? MaxSPLevel
        {
            get; set;
        }
    }
}
