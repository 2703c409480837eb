using System.Collections.Generic;
using System.IO;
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
            INI_File.SectionGeneral = 0;
        }

        [Fact]
        public void FlagPropertyRewritesItsValueInTheSection()
        {
            Settings.Instance.Show_FPS = true;
            Assert.Contains("Show FPS=1\r\n", INI_File.Sections[0].ToString());
            Settings.Instance.Show_FPS = false;
            Assert.Contains("Show FPS=0\r\n", INI_File.Sections[0].ToString());
        }

        [Fact]
        public void FindSettingPointsAtTheValueAndAppendsAMissingKeyOnlyWhenAsked()
        {
            string general = INI_File.Sections[0].ToString();
            Assert.Equal(general.IndexOf("60"), Settings.Instance.FindSetting(0, "Max FPS", true));

            Assert.Equal(-1, Settings.Instance.FindSetting(0, "Subtitles", false));
            Assert.Equal(general, INI_File.Sections[0].ToString());

            int index = Settings.Instance.FindSetting(0, "Subtitles", true);
            Assert.Equal(general + "Subtitles=\r\n", INI_File.Sections[0].ToString());
            Assert.Equal('\r', INI_File.Sections[0][index]);
        }

        [Fact]
        public void OwnKeyIsFoundInWhicheverSectionHoldsIt()
        {
            int section = -1;
            int key = Settings.Instance.FindSetting("Sky Day Color=", ref section);
            Assert.Equal(1, section);
            Assert.Equal("010,020,030", INI_File.Sections[1].ToString().Substring(key - 1, 11));

            Assert.Equal(-1, Settings.Instance.FindSetting("Fog Day Color=", ref section));
            Assert.Equal(2, section);
        }
    }
}
