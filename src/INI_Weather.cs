using System;

namespace TESIniTweaker
{
    /// <summary>
    /// Секции погод загруженного ini-файла и цвет, прочитанный окном погоды последним.
    /// </summary>
    public sealed class INI_Weather
    {
        private static INI_Weather instance = null;
        //Private constructor to prevent instance construction
        private INI_Weather() { }

        //Singleton Instance
        public static INI_Weather Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new INI_Weather();
                }

                return instance;
            }
        }

        // Индексы секций [Weather ...] в INI_File.Sections, -1 если секции нет
        public Int32 SectionWeatherClear;
        public Int32 SectionWeatherCloudy;
        public Int32 SectionWeatherFoggy;
        public Int32 SectionWeatherOvercast;
        public Int32 SectionWeatherRain;
        public Int32 SectionWeatherThunderstorm;
        public Int32 SectionWeatherAshstorm;
        public Int32 SectionWeatherBlight;
        public Int32 SectionWeatherSnow;
        public Int32 SectionWeatherBlizzard;

        public Byte Red;
        public Byte Green;
        public Byte Blue;

        /// <summary>
        /// Index of the section headed [name] in the loaded file, or -1.
        /// </summary>
        public Int32 ScanSections(String name)
        {
            return INI_File.Morrowind_INI[INI_File.Default].FindSection("[" + name + "]");
        }
    }
}
