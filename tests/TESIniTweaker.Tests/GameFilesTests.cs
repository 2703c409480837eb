/*
 * Writes small TES3 files into a temp folder and checks how ScanPlugin reads their headers and
 * files them into Master_Files or Plugins. It also checks that archive and game-file lists read
 * from ini sections are written back as the same text, and how all-disabled or empty lists are
 * rebuilt. The constructor registers code page encodings and resets the static lists, since every
 * test fills them. ReadKeys stands in for the key loop of INI_File.Read and feeds each name, flag
 * and comment to Archives.Add or ScanPlugin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace TESIniTweaker.Tests
{
    public class GameFilesTests
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own folder; the trailing
        /// separator lets file names be joined with +.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName + Path.DirectorySeparatorChar;
        private readonly Encoding coding;

        public GameFilesTests()
        {
            // On .NET (Core), GetEncoding(1251) throws unless CodePagesEncodingProvider is
            // registered first.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            coding = Encoding.GetEncoding(1251);
            // These lists are static, and ScanPlugin numbers a new file from their current counts,
            // so they must start empty.
            PluginFile.Master_Files = new List<PluginFile>();
            PluginFile.Plugins = new List<PluginFile>();
            Archives.ArchivesList = new List<Archives>();
        }

        /// <summary>
        /// A TES3 header record: HEDR, then each master as MAST and DATA, then a record ScanPlugin
        /// passes over.
        /// </summary>
        private FileInfo WriteHeader(string name, string author, string description, params string[] masters)
        {
            // Sub-records go to memory first, so the record header can be given their total
            // length.
            MemoryStream data = new MemoryStream();
            BinaryWriter sub = new BinaryWriter(data);
            void SubRecord(string tag, byte[] bytes)
            {
                sub.Write(Encoding.ASCII.GetBytes(tag));
                sub.Write(bytes.Length);
                sub.Write(bytes);
            }
            // 300 bytes matches ScanPlugin's layout: author at offset 8 for 32 bytes, description
            // at 40 for 256 bytes. The zero bytes left over end each string.
            byte[] hedr = new byte[300];
            // Fills the version field, which ScanPlugin skips.
            BitConverter.GetBytes(1.3f).CopyTo(hedr, 0);
            coding.GetBytes(author).CopyTo(hedr, 8);
            coding.GetBytes(description).CopyTo(hedr, 40);
            SubRecord("HEDR", hedr);
            foreach (string master in masters)
            {
                // The trailing zero is cut off by ZeroTerminated. The DATA after each MAST is read
                // and dropped by its length prefix.
                SubRecord("MAST", coding.GetBytes(master + "\0"));
                SubRecord("DATA", BitConverter.GetBytes(123456L));
            }
            using (BinaryWriter file = new BinaryWriter(File.Create(folder + name)))
            {
                file.Write(Encoding.ASCII.GetBytes("TES3"));
                // The size counts only the sub-records; ScanPlugin adds 16 for the tag, size and 8
                // flag bytes, so its loop stops where GMST begins.
                file.Write((int)data.Length);
                file.Write(0L);
                file.Write(data.ToArray());
                // A record after the header, which the loop must not take for a sub-record.
                file.Write(Encoding.ASCII.GetBytes("GMST"));
                file.Write(new byte[12]);
            }
            return new FileInfo(folder + name);
        }

        [Fact]
        public void ScanPluginReadsTheHeaderAndRegistersTheFile()
        {
            // ".ESM" in capitals still marks a master, because the extension check ignores case;
            // as the first master it gets number 0.
            PluginFile.ScanPlugin(true, WriteHeader("Main.ESM", "Автор", "Основной файл"), coding, "Main.ESM", "",
                out string author, out string description, out string masters);
            Assert.Equal(("Автор", "Основной файл", ""), (author, description, masters));

            FileInfo mod = WriteHeader("Mod.esp", "Someone", "A mod", "Main.ESM", "Extra.esm");
            // A plugin is numbered Master_Files.Count + Plugins.Count, here 1 + 0 = 1.
            PluginFile.ScanPlugin(false, mod, coding, "Mod.esp", "note", out author, out description, out masters);
            Assert.Equal(("Someone", "A mod", "Main.ESM, Extra.esm"), (author, description, masters));

            PluginFile master = Assert.Single(PluginFile.Master_Files);
            PluginFile plugin = Assert.Single(PluginFile.Plugins);
            Assert.Equal(("Main.ESM", 0, true, "Автор"), (master.Name, master.Number, master.Enabled, master.Author));
            Assert.Equal(("Mod.esp", 1, false, "note"), (plugin.Name, plugin.Number, plugin.Enabled, plugin.Comment));
            Assert.Equal(("Main.ESM, Extra.esm", "A mod", mod.LastWriteTime), (plugin.Masters, plugin.Description, plugin.Changed));
        }

        /// <summary>
        /// The key loop of INI_File.Read: FindKey with the loop counter less the disabled keys
        /// seen so far, then GetValue for the name and its comment.
        /// </summary>
        private List<(string Name, bool Enabled, string Comment)> ReadKeys(INI_File ini, int section, string key)
        {
            var found = new List<(string, bool, string)>();
            bool enabled = true;
            int disabled = 0, position = 0;
            for (int entry = 0; ; entry++)
            {
                // Subtracting the disabled count lets numbers repeat: #Archive 1 and Archive 1
                // both use number 1, and the test expects b.bsa and c.bsa to both be returned.
                int value = ini.FindKey(section, key, entry - disabled, ref enabled, ref disabled, ref position);
                // A negative index from FindKey ends the list.
                if (value < 0) return found;
                string comment = "";
                found.Add((ini.GetValue(section, value, ref comment), enabled, comment));
            }
        }

        [Fact]
        public void ListsAreReadAndWrittenBackToTheSameText()
        {
            // A disabled entry starts with #. A comment sits on its own line after its entry,
            // between semicolons, and keeps the braces inside it. The blank line at the end must
            // also come back unchanged.
            string archives = "[Archives]\r\nArchive 0=a.bsa\r\n#Archive 1=b.bsa\r\n;{old};\r\nArchive 1=c.bsa\r\n\r\n";
            string gameFiles = "[Game Files]\r\nGameFile0=Main.esm\r\n#GameFile1=Extra.esm\r\nGameFile1=Mod.esp\r\n;my {mod};\r\n";
            INI_File.Sections = new List<StringBuilder> { new StringBuilder(archives), new StringBuilder(gameFiles) };
            INI_File.SectionArchives = 0;
            INI_File.SectionGameFiles = 1;
            INI_File ini = new INI_File(folder + "Morrowind.ini");

            foreach (var (name, enabled, comment) in ReadKeys(ini, 0, "Archive "))
                Archives.Add(name, enabled, comment);
            foreach (var (name, enabled, comment) in ReadKeys(ini, 1, "GameFile"))
                PluginFile.ScanPlugin(enabled, WriteHeader(name, "", ""), coding, name, comment, out _, out _, out _);
            Assert.Equal(new[] { "a.bsa", "b.bsa", "c.bsa" }, Archives.ArchivesList.ConvertAll(a => a.Name));
            Assert.Equal("{old}", Archives.ArchivesList[1].Comment);
            Assert.False(PluginFile.Master_Files[1].Enabled);
            Assert.Equal(("Mod.esp", 2, "my {mod}"), (PluginFile.Plugins[0].Name, PluginFile.Plugins[0].Number, PluginFile.Plugins[0].Comment));

            ini.Write();

            // The file, read as code page 1251, must equal the two original sections joined
            // together, with comments, # marks and the blank line.
            Assert.Equal(archives + gameFiles, File.ReadAllText(folder + "Morrowind.ini", coding));
        }

        [Fact]
        public void DisabledArchivesAreAllFoundAgain()
        {
            // The section holds only its header; RefreshSection rebuilds its entries from
            // ArchivesList.
            INI_File.Sections = new List<StringBuilder> { new StringBuilder("[Archives]\r\n") };
            INI_File.SectionArchives = 0;
            // -1 means there is no game files section.
            INI_File.SectionGameFiles = -1;
            foreach (string name in new[] { "a.bsa", "b.bsa", "c.bsa" })
                Archives.Add(name, false, "");

            INI_File.RefreshSection(0);

            // Disabled archives are expected to be numbered 0, 1, 2 in a row, each with #, and
            // ReadKeys must find all three again as disabled.
            Assert.Equal("[Archives]\r\n#Archive 0=a.bsa\r\n#Archive 1=b.bsa\r\n#Archive 2=c.bsa\r\n", INI_File.Sections[0].ToString());
            var found = ReadKeys(new INI_File("Morrowind.ini"), 0, "Archive ");
            Assert.Equal(new[] { "a.bsa", "b.bsa", "c.bsa" }, found.ConvertAll(f => f.Name));
            Assert.DoesNotContain(found, f => f.Enabled);
        }

        [Fact]
        public void EmptyListsKeepTheirSectionHeaders()
        {
            // General must come through untouched, the archive list is empty, and Game Files holds
            // one plugin.
            INI_File.Sections = new List<StringBuilder> { new StringBuilder("[General]\r\nShow FPS=0\r\n\r\n"),
                new StringBuilder("[Archives]\r\n\r\n"), new StringBuilder("[Game Files]\r\nGameFile0=Mod.esp\r\n\r\n") };
            INI_File.SectionArchives = 1;
            INI_File.SectionGameFiles = 2;
            PluginFile.ScanPlugin(true, WriteHeader("Mod.esp", "", ""), coding, "Mod.esp", "", out _, out _, out _);

            INI_File.RefreshSection(1);
            INI_File.RefreshSection(2);

            // The empty Archives section keeps its header and blank line, while the rebuilt Game
            // Files ends after its last entry with no blank line.
            Assert.Equal("[General]\r\nShow FPS=0\r\n\r\n[Archives]\r\n\r\n[Game Files]\r\nGameFile0=Mod.esp\r\n",
                string.Concat(INI_File.Sections));
        }
    }
}
