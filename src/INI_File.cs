/*
 * Reads a game ini file in code page 1251, cuts its text into sections at each '[' character, and
 * walks the archive and game-file keys, passing each found entry to Archives.Add or
 * PluginFile.ScanPlugin. Write rebuilds those two sections from the Archives and PluginFile lists
 * and saves every section back in order. The known ini paths and the default choice are kept in a
 * static list that DeserializeFromXml fills from data/ini_files.xml and SerializeToXml writes
 * back. The raw text, the sections and the section indices are static, so all instances share
 * them; Sections must exist before an instance is built with a path, and Read must set the section
 * indices before Write uses them.
 */
namespace TESIniTweaker
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;

    internal class INI_File
    {
        /// <summary>
        /// Known ini files, filled by DeserializeFromXml; code indexes it both by position and by
        /// an entry's Number, which agree only when Numbers run 0, 1, 2 in file order.
        /// </summary>
        public static List<INI_File> Morrowind_INI = new List<INI_File>();
        public int Number;
        public string AbsPath;
        /// <summary>
        /// Whole text of the last file read; SectionsRegistration slices it into Sections.
        /// </summary>
        public static string INI_Input;
        /// <summary>
        /// Indices into Sections set by Read; -1 means that header was not found.
        /// </summary>
        public static int SectionArchives;
        public static int SectionGameFiles;
        public static int SectionGeneral;
        public static int SectionLightAttenuation;
        public static int SectionPixelWater;
        /// <summary>
        /// Sections of the last file read, in file order; Write joins them back, with only the
        /// archive and game-file sections rebuilt.
        /// </summary>
        public static List<StringBuilder> Sections;

        public INI_File()
        {
            Path = "Default.txt";
        }

        public INI_File(string _Path)
            : this()
        {
            Path = _Path;
			// Needs Sections to be already created, which DeserializeFromXml does just before
			// building each instance.
			Sections.Capacity = 41;
        }

        public INI_File(string _Path, int _Number)
            : this(_Path)
        {
            Number = _Number;
        }

        /// <summary>
        /// Items are added in list order, so a combo box index equals an index into Morrowind_INI,
        /// and Default can be selected directly.
        /// </summary>
        public static void LoadComboBox_GamePath(ComboBox FilePathes)
        {
            for (int i = 0; i < Morrowind_INI.Count; i++)
            {
                FilePathes.Items.Add(Morrowind_INI[i].Path);
            }
            FilePathes.SelectedIndex = Default;
        }

        /// <summary>
        /// Shows only the last entry of Morrowind_INI, so the caller must add the new entry before
        /// calling this.
        /// </summary>
        public static void AddElementToComboBox(ComboBox FilePathes, string path)
        {
            FilePathes.Items.Add(Morrowind_INI[Morrowind_INI.Count - 1].Path);
            FilePathes.SelectedIndex = Default;
        }

        /// <summary>
        /// Reads the file at Path, splits it into sections, finds five known headers, then scans
        /// archives and game files in that order; each stage reports its own errors with a message
        /// and does not throw.
        /// </summary>
        public void Read()
        {
            Encoding encoding;
            StreamReader reader = null;

			try
			{
				encoding = Encoding.GetEncoding(1251);
				reader = new StreamReader(Path, encoding);
				INI_Input = reader.ReadToEnd();
				reader.Close();
			}
			catch (FileLoadException)
			{
				MessageBox.Show(Morrowind_INI[Default].Path + Settings.Instance.GetMessage("Error_CannotReadFile"));
				return;
			}
			catch (FileNotFoundException)
			{
                // A missing file turns off AutoLoading and saves that setting before the message
                // is shown.
                Program_Settings.Instance.AutoLoading = false;
                Program_Settings.Instance.Serialize();
				MessageBox.Show(Morrowind_INI[Default].Path + Settings.Instance.GetMessage("Error_FileMissing"));
				return;
			}
			catch (Exception ex)
			{
				MessageBox.Show(Settings.Instance.GetMessage("UnknownError") + ex.Message);
				return;
			}
			finally
			{
				// Closes the file also when reading it threw.
				if (reader != null) reader.Close();
			}

            // Runs only when reading succeeded, so neither null nor the previous file's text is
            // parsed.
            SectionsRegistration();

            // Each lookup both stores the static index and reports a missing header; the scan
            // below still runs for the sections that were found.
            if ((SectionArchives = FindSection("[Archives]")) == -1)
            {
                MessageBox.Show(Settings.Instance.GetMessage("Error_SectionNotFound") + "[Archives]!");
            }
            if ((SectionGameFiles = FindSection("[Game Files]")) == -1)
            {
                MessageBox.Show(Settings.Instance.GetMessage("Error_SectionNotFound") + "[Game Files]!");
            }
            if ((SectionGeneral = FindSection("[General]")) == -1)
            {
                MessageBox.Show(Settings.Instance.GetMessage("Error_SectionNotFound") + "[General]!");
            }
            if ((SectionLightAttenuation = FindSection("[LightAttenuation]")) == -1)
            {
                MessageBox.Show(Settings.Instance.GetMessage("Error_SectionNotFound") + "[LightAttenuation]!");
            }
            if ((SectionPixelWater = FindSection("[PixelWater]")) == -1)
            {
                MessageBox.Show(Settings.Instance.GetMessage("Error_SectionNotFound") + "[PixelWater]!");
            }
            // Each index is at least -1, so the sum is -5 only when all five headers are missing,
            // and nothing is left to scan.
            if (SectionArchives + SectionGameFiles + SectionGeneral + SectionLightAttenuation + SectionPixelWater == -5)
            {
                MessageBox.Show("Что ты мне вообще пытаешься подсунуть?! Сейчас упаду с ошибкой!");
                return;
            }

            // Names of missing files are gathered into one comma-separated list, so a single
            // message reports them all.
            int NumArchives = 0;
            int NumGameFiles = 0;
            string strArchives = "";

            bool enabled = true;
            int disabled = 0;
            int Position = 0;

            string Comment = "";

            // A missing section leaves nothing to scan.
            for (int archive = 0; SectionArchives != -1; archive++)
            {
                try
                {
                    // Position carries forward between calls, so keys are matched in file order
                    // and a later search never finds an earlier key again. Enabled keys are
                    // numbered without the disabled ones, as in the game files loop below.
                    int value = this.FindKey(SectionArchives, "Archive ", archive - disabled, ref enabled, ref disabled, ref Position);

                    // A negative result means neither the enabled nor the disabled form of the
                    // next key exists after Position, so the list has ended.
                    if (value < 0)
                    {
                        if (NumArchives > 0)
                        {
                            MessageBox.Show(Settings.Instance.GetMessage("Error_FileNotFound") + strArchives + ".");
                        }
                        break;
                    }

                    // Besides the value, GetValue may fill Comment from a ";...;" line that
                    // follows the entry.
                    string archive_name = this.GetValue(SectionArchives, value, ref Comment);

                    // AbsPath already ends with a backslash, so archive_name is joined directly
                    // onto it.
                    FileInfo fi = new FileInfo(Morrowind_INI[Default].AbsPath + archive_name);

                    // A missing directory ends the whole scan through the catch below, while a
                    // missing file is only recorded and the loop moves on.
                    if (!fi.Directory.Exists)
                    {
                        throw (new DirectoryNotFoundException(Settings.Instance.GetMessage("Error_DataFilesNotFound")));
                    }
                    if (!fi.Exists)
                    {
                        throw (new FileNotFoundException(archive_name));
                    }

                    Archives.Add(archive_name, enabled, Comment);
                }
				catch (FileNotFoundException fnfex)
				{
					// For missing a.bsa then b.bsa, the list becomes "a.bsa", then "a.bsa, b.bsa".
					NumArchives++;
                    if (NumArchives > 1)
					{
						strArchives += ", ";
					}
					strArchives += fnfex.Message;
				}
				catch (DirectoryNotFoundException dnfex)
				{
					MessageBox.Show(dnfex.Message);
					break;
				}
				catch (Exception ex)
				{
					MessageBox.Show(Settings.Instance.GetMessage("Error_ArchivesScan") + ex.Message);
				}
				finally
				{
					// Cleared after every entry, so an entry without a comment line does not take
					// the previous one's comment.
					Comment = "";
				}
			}

            // The same string gathers missing game files, while NumGameFiles counts them
            // separately from NumArchives.
            strArchives = "";

            string Author = "";
            string Description = "";
            string Masters = "";

            // Reset because the game files section is a different StringBuilder, and offsets must
            // start at its beginning.
            disabled = 0;
            Position = 0;
            Encoding coding = Encoding.GetEncoding(1251);

            for (int plugin = 0; SectionGameFiles != -1; plugin++)
            {
                try
                {
                    // Enabled keys are numbered without the disabled ones; FindKey adds disabled
                    // back for the "#" form.
                    int enabled_disabled = plugin - disabled;
                    Comment = "";

                    int value = FindKey(SectionGameFiles, "GameFile", enabled_disabled, ref enabled, ref disabled, ref Position);


                    if (value < 0)
                    {
                        if (NumGameFiles > 0)
                        {
                            MessageBox.Show(Settings.Instance.GetMessage("Error_FileNotFound") + strArchives + ".");
                        }
                        break;
                    }

                    string ESX = GetValue(SectionGameFiles, value, ref Comment);

                    // An empty value ends the scan, since the key is present but names no file; the
                    // missing files found so far are still reported.
                    if (ESX == "")
                    {
                        if (NumGameFiles > 0)
                        {
                            MessageBox.Show(Settings.Instance.GetMessage("Error_FileNotFound") + strArchives + ".");
                        }
                        break;
                    }

                    FileInfo fi = new FileInfo(Morrowind_INI[Default].AbsPath + ESX);

                    if (!fi.Directory.Exists)
                    {
                        throw (new DirectoryNotFoundException(Settings.Instance.GetMessage("Error_DataFilesNotFound")));
                    }
                    if (!fi.Exists)
                    {
                        throw (new FileNotFoundException(ESX));
                    }

                    PluginFile.ScanPlugin(enabled, fi, coding, ESX, Comment, out Author, out Description, out Masters);
                }
                catch (FileNotFoundException fnfex)
                {
                    NumGameFiles++;
                    if (NumGameFiles > 1)
                    {
                        strArchives += ", ";
                    }
                    strArchives += fnfex.Message;
                }
                catch (DirectoryNotFoundException dnfex)
                {
                    MessageBox.Show(dnfex.Message);
                    break;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Settings.Instance.GetMessage("Error_ArchivesScan") + ex.Message);
                }
            }
        }

        /// <summary>
        /// Rebuilds the two editable sections, joins all sections in order and overwrites the file
        /// at Path with their code page 1251 bytes.
        /// </summary>
        public void Write()
        {
			RefreshSection(SectionArchives);
			RefreshSection(SectionGameFiles);

            string Final = "";
            for (int i = 0; i < Sections.Count; i++)
            {
                Final += Sections[i].ToString();
            }
            File.WriteAllBytes(Path, Encoding.GetEncoding(1251).GetBytes(Final));
        }

        /// <summary>
        /// Matches the header text anywhere in a section, ignoring case, and returns the first
        /// section that contains it.
        /// </summary>
        public int FindSection(string section)
        {
            for (int i = 0; i < Sections.Count; i++)
            {
                if (Sections[i].ToString().IndexOf(section, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds the enabled form "keyN=" with N = index and the disabled form "#keyM=" with M =
        /// index + disabled, and searches the section from position on. It returns the offset just
        /// past '=', which is where the value starts, or -1, and sets enable, disabled and position
        /// as side effects. Example: for "GameFile0=A", "#GameFile1=B", "GameFile1=C", calls with
        /// index 0, 1, 1 find A enabled, B disabled (disabled becomes 1), then C enabled.
        /// </summary>
        public int FindKey(int sectionIndex, string key, int index, ref bool enable, ref int disabled, ref int position)
        {
            string str = key + index.ToString() + "=";
            string str1 = "#" + key + (index + disabled).ToString() + "=";
            // The disabled form is checked first because "GameFile1=" is also a substring of
            // "#GameFile1=", so an enabled search alone would accept a disabled line.
            if (Sections[sectionIndex].ToString().Substring(position).Contains(str1))
            {
                enable = false;
                disabled++;
                position = Sections[sectionIndex].ToString().IndexOf(str1, position) + str1.Length;
                return position;
            }
            if (!Sections[sectionIndex].ToString().Substring(position).Contains(str))
            {
                return -1;
            }
            enable = true;
            position = Sections[sectionIndex].ToString().IndexOf(str, position) + str.Length;
            return position;
        }

        /// <summary>
        /// The value runs from index to the next '\r' or to the section end. If the character after
        /// that '\r', or the one after it (covering "\r\n"), is ';', the text up to the next ';'
        /// becomes Comment; otherwise Comment is left as it was. Example:
        /// "GameFile0=A.esm\r\n;main;\r\n" returns "A.esm" with Comment "main".
        /// </summary>
        public string GetValue(int sectionIndex, int index, ref string Comment)
        {
            int lineEnd = Sections[sectionIndex].ToString().IndexOf("\r", index);
            // Index errors, for instance when the value is on the last line, are swallowed and
            // only mean there is no comment.
            try
            {
                if (Sections[sectionIndex].ToString().Substring(lineEnd + 1, 1) == ";")
                {
                    Comment = Sections[sectionIndex].ToString().Substring(lineEnd + 2, Sections[sectionIndex].ToString().IndexOf(";", lineEnd + 2) - lineEnd - 2);
                }
                else if (Sections[sectionIndex].ToString().Substring(lineEnd + 2, 1) == ";")
                {
                    Comment = Sections[sectionIndex].ToString().Substring(lineEnd + 3, Sections[sectionIndex].ToString().IndexOf(";", lineEnd + 3) - lineEnd - 3);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            // With no '\r' the value runs to the end of the section text.
            if (lineEnd == -1)
            {
                lineEnd = Sections[sectionIndex].ToString().Length;
            }
            return Sections[sectionIndex].ToString().Substring(index, lineEnd - index);
        }

        /// <summary>
        /// Each piece starts at a '[' and runs up to the next '[' or the end of the text, so a '['
        /// inside a value also starts a new piece, and text before the first '[' is not kept.
        /// Pieces are appended to the existing Sections list.
        /// </summary>
        public void SectionsRegistration()
        {
            int startPosition = 0;
            int endPosition = 0;
            bool moreSections = true;
            while (moreSections)
            {
                startPosition = INI_Input.IndexOf('[', startPosition);
                endPosition = INI_Input.IndexOf('[', startPosition + 1);
                if (endPosition < 0)
                {
                    endPosition = INI_Input.Length;
                    moreSections = false;
                }
                try
                {
                    // Throws for an out-of-range slice, for instance a start of -1 when the text
                    // holds no '['; the message is shown and that piece is not added.
                    INI_Input.Substring(startPosition, endPosition - startPosition);
                    Sections.Add(new StringBuilder(INI_Input, startPosition, endPosition - startPosition, endPosition - startPosition));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Settings.Instance.GetMessage("Error_IncorrectIni") + ex.Message);
                }
                // The next search starts at the '[' just found, which the + 1 above steps past.
                startPosition = endPosition;
            }
        }

        /// <summary>
        /// Empties the section and rebuilds it from the in-memory lists; any other index is left
        /// empty.
        /// </summary>
        public static void RefreshSection(int indexSection)
        {
            Sections[indexSection].Remove(0, Sections[indexSection].Length);
            int disabled = 0;
            // Masters are written before plugins, and one counter of disabled entries runs across
            // both lists, so enabled numbers stay gapless, while disabled lines keep their
            // original Number, matching how FindKey reads them back. Archives are written the
            // same way with a counter of their own.
            if (indexSection == SectionGameFiles)
            {
                // Sorting by Number writes entries back in their list order, whatever order they
                // were added in.
                PluginFile.Master_Files = PluginFile.Master_Files.OrderBy(mf => mf.Number).ToList();

                // The header is written even with no masters or plugins, so the section is found
                // again on the next load. Leading "\r\n" keeps it on its own line after the
                // previous section's text.
                Sections[indexSection].AppendFormat("\r\n[Game Files]\r\n");
                for (int masters = 0; masters < PluginFile.Master_Files.Count; masters++)
                {
                    if (PluginFile.Master_Files[masters].Enabled)
                    {
                        Sections[indexSection].Append("GameFile" + (PluginFile.Master_Files[masters].Number - disabled) + "=" + PluginFile.Master_Files[masters].Name + "\r\n");
                    }
                    else
                    {
                        Sections[indexSection].Append("#GameFile" + PluginFile.Master_Files[masters].Number + "=" + PluginFile.Master_Files[masters].Name + "\r\n");
                        disabled++;
                    }
                    // The ";text;" line has the shape GetValue reads back as the entry's comment.
                    if (PluginFile.Master_Files[masters].Comment != "")
                    {
                        Sections[indexSection].Append(";" + PluginFile.Master_Files[masters].Comment + ";\r\n");
                    }
                }

                PluginFile.Plugins = PluginFile.Plugins.OrderBy(mf => mf.Number).ToList();

                for (int plugins = 0; plugins < PluginFile.Plugins.Count; plugins++)
                {
                    if (PluginFile.Plugins[plugins].Enabled)
                    {
                        Sections[indexSection].Append("GameFile" + (PluginFile.Plugins[plugins].Number - disabled) + "=" + PluginFile.Plugins[plugins].Name + "\r\n");
                    }
                    else
                    {
                        Sections[indexSection].Append("#GameFile" + PluginFile.Plugins[plugins].Number + "=" + PluginFile.Plugins[plugins].Name + "\r\n");
                        disabled++;
                    }
                    if (PluginFile.Plugins[plugins].Comment != "")
                    {
                        Sections[indexSection].Append(";" + PluginFile.Plugins[plugins].Comment + ";\r\n");
                    }
                }
            }
            else if (indexSection == SectionArchives)
            {
                // Archive entries go through the same numbering: enabled numbers minus the
                // disabled count so far, and disabled ones keep Number.
                Archives.ArchivesList = Archives.ArchivesList.OrderBy(mf => mf.Number).ToList();
                Sections[indexSection].AppendFormat("[Archives]\r\n");
                for (int archives = 0; archives < Archives.ArchivesList.Count; archives++)
                {
                    if (Archives.ArchivesList[archives].Enabled)
                    {
                        Sections[indexSection].Append("Archive " + (Archives.ArchivesList[archives].Number - disabled) + "=" + Archives.ArchivesList[archives].Name + "\r\n");
                    }
                    else
                    {
                        Sections[indexSection].Append("#Archive " + Archives.ArchivesList[archives].Number + "=" + Archives.ArchivesList[archives].Name + "\r\n");
                        disabled++;
                    }
                    if (Archives.ArchivesList[archives].Comment != "")
                    {
                        Sections[indexSection].Append(";" + Archives.ArchivesList[archives].Comment + ";\r\n");
                    }
                }
            }
        }

        /// <summary>
        /// Writes a Game element holding Default, with one Morrowind.INI child holding Number and
        /// Path for each known file; the file is UTF-16 and replaced on every call.
        /// </summary>
        public static void SerializeToXml()
        {
            XmlTextWriter writer = new XmlTextWriter("data/ini_files.xml", Encoding.Unicode);
            writer.WriteStartDocument();
            writer.WriteStartElement("Game");
            writer.WriteAttributeString("Default", Default.ToString());
            foreach (INI_File _INI_File in Morrowind_INI)
            {
                writer.WriteStartElement("Morrowind.INI");
                writer.WriteAttributeString("Number", _INI_File.Number.ToString());
                writer.WriteAttributeString("Path", _INI_File.Path);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Close();
        }

        public static void DeserializeFromXml()
        {
            FileInfo fi = new FileInfo("data/ini_files.xml");
            if (!fi.Exists)
            {
                // The new file is empty, so reading it throws at the missing root element; the
                // empty catch swallows that and the list stays as it was.
                XmlTextWriter writer = new XmlTextWriter("data/ini_files.xml", Encoding.Unicode);
                writer.Close();
            }
            XmlTextReader reader = new XmlTextReader("data/ini_files.xml")
            {
                WhitespaceHandling = WhitespaceHandling.None,
                XmlResolver = null
            };
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Game")
                        {
                            // Convert.ToInt32 turns a missing attribute (null) into 0.
                            Default = Convert.ToInt32(reader.GetAttribute("Default"));
                        }
                        if (reader.Name == "Morrowind.INI")
                        {
                            // Sections is recreated before each instance, because the constructor
                            // sets its Capacity.
                            Sections = new List<StringBuilder>();
                            Morrowind_INI.Add(new INI_File(reader.GetAttribute("Path"), Convert.ToInt32(reader.GetAttribute("Number"))));
                            // Indexed by Number, so this entry must sit at position Number.
                            // Removes the last 13 characters of Path and appends "Data Files\",
                            // giving the trailing backslash that Read joins file names onto.
                            Morrowind_INI[Convert.ToInt32(reader.GetAttribute("Number"))].AbsPath = reader.GetAttribute("Path").Substring(0, reader.GetAttribute("Path").Length - 13) + "Data Files\\";
                        }
                    }
                }
            }
            catch
            {
            }
            reader.Close();
        }

        public string Path { get; set; }
        /// <summary>
        /// Index into Morrowind_INI of the selected file; Read builds file paths and messages from
        /// it, and the combo box methods select it.
        /// </summary>
        public static int Default { get; set; }
    }
}
