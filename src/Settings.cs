/*
 * Holds two singletons: one mirrors selected keys of the game ini text held in INI_File.Sections,
 * and the other holds the tool's own window and column options kept in an XML file. ScanSettings
 * reads each key from the General, LightAttenuation and PixelWater sections through GetBool,
 * GetInt and GetString. These find the value with FindSetting and write a default back into the
 * section text when the key is missing or unreadable, so the section text must be loaded before a
 * scan. Boolean properties keep text and field in step: each setter flips the one value character
 * in the section, then stores the field. Program_Settings writes its fields to data/settings.xml
 * with Serialize and reads them back with Deserialize, and GetMessage picks localized strings by
 * its Language field.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

using System.Xml;

using System.IO;


using System.Globalization;
using System.Resources;

namespace TESIniTweaker
{
    #region Settings
    /// <summary>
    /// Created only through Instance; every property reads and writes the fields of that one
    /// object, so getters and setters act the same whichever reference is used.
    /// </summary>
    public sealed class Settings
    {
        //Застосування Singleton Pattern 
        private static Settings instance = null;
        //Private constructor to prevent instance construction
        private Settings() { }

        //Singleton Instance
        public static Settings Instance
        {
            get
            {
                // The object is built on the first call, and the same one is returned on every
                // later call.
                if (instance == null)
                {
                    instance = new Settings();
                }

                return instance;
            }
        }

        /// <summary>
        /// Set by each GetMessage call from the Language of Program_Settings just before the
        /// lookup; nothing else reads it.
        /// </summary>
        private CultureInfo culture;
        
        //General
        #region General

        private bool allowYesToAll;
        public bool AllowYesToAll
        {
            get
            { return Instance.allowYesToAll; }
            // The setter edits only the one character at the value offset from FindSetting: true
            // turns a '0' there into '1', false turns a '1' into '0', and any other character
            // stays as it is. FindSetting is called with create set, so a missing key is first
            // appended with an empty value, and the replace then looks at the '\r' after '=',
            // which matches neither digit. The field is assigned last, after the text edit.
            set
            {
                if (value == true)
                {
                    // Example: in "AllowYesToAll=0\r\n" the key has 13 characters, so FindSetting
                    // gives 14 and only the '0' there is replaced, giving "AllowYesToAll=1\r\n".
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "AllowYesToAll", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "AllowYesToAll", true), 1);
                }
                Instance.allowYesToAll = value;
            }
        }
        private bool allowMultipleEditors;
        /// <summary>
        /// Same one-character flip as AllowYesToAll, applied to the AllowMultipleEditors value in
        /// the General section.
        /// </summary>
        public bool AllowMultipleEditors
        {
            get
            { return Instance.allowMultipleEditors; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "AllowMultipleEditors", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "AllowMultipleEditors", true), 1);
                }
                Instance.allowMultipleEditors = value;
            }
        }
        private bool screen_Shot_Enable;
        /// <summary>
        /// Keys with spaces, such as "Screen Shot Enable", are matched with the spaces as written;
        /// only letter case is ignored.
        /// </summary>
        public bool Screen_Shot_Enable
        {
            get
            { return Instance.screen_Shot_Enable; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "Screen Shot Enable", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "Screen Shot Enable", true), 1);
                }
                Instance.screen_Shot_Enable = value;
            }
        }
        private bool subtitles;
        public bool Subtitles
        {
            get
            { return Instance.subtitles; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "Subtitles", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "Subtitles", true), 1);
                }
                Instance.subtitles = value;
            }
        }
        private bool skipProgramFlows;
        public bool SkipProgramFlows
        {
            get
            { return Instance.skipProgramFlows; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "SkipProgramFlows", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "SkipProgramFlows", true), 1);
                }
                Instance.skipProgramFlows = value;
            }
        }
        private bool dontThreadLoad;
        public bool DontThreadLoad
        {
            get
            { return Instance.dontThreadLoad; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "DontThreadLoad", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "DontThreadLoad", true), 1);
                }
                Instance.dontThreadLoad = value;
            }
        }
        private bool disable_Audio;
        public bool Disable_Audio
        {
            get
            { return Instance.disable_Audio; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "Disable Audio", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "Disable Audio", true), 1);
                }
                Instance.disable_Audio = value;
            }
        }
        private bool background_Keyboard;
        public bool Background_Keyboard
        {
            get
            { return Instance.background_Keyboard; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                       Instance.FindSetting(INI_File.SectionGeneral, "Background Keyboard", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "Background Keyboard", true), 1);
                }
                Instance.background_Keyboard = value;
            }
        }
        private bool showHitFader;
        public bool ShowHitFader
        {
            get
            { return Instance.showHitFader; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "ShowHitFader", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "ShowHitFader", true), 1);
                }
                Instance.showHitFader = value;
            }
        }
        private bool show_FPS;
        public bool Show_FPS
        {
            get
            { return Instance.show_FPS; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "Show FPS", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "Show FPS", true), 1);
                }
                Instance.show_FPS = value;
            }
        }
        private bool useExistingTempFile;
        public bool UseExistingTempFile
        {
            get
            { return Instance.useExistingTempFile; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "UseExistingTempFile", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "UseExistingTempFile", true), 1);
                }
                Instance.useExistingTempFile = value;
            }
        }
        /// <summary>
        /// These integer properties have no setter logic: ScanSettings fills them from the ini
        /// text, and assigning them later does not change the section text.
        /// </summary>
        public int ThreadPriority { get; set; }
        public int Interior_Cell_Buffer { get; set; }
        public int Exterior_Cell_Buffer { get; set; }
        public int Max_FPS { get; set; }
        public int Number_of_Shadows { get; set; }
        public int Screen_Shot_Index { get; set; }

        #endregion
        //----------
        //Shadows
        #region Shadows

        public int Maximum_Shadows_Per_Object { get; set; }
        private bool useLinear;
        /// <summary>
        /// Unlike the General flags, this flag and UseQuadratic live in the LightAttenuation
        /// section, and ScanSettings leaves exactly one of the two on.
        /// </summary>
        public bool UseLinear
        {
            get
            { return Instance.useLinear; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionLightAttenuation].Replace("0", "1",
                        Instance.FindSetting(INI_File.SectionLightAttenuation, "UseLinear", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionLightAttenuation].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionLightAttenuation, "UseLinear", true), 1);
                }
                Instance.useLinear = value;
            }
        }
        private bool useQuadratic;
        public bool UseQuadratic
        {
            get
            { return Instance.useQuadratic; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionLightAttenuation].Replace("0", "1",
                        Instance.FindSetting(INI_File.SectionLightAttenuation, "UseQuadratic", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionLightAttenuation].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionLightAttenuation, "UseQuadratic", true), 1);
                }
                Instance.useQuadratic = value;
            }
        }
        private bool high_Detail_Shadows;
        /// <summary>
        /// Grouped with shadows here, but read from and written to the General section.
        /// </summary>
        public bool High_Detail_Shadows
        {
            get
            { return Instance.high_Detail_Shadows; }
            set
            {
                if (value == true)
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("0", "1",
                         Instance.FindSetting(INI_File.SectionGeneral, "High Detail Shadows", true), 1);
                }
                else
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace("1", "0",
                        Instance.FindSetting(INI_File.SectionGeneral, "High Detail Shadows", true), 1);
                }
                Instance.high_Detail_Shadows = value;
            }
        }

        #endregion
        //----------
        //Pixel Water
        #region Pixel Water
        public int SurfaceFPS { get; set; }
        /// <summary>
        /// SurfaceFPS and Resolution are read from the PixelWater section, with defaults 25 and
        /// 256.
        /// </summary>
        public int Resolution { get; set; }

        #endregion
        //----------
        
        public string QuadraticValue { get; set; }
        /// <summary>
        /// These strings keep the raw value text; numbers such as QuadraticRadiusMult or
        /// PC_Footstep_Volume are not parsed, and setting them does not touch the section text.
        /// </summary>
        public string QuadraticRadiusMult { get; set; }
        public string Beta_Comment_File { get; set; }
        public string Screen_Shot_Base_Name { get; set; }
        public string PC_Footstep_Volume { get; set; }

        //Найти постоянное значение
        public int FindSetting(int sectionIndex, string Setting, bool Create)
        {
            // The search finds the first case-insensitive occurrence of the key anywhere in the
            // section text, not only at a line start. The result is the match start plus the key
            // length plus one, skipping the single character after the key, expected to be '='.
            // Example: in "Max FPS=60\r\n" the key starts at 0 and has 7 characters, so the offset
            // is 8, the '6'.
            if (INI_File.Sections[sectionIndex].ToString().IndexOf(Setting,
                StringComparison.OrdinalIgnoreCase) != -1)
            {
                return INI_File.Sections[sectionIndex].ToString().IndexOf(Setting,
                    StringComparison.OrdinalIgnoreCase) + Setting.Length + 1;
            }
            // A missing key is appended as the key, '=' and CRLF at the end of the section, and
            // the offset then points at that '\r', where an empty value begins; without create the
            // result is -1.
            if (Create == true)
            {
                //Добавить информацию
                INI_File.Sections[sectionIndex].Append(Setting + "=\r\n");

                return INI_File.Sections[sectionIndex].ToString().IndexOf(Setting,
                   StringComparison.OrdinalIgnoreCase) + Setting.Length + 1;
            }
            else { return -1; }
        }
        //в целом
        public int FindSetting(string Setting, ref int section)
        {
            // Scans sections from index 0 upward and stops at the first one holding the key,
            // leaving section at its index; the offset is worked out as in the other overload. If
            // no section has it, the result is -1 and section equals Sections.Count, and nothing
            // is appended.
            section = 0;
            while (section < INI_File.Sections.Count)
            {
                if (INI_File.Sections[section].ToString().IndexOf(Setting,
                StringComparison.OrdinalIgnoreCase) != -1)
                {
                    return INI_File.Sections[section].ToString().IndexOf(Setting,
                       StringComparison.OrdinalIgnoreCase) + Setting.Length + 1;
                }
                section++;
            }
            return -1;
        }

        //Перевод на русский и английский языки
        #region Translation
        public string GetMessage(string input)
        {
            // A ResourceManager over the TESIniTweaker.TESIniTweaker resources in the assembly
            // holding MainWindow is made anew on each call.
            ResourceManager rm = new ResourceManager("TESIniTweaker.TESIniTweaker",
                typeof(MainWindow).Assembly);

            // Only the exact Language value "Русский" selects ru-RU; any other value, null
            // included, selects en-US.
            if (Program_Settings.Instance.Language == "Русский")
            {
                culture = CultureInfo.CreateSpecificCulture("ru-RU");
            }
            else
            {
                culture = CultureInfo.CreateSpecificCulture("en-US");
            }

            // The lookup follows ResourceManager's usual fallback from the specific culture to its
            // parent and then to the neutral resources.
            return rm.GetString(input, culture);
        }

        #endregion
        //-----------

        //Inizializace settings
        #region Initialization settings
        
        //Conversion to Boolean
        private bool GetBool(int Section, string str, string key)
        {
            // The incoming str is replaced at once; the value is the single character at the
            // FindSetting offset, and only a parsed 1 counts as true. A missing key is appended by
            // that FindSetting call before anything is read.
            try
            {
                // The live section is read, not the caller's snapshot, so a "0" inserted by an
                // earlier repair does not shift this key's offset.
                str = INI_File.Sections[Section].ToString();
                // Example: "UseLinear=1" gives true; "UseLinear=0" or "UseLinear=2" gives false
                // with the text untouched; "UseLinear=10" gives true, since only the '1' is read.
                if (int.Parse(str.Substring(FindSetting(Section, key, true), 1)) == 1)
                {
                    return true;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // A key appended just now has its offset past the end of str, and a key at the
                // very end of the text has nothing after '=', so Substring throws. FindSetting now
                // finds the key, and 0 is inserted after '=', so "Subtitles=\r\n" becomes
                // "Subtitles=0\r\n" and false is returned.
                INI_File.Sections[Section].Insert(FindSetting(Section, key, true), 0);
            }
            catch (FormatException)
            {
                // A non-digit value character, such as the '\r' of an empty "Subtitles=\r\n", is
                // repaired by inserting 0 in front of it; the old character stays after the
                // inserted digit.
                INI_File.Sections[Section].Insert(FindSetting(Section, key, true), 0);
            }

            // Reached for a parsed value other than 1 and after each repair.
            return false;
        }
        
        //Conversion to int
        private int GetInt(int Section, ref int Position, string str, string key, int _default)
        {
            // Three outcomes: the parsed value; the default written into the text and returned; or
            // the default returned with a message and no text change.
            try
            {
                // The live section is read before FindSetting may append a missing key, so earlier
                // repairs are seen and an appended key lies past the end of str.
                str = INI_File.Sections[Section].ToString();
                Position = FindSetting(Section, key, true);
                // The value length stops one character before '\n' to drop the '\r' of a CRLF
                // line. Example: "Max FPS=60\r\n" with the value at 8 and '\n' at 11 gives 11 - 8
                // - 1 = 2, so "60". A last line with no '\n' runs to the end of the text. A key
                // appended just now lies past the end, so IndexOf throws, which inserts the default.
                int end = str.IndexOf("\n", Position);
                if (end == -1) end = str.Length + 1;
                // Text such as "60 " parses, since int.Parse allows surrounding white space, while
                // "60fps" throws FormatException.
                return int.Parse(str.Substring(Position, end - Position - 1));
            }
            catch (ArgumentOutOfRangeException)
            {
                // Position holds the offset set just before the failure, so the default text is
                // inserted after '=' of this key.
                INI_File.Sections[Section].Insert(Position, _default);
            }
            catch (FormatException)
            {
                // An empty or non-numeric value gets the default inserted at its start, so "Max
                // FPS=\r\n" becomes "Max FPS=60\r\n"; any old text stays behind the inserted
                // digits.
                INI_File.Sections[Section].Insert(Position, _default);
            }
            catch (Exception ex) 
            {
                // Any other failure, such as OverflowException for a number beyond the int range,
                // shows the localized ReadValuesError text followed by the exception message and
                // type, leaves the section unchanged and returns the default.
                MessageBox.Show(GetMessage("ReadValuesError")
                    + ex.Message + " " + ex.GetType().ToString()); 
            }

            // Reached only after a handled exception; a successful parse returns inside the try.
            return _default;
        }

        //Conversion to string
        private string GetString(int Section, ref int Position, ref int index, string str, string key, string _default)
        {
            // Works like GetInt, but the value is returned as text and its length goes out through
            // index. Only ArgumentOutOfRangeException is caught; any other exception reaches
            // ScanSettings.
            try
            {
                // Read live before FindSetting, as in GetInt.
                str = INI_File.Sections[Section].ToString();
                Position = FindSetting(Section, key, true);
                // A value line without a trailing '\n' runs to the end of the text. Only an empty
                // value before a bare '\n' gives -1 and is skipped; a key appended just now lies
                // past the end of str and throws into the handler below.
                int end = str.IndexOf("\n", Position);
                // Example: in "Screen Shot Base Name=Shot\r\n" the value starts at 22 and '\n' is
                // at 27, so index is 27 - 22 - 1 = 4, giving "Shot".
                index = (end == -1 ? str.Length + 1 : end) - Position - 1;
                if (index != -1)
                {
                    // An empty CRLF value gives index 0 and returns "" with no default written,
                    // unlike GetInt.
                    return str.Substring(Position, index);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Only a key that FindSetting appended during this call lands here; the default is
                // written after its '=' and returned.
                INI_File.Sections[Section].Insert(Position, _default);
                return _default;
            }

            // Returned only in the -1 case, an empty value ended by a bare '\n'.
            return "";
        }

        //Сканирование всех возможных настроек из ini-файла
        public void ScanSettings()
        {
            // sectionText is a snapshot taken before any key is added or repaired; each reader
            // takes the live section again, so offsets do not drift once earlier keys were
            // repaired.
            string sectionText = INI_File.Sections[INI_File.SectionGeneral].ToString();
            // position and valueLength are scratch out-values shared across calls; each GetInt and
            // GetString sets position before reading it, so nothing carries over between keys.
            int position = 0;
            
            //bool
            AllowYesToAll = GetBool(INI_File.SectionGeneral, sectionText, "AllowYesToAll");
            AllowMultipleEditors = GetBool(INI_File.SectionGeneral, sectionText, "AllowMultipleEditors");
            Screen_Shot_Enable = GetBool(INI_File.SectionGeneral, sectionText, "Screen Shot Enable");
            Subtitles = GetBool(INI_File.SectionGeneral, sectionText, "Subtitles");
            SkipProgramFlows = GetBool(INI_File.SectionGeneral, sectionText, "SkipProgramFlows");
            DontThreadLoad = GetBool(INI_File.SectionGeneral, sectionText, "DontThreadLoad");
            Disable_Audio = GetBool(INI_File.SectionGeneral, sectionText, "Disable Audio");
            Background_Keyboard = GetBool(INI_File.SectionGeneral, sectionText, "Background Keyboard");
            ShowHitFader = GetBool(INI_File.SectionGeneral, sectionText, "ShowHitFader");
            Show_FPS = GetBool(INI_File.SectionGeneral, sectionText, "Show FPS");
            UseExistingTempFile = GetBool(INI_File.SectionGeneral, sectionText, "UseExistingTempFile");

            // High Detail Shadows is read from the General section, as is Maximum Shadows Per
            // Object below.
            High_Detail_Shadows = GetBool(INI_File.SectionGeneral, sectionText, "High Detail Shadows");

            //int
            ThreadPriority = GetInt(INI_File.SectionGeneral, ref position, sectionText, "ThreadPriority", 0);
            // The key text passed here, with spaces as in "Interior Cell Buffer", is what gets
            // searched for, not the property name; the last argument is the default written on
            // repair.
            Interior_Cell_Buffer = GetInt(INI_File.SectionGeneral, ref position, sectionText, "Interior Cell Buffer", 10);
            Exterior_Cell_Buffer = GetInt(INI_File.SectionGeneral, ref position, sectionText, "Exterior Cell Buffer", 32);
            Max_FPS = GetInt(INI_File.SectionGeneral, ref position, sectionText, "Max FPS", 60);
            Number_of_Shadows = GetInt(INI_File.SectionGeneral, ref position, sectionText, "Number of Shadows", 6);
            Screen_Shot_Index = GetInt(INI_File.SectionGeneral, ref position, sectionText, "Screen Shot Index", 0);
            Maximum_Shadows_Per_Object = GetInt(INI_File.SectionGeneral, ref position, sectionText, "Maximum Shadows Per Object", 1);

            int valueLength = 0;
            //string
            Beta_Comment_File = GetString(INI_File.SectionGeneral, ref position, ref valueLength, sectionText, "Beta Comment File", "BetaComments.txt");
            // Strings use GetString, so an empty value stays empty and only a missing key gets its
            // default, such as "ScreenShot".
            Screen_Shot_Base_Name = GetString(INI_File.SectionGeneral, ref position, ref valueLength, sectionText, "Screen Shot Base Name", "ScreenShot");
            PC_Footstep_Volume = GetString(INI_File.SectionGeneral, ref position, ref valueLength, sectionText, "PC Footstep Volume", "0.7");

            //для секции LightAttenuation
            sectionText = INI_File.Sections[INI_File.SectionLightAttenuation].ToString();

            //string
            QuadraticValue = GetString(INI_File.SectionLightAttenuation,
                ref position, ref valueLength, sectionText, "QuadraticValue", "16.0");
            // These reads take the LightAttenuation text live, so the snapshot in sectionText is
            // not what they parse.
            QuadraticRadiusMult = GetString(INI_File.SectionLightAttenuation,
                ref position, ref valueLength, sectionText, "QuadraticRadiusMult", "1.0");

            //bool
            UseLinear = GetBool(INI_File.SectionLightAttenuation, sectionText, "UseLinear");
            // GetBool repairs a missing or unreadable flag to 0, so two missing flags both read
            // false.
            UseQuadratic = GetBool(INI_File.SectionLightAttenuation, sectionText, "UseQuadratic");

            //Приведение к корректной записи в ini-файле
            if (UseQuadratic == UseLinear)
            {
                // When both flags read the same, on or off, the setters rewrite the text to
                // UseLinear=0 and UseQuadratic=1, so exactly one attenuation mode is on after a
                // scan. Example: 1 and 1 become 0 and 1.
                UseLinear = false;
                UseQuadratic = true;
            }

            //Для секции PixelWater
            sectionText = INI_File.Sections[INI_File.SectionPixelWater].ToString();

            // Example: a missing SurfaceFPS key is appended to the PixelWater text, written as
            // "SurfaceFPS=25", and 25 is returned.
            SurfaceFPS = GetInt(INI_File.SectionPixelWater, ref position, sectionText, "SurfaceFPS", 25);
            Resolution = GetInt(INI_File.SectionPixelWater, ref position, sectionText, "Resolution", 256);
        }
        #endregion
        //-----------
     }
    #endregion
    //----------------------------------------

    #region Program_Settings
    public sealed class Program_Settings
    {
        /// <summary>
        /// Built on first access of Instance; the public fields hold the tool's own options, not
        /// game ini values.
        /// </summary>
        private static Program_Settings instance = null;
        //Private constructor to prevent instance construction
        private Program_Settings() { }

        //Singleton Instance
        public static Program_Settings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Program_Settings();
                }

                return instance;
            }
        }

        //Settings of Program
        public bool AutoLoading;
        /// <summary>
        /// GetMessage compares Language with "Русский"; Width and Height go to and come from the
        /// XML as unsigned numbers.
        /// </summary>
        public string Language;
        public uint Width;
        public uint Height;

        /// <summary>
        /// The Vis_ flags start true, so columns stay visible when the XML file is empty or lacks
        /// an element.
        /// </summary>
        public bool Vis_Archives_Enabled = true;
        public bool Vis_Archives_Number = true;
        public bool Vis_Archives_Comment = true;

        public bool Vis_Masters_Enabled = true;
        public bool Vis_Masters_Number = true;
        public bool Vis_Masters_Changed = true;
        public bool Vis_Masters_Comment = true;
        public bool Vis_Masters_Masters = true;
        public bool Vis_Masters_Author = true;
        public bool Vis_Masters_About = true;

        public bool Vis_Plugins_Enabled = true;
        public bool Vis_Plugins_Number = true;
        public bool Vis_Plugins_Changed = true;
        public bool Vis_Plugins_Comment = true;
        public bool Vis_Plugins_Masters = true;
        public bool Vis_Plugins_Author = true;
        public bool Vis_Plugins_About = true;

        //Сохранение настроек программы
        #region Serialization in xml file

        public void Serialize()
        {
            // The file is written anew each time as UTF-16 text under data, relative to the
            // current directory; any failure, such as a missing data folder, is shown in a message
            // box and the method returns.
            try
            {
                XmlTextWriter textWriter = new XmlTextWriter("data/settings.xml",
                    System.Text.Encoding.Unicode);

                // Layout: a Program_Settings root whose attributes hold the general options, with
                // child elements Archives, Master_Files and Plugins holding the column flags as
                // attributes. bool.ToString writes "True" or "False", which Convert.ToBoolean
                // reads back in Deserialize.
                textWriter.WriteStartDocument();
                textWriter.WriteStartElement("Program_Settings");
                textWriter.WriteAttributeString("AutoLoading", AutoLoading.ToString());
                textWriter.WriteAttributeString("Language", Language);
                textWriter.WriteAttributeString("Height", Height.ToString());
                textWriter.WriteAttributeString("Width", Width.ToString());
                textWriter.WriteStartElement("Archives");
                textWriter.WriteAttributeString("Vis_Archives_Enabled", Vis_Archives_Enabled.ToString());
                textWriter.WriteAttributeString("Vis_Archives_Number", Vis_Archives_Number.ToString());
                textWriter.WriteAttributeString("Vis_Archives_Comment", Vis_Archives_Comment.ToString());
                textWriter.WriteEndElement();
                textWriter.WriteStartElement("Master_Files");
                textWriter.WriteAttributeString("Vis_Masters_Enabled", Vis_Masters_Enabled.ToString());
                textWriter.WriteAttributeString("Vis_Masters_Number", Vis_Masters_Number.ToString());
                textWriter.WriteAttributeString("Vis_Masters_Changed", Vis_Masters_Changed.ToString());
                textWriter.WriteAttributeString("Vis_Masters_Comment", Vis_Masters_Comment.ToString());
                textWriter.WriteAttributeString("Vis_Masters_Masters", Vis_Masters_Masters.ToString());
                textWriter.WriteAttributeString("Vis_Masters_Author", Vis_Masters_Author.ToString());
                textWriter.WriteAttributeString("Vis_Masters_About", Vis_Masters_About.ToString());
                textWriter.WriteEndElement();
                textWriter.WriteStartElement("Plugins");
                textWriter.WriteAttributeString("Vis_Plugins_Enabled", Vis_Plugins_Enabled.ToString());
                textWriter.WriteAttributeString("Vis_Plugins_Number", Vis_Plugins_Number.ToString());
                textWriter.WriteAttributeString("Vis_Plugins_Changed", Vis_Plugins_Changed.ToString());
                textWriter.WriteAttributeString("Vis_Plugins_Comment", Vis_Plugins_Comment.ToString());
                textWriter.WriteAttributeString("Vis_Plugins_Masters", Vis_Plugins_Masters.ToString());
                textWriter.WriteAttributeString("Vis_Plugins_Author", Vis_Plugins_Author.ToString());
                textWriter.WriteAttributeString("Vis_Plugins_About", Vis_Plugins_About.ToString());
                textWriter.WriteEndElement();
                // This closes the root; the element and attribute names written here must match
                // the names Deserialize looks for.
                textWriter.WriteEndElement();

                // Closing flushes the writer and releases the file.
                textWriter.Close();

            }
            catch (Exception e) { MessageBox.Show(e.Message); }
        }

        //Загрузка настроек из файла
        public void Deserialize()
        {
            // A missing file is created empty first so the reader below can open it; this step is
            // outside the try blocks, so a failure here reaches the caller.
            FileInfo fi = new FileInfo("data/settings.xml");
            if (!fi.Exists)
            {
                //Создать файл, если не существует
                XmlTextWriter xtw = new XmlTextWriter("data/settings.xml", System.Text.Encoding.Unicode);
                // Nothing is written before closing, so the new file has no root element; reading
                // it fails at once in the inner catch, and every field keeps its current value.
                xtw.Close();
            }

            XmlTextReader reader = new XmlTextReader("data/settings.xml");
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external DTDs or entities named in the file are not fetched;
            // WhitespaceHandling.None drops whitespace nodes, so only markup is seen.
            reader.XmlResolver = null;

            try
            {
                // The inner catch swallows every exception, stopping the read at the first failure
                // while keeping fields already set; the outer XmlException handler then covers
                // only the Close call.
                try
                {
                    // Every element node is checked against the four names, and attributes are
                    // read while the reader rests on that element.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "Program_Settings")
                            {
                                // Convert.ToBoolean returns false for a missing attribute, since
                                // the value is then null, and throws on text other than true or
                                // false in any letter case.
                                AutoLoading = Convert.ToBoolean(reader.GetAttribute("AutoLoading"));
                                Language = reader.GetAttribute("Language");
                                // uint.Parse throws on a missing or non-numeric Height, which ends
                                // the whole read: Width and the Archives, Master_Files and Plugins
                                // elements after it keep their earlier values.
                                Height = uint.Parse(reader.GetAttribute("Height"));
                                Width = uint.Parse(reader.GetAttribute("Width"));
                            }
                            if (reader.Name == "Archives")
                            {
                                Vis_Archives_Enabled = Convert.ToBoolean(reader.GetAttribute("Vis_Archives_Enabled"));
                                Vis_Archives_Number = Convert.ToBoolean(reader.GetAttribute("Vis_Archives_Number"));
                                Vis_Archives_Comment = Convert.ToBoolean(reader.GetAttribute("Vis_Archives_Comment"));
                            }
                            if (reader.Name == "Master_Files")
                            {
                                Vis_Masters_Enabled = Convert.ToBoolean(reader.GetAttribute("Vis_Masters_Enabled"));
                                Vis_Masters_Number = Convert.ToBoolean(reader.GetAttribute("Vis_Masters_Number"));
                                Vis_Masters_Changed = Convert.ToBoolean(reader.GetAttribute("Vis_Masters_Changed"));
                                Vis_Masters_Comment = Convert.ToBoolean(reader.GetAttribute("Vis_Masters_Comment"));
                                Vis_Masters_Masters = Convert.ToBoolean(reader.GetAttribute("Vis_Masters_Masters"));
                                Vis_Masters_Author = Convert.ToBoolean(reader.GetAttribute("Vis_Masters_Author"));
                                Vis_Masters_About = Convert.ToBoolean(reader.GetAttribute("Vis_Masters_About"));
                            }
                            if (reader.Name == "Plugins")
                            {
                                Vis_Plugins_Enabled = Convert.ToBoolean(reader.GetAttribute("Vis_Plugins_Enabled"));
                                Vis_Plugins_Number = Convert.ToBoolean(reader.GetAttribute("Vis_Plugins_Number"));
                                Vis_Plugins_Changed = Convert.ToBoolean(reader.GetAttribute("Vis_Plugins_Changed"));
                                Vis_Plugins_Comment = Convert.ToBoolean(reader.GetAttribute("Vis_Plugins_Comment"));
                                Vis_Plugins_Masters = Convert.ToBoolean(reader.GetAttribute("Vis_Plugins_Masters"));
                                Vis_Plugins_Author = Convert.ToBoolean(reader.GetAttribute("Vis_Plugins_Author"));
                                Vis_Plugins_About = Convert.ToBoolean(reader.GetAttribute("Vis_Plugins_About"));
                            }
                        }
                    }
                }
                catch { }

                // Reached once the loop ends or fails, so the file is released in both cases.
                reader.Close();
            }
            catch (XmlException) { return; }
        }

        #endregion
        //-----------
    }
    #endregion
}
