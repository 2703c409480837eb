/*
 * Checks that the list of Morrowind.ini files and the default index survive a round trip through
 * XML, and that the shipped program settings are read from the test's build folder. Both tests
 * change the process's current directory; xUnit builds a new instance for each test and disposes
 * it afterwards, so Dispose puts back the directory captured when that instance was built.
 */
using System;
using System.IO;
using Xunit;

namespace TESIniTweaker.Tests
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// Captured at construction, before the test body changes the directory.
        /// </summary>
        private readonly string start = Directory.GetCurrentDirectory();

        public void Dispose()
        {
            Directory.SetCurrentDirectory(start);
        }

        [Fact]
        public void ConfigurationListSurvivesSerialization()
        {
            // Each run works in its own new temp folder with a data subfolder, so the XML read
            // back can only be what this run wrote.
            string folder = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            Directory.SetCurrentDirectory(folder);
            // The static Sections list is replaced with an empty one, so nothing left by another
            // test is present.
            INI_File.Sections = new System.Collections.Generic.List<System.Text.StringBuilder>();
            INI_File.Morrowind_INI.Clear();
            INI_File.Morrowind_INI.Add(new INI_File(@"C:\Games\Morrowind\Morrowind.ini", 0));
            INI_File.Morrowind_INI.Add(new INI_File(@"D:\Test\Morrowind.ini", 1));
            // Default is 1 when saving and 0 before loading, so the assert for 1 can only pass if
            // the index came from the XML.
            INI_File.Default = 1;
            INI_File.SerializeToXml();

            INI_File.Morrowind_INI.Clear();
            INI_File.Default = 0;
            INI_File.DeserializeFromXml();

            Assert.Equal(1, INI_File.Default);
            Assert.Equal(2, INI_File.Morrowind_INI.Count);
            Assert.Equal(@"D:\Test\Morrowind.ini", INI_File.Morrowind_INI[1].Path);
            Assert.Equal(1, INI_File.Morrowind_INI[1].Number);
            // AbsPath is expected to be the ini's folder plus "Data Files\":
            // C:\Games\Morrowind\Morrowind.ini gives C:\Games\Morrowind\Data Files\.
            Assert.Equal(@"C:\Games\Morrowind\Data Files\", INI_File.Morrowind_INI[0].AbsPath);
        }

        [Fact]
        public void ShippedProgramSettingsAreRead()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Program_Settings settings = Program_Settings.Instance;
            // Each value is set to the opposite of what the asserts expect, so they can only pass
            // if Deserialize overwrote it.
            settings.AutoLoading = true;
            settings.Language = "English";
            settings.Vis_Archives_Comment = settings.Vis_Masters_Changed = settings.Vis_Plugins_About = false;

            settings.Deserialize();

            Assert.False(settings.AutoLoading);
            Assert.Equal("", settings.Language);
            Assert.Equal(650u, settings.Height);
            Assert.Equal(850u, settings.Width);
            Assert.True(settings.Vis_Archives_Comment && settings.Vis_Masters_Changed && settings.Vis_Plugins_About);
        }
    }
}
