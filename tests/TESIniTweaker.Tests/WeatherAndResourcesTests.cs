/*
 * Checks that INI_Weather.ScanSections finds a weather section by its bracketed header in the
 * default ini entry, and that the Russian resources have the same keys as the neutral ones.
 * Morrowind_INI gets a single entry with Default 0, because ScanSections searches through the
 * default entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using Xunit;

namespace TESIniTweaker.Tests
{
    public class WeatherAndResourcesTests
    {
        [Fact]
        public void WeatherSectionsAreFoundByHeader()
        {
            INI_File.Sections = new List<StringBuilder>
            {
                new StringBuilder("[General]\r\nShow FPS=0\r\n"),
                new StringBuilder("[Weather Rain]\r\nSky Day Color=010,020,030\r\n"),
                new StringBuilder("[Weather clear]\r\nSky Day Color=100,110,120\r\n")
            };
            INI_File.Morrowind_INI.Clear();
            INI_File.Morrowind_INI.Add(new INI_File("Morrowind.ini", 0));
            INI_File.Default = 0;

            // "[Weather clear]" with a small c is found for "Weather Clear", so the header match
            // is expected to ignore case; a missing section gives -1.
            Assert.Equal(2, INI_Weather.Instance.ScanSections("Weather Clear"));
            Assert.Equal(1, INI_Weather.Instance.ScanSections("Weather Rain"));
            Assert.Equal(-1, INI_Weather.Instance.ScanSections("Weather Snow"));
        }

        [Fact]
        public void ResourcesHoldEveryKeyInBothLanguages()
        {
            ResourceManager rm = new ResourceManager("TESIniTweaker.TESIniTweaker", typeof(INI_File).Assembly);
            Assert.Equal("Настройки игры", rm.GetString("GameSettingsHeader", CultureInfo.CreateSpecificCulture("ru-RU")));
            Assert.Equal("Game settings", rm.GetString("GameSettingsHeader", CultureInfo.CreateSpecificCulture("en-US")));

            IEnumerable<string> Keys(CultureInfo culture) =>
                rm.GetResourceSet(culture, true, false).Cast<DictionaryEntry>().Select(e => (string)e.Key).OrderBy(k => k);
            Assert.Equal(Keys(CultureInfo.InvariantCulture), Keys(CultureInfo.GetCultureInfo("ru-RU")));
        }
    }
}
