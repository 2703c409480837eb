/*
 * Tests Settings against in-memory sections: a flag property rewriting its value, FindSetting
 * pointing at a value and appending a missing key only on request, finding a key in whichever
 * section holds it, and two private readers called by reflection. The constructor rebuilds both
 * sections before every test, because Sections and the Settings singleton are static. The assembly
 * attribute stops test classes from running in parallel, since they all replace the same static
 * INI_File lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TESIniTweaker.Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            INI_File.Sections = new List<StringBuilder>
            {
                new StringBuilder("[General]\r\nShow FPS=0\r\nMax FPS=60\r\n"),
                new StringBuilder("[Weather Clear]\r\nSky Day Color=010,020,030\r\n")
            };
            // Only General's index is set; the weather section is found by searching, in the last
            // test.
            INI_File.SectionGeneral = 0;
        }

        [Fact]
        public void FlagPropertyRewritesItsValueInTheSection()
        {
            // Both directions are checked; the flag is written as 1 or 0.
            Settings.Instance.Show_FPS = true;
            Assert.Contains("Show FPS=1\r\n", INI_File.Sections[0].ToString());
            Settings.Instance.Show_FPS = false;
            Assert.Contains("Show FPS=0\r\n", INI_File.Sections[0].ToString());
        }

        [Fact]
        public void FindSettingPointsAtTheValueAndAppendsAMissingKeyOnlyWhenAsked()
        {
            string general = INI_File.Sections[0].ToString();
            // The returned index is where the value starts, here the "6" of "60".
            Assert.Equal(general.IndexOf("60"), Settings.Instance.FindSetting(0, "Max FPS", true));

            // With false, a missing key gives -1 and the text stays the same.
            Assert.Equal(-1, Settings.Instance.FindSetting(0, "Subtitles", false));
            Assert.Equal(general, INI_File.Sections[0].ToString());

            // With true, "Subtitles=\r\n" is appended, and the index points at the '\r' right
            // after '=', where the empty value would be.
            int index = Settings.Instance.FindSetting(0, "Subtitles", true);
            Assert.Equal(general + "Subtitles=\r\n", INI_File.Sections[0].ToString());
            Assert.Equal('\r', INI_File.Sections[0][index]);
        }

        /// <summary>
        /// ScanSettings' readers are private, and GetInt names MessageBox, so the two readers that
        /// run here are called by reflection, with the snapshot ScanSettings passes them.
        /// </summary>
        private static object Read(string reader, params object[] args) => typeof(Settings)
            .GetMethod(reader, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Settings.Instance, args);

        [Fact]
        public void ReadersFindValuesAfterARepairAndOnAnUnterminatedLastLine()
        {
            INI_File.Sections[0] = new StringBuilder("[General]\r\nAllowYesToAll=\r\nShow FPS=1\r\n");
            string general = INI_File.Sections[0].ToString();
            // The snapshot is taken before GetBool writes the missing 0, yet Show FPS, which comes
            // after the repaired key, still reads as true.
            Assert.Equal(false, Read("GetBool", 0, general, "AllowYesToAll"));
            Assert.Equal(true, Read("GetBool", 0, general, "Show FPS"));
            Assert.Equal("[General]\r\nAllowYesToAll=0\r\nShow FPS=1\r\n", INI_File.Sections[0].ToString());

            // The last line has no line break; GetString must return 12.5, not the default 16.0,
            // and leave the section as it was.
            INI_File.Sections[1] = new StringBuilder("[LightAttenuation]\r\nQuadraticValue=12.5");
            Assert.Equal("12.5", Read("GetString", 1, 0, 0, INI_File.Sections[1].ToString(), "QuadraticValue", "16.0"));
            Assert.Equal("[LightAttenuation]\r\nQuadraticValue=12.5", INI_File.Sections[1].ToString());
        }

        [Fact]
        public void OwnKeyIsFoundInWhicheverSectionHoldsIt()
        {
            int section = -1;
            // Here the returned index is one past the value's first character, so the 11-character
            // value starts at key - 1.
            int key = Settings.Instance.FindSetting("Sky Day Color=", ref section);
            Assert.Equal(1, section);
            Assert.Equal("010,020,030", INI_File.Sections[1].ToString().Substring(key - 1, 11));

            // When no section holds the key, the result is -1 and section is left at 2, the number
            // of sections.
            Assert.Equal(-1, Settings.Instance.FindSetting("Fog Day Color=", ref section));
            Assert.Equal(2, section);
        }
    }
}
