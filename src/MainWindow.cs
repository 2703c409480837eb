/*
 * Code-behind for the main window of an editor that works on a list of game INI files, one of
 * which, at index INI_File.Default, is the current one. Startup restores the saved file list and
 * program settings, picks the interface language and, when AutoLoad is checked, calls Load. Load
 * rebuilds the shared static lists (PluginFile.Master_Files, PluginFile.Plugins,
 * Archives.ArchivesList) and INI_File.Sections from the current file and enables the editing
 * controls. The value handlers then rewrite value text directly inside those section
 * StringBuilders and mirror it in Settings.Instance, while grid and context-menu actions change
 * the shared lists. Changes enable Apply, which writes the current file and saves
 * Program_Settings; Reset undoes what Load and LoadIniSettings set up whenever the current file
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace TESIniTweaker
{	
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// True only after Load has found at least one configuration and called Read on the current
        /// one; Reset and Path_Changed clear it again. Apply, OK, the three add dialogs and
        /// LoadIniSettings test it, because they depend on the lists and section text that Load
        /// rebuilds.
        /// </summary>
        private bool INI_Loaded { get; set; }
        /// <summary>
        /// Starts as the system culture and is replaced when a language is picked in
        /// comboBox_Language. AdjustCulture and GetMessage pass it to every resource lookup, so a
        /// new value shows on screen only after AdjustCulture runs again.
        /// </summary>
        private CultureInfo culture = CultureInfo.CurrentCulture;
        /// <summary>
        /// Kept only so that the exit paths can call Shutdown on the running application.
        /// </summary>
        private Application curApp = Application.Current;
        /// <summary>
        /// Each of the three Ready flags is true while no cell of its grid is in edit mode. The
        /// BeginEdit handlers clear it, the EndEdit handlers set it again, and the Delete-key
        /// handlers renumber rows only while it is true.
        /// </summary>
        private bool PluginsReady = true;
        private bool MastersReady = true;
        private bool ArchivesReady = true;

        /// <summary>
        /// The calls run in a fixed order. The file list is deserialized before the path combo box
        /// is filled from it. LoadSettings deserializes Program_Settings before the window size and
        /// the language are read from it. Load runs last, once the controls it enables exist and
        /// the file list is known.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            INI_File.DeserializeFromXml();
            INI_File.LoadComboBox_GamePath(ComboBox_GamePath);
            LoadSettings();
            Height = Program_Settings.Instance.Height;
            Width = Program_Settings.Instance.Width;
            LoadLanguages();
            // Only a non-Russian language sends the controls through AdjustCulture here; with
            // Russian, they keep the text they were created with.
            if (Program_Settings.Instance.Language!="Русский") AdjustCulture();
            // Both folder buttons open paths taken from Morrowind_INI[Default], so they are
            // enabled only when at least one configuration was restored. Button_Search_Click
            // enables them as soon as a file is added.
            if (INI_File.Morrowind_INI.Count > 0 )
            {
                button_Folder.IsEnabled = true;
                button_Data_Files.IsEnabled = true;
            }
            // AutoLoad.IsChecked was copied from Program_Settings.AutoLoading in LoadSettings, so
            // this Load happens only when the saved settings ask for automatic loading.
            if (AutoLoad.IsChecked == true) Load();
        }

        /// <summary>
        /// Процедура, загружающая файл конфигурации. 
        /// Считывает пути, автора и комментарии плагинов и записывает их для отображения в таблицы на формымаин
        /// Считывает настройки и значения из ini
        /// </summary>
        public void Load()
        {
            // With no configuration in the list there is nothing to read: the localized LoadError
            // text is shown, and INI_Loaded keeps its previous value.
            if (INI_File.Morrowind_INI.Count != 0)
            {
                //Обновить объект для отображения
                PluginFile.Master_Files = new List<PluginFile>();
                PluginFile.Plugins = new List<PluginFile>();
                Archives.ArchivesList = new List<Archives>();
                INI_File.Sections = new List<StringBuilder>();
                // The three lists and the section list are replaced with new empty objects before
                // Read runs on the current configuration, so nothing from a previously loaded file
                // stays in them. The grids are then bound to these new list objects, which is why
                // the binding comes after the Read call.
                INI_File.Morrowind_INI[INI_File.Default].Read();
                PluginsGrid.ItemsSource = PluginFile.Plugins;
                ArchivesGrid.ItemsSource = Archives.ArchivesList;
                MastersGrid.ItemsSource = PluginFile.Master_Files;

                // GameSettings
                // Модификации
                AllowYesToAll.IsEnabled = true;
                AllowMultipleEditors.IsEnabled = true;

                Screen_Shot_Enable.IsEnabled = true;

                Subtitles.IsEnabled = true;

                SkipProgramFlows.IsEnabled = true;

                // Производительность
                DontThreadLoad.IsEnabled = true;

                Disable_Audio.IsEnabled = true;
                Background_Keyboard.IsEnabled = true;
                ShowHitFader.IsEnabled = true;
                Show_FPS.IsEnabled = true;
            
                UseExistingTempFile.IsEnabled = true;

                High_Detail_Shadows.IsEnabled = true;

                //Text
                textBox_ThreadPriority.IsEnabled = true;
                // Load only enables the value boxes and their labels. Their values are filled in
                // by LoadIniSettings from Settings.Instance, not here.
                textBox_Interior_Cell_Buffer.IsEnabled = true;
                textBox_Exterior_Cell_Buffer.IsEnabled = true;
                textBox_Number_of_Shadows.IsEnabled = true;
                textBox_Beta_Comment_File.IsEnabled = true;
                textBox_Screen_Shot_Base_Name.IsEnabled = true;
                textBox_Max_FPS.IsEnabled = true;
                textBox_PC_Footstep_Volume.IsEnabled=true;
                textBox_QuadraticValue.IsEnabled = true;
                textBox_QuadraticRadiusMult.IsEnabled = true;
                textBox_Screen_Shot_Index.IsEnabled = true;
                textBox_Maximum_Shadows_Per_Object.IsEnabled = true;

                textBox_SurfaceFPS.IsEnabled = true;
                textBox_Resolution.IsEnabled = true;

                //Radio
                radioButton_UseLinear.IsEnabled = true;
                radioButton_UseQuadratic.IsEnabled = true;

                //TextBlock
                textBlock_ThreadPriority.IsEnabled = true;
                textBlock_Interior_Cell_Buffer.IsEnabled = true;
                textBlock_Exterior_Cell_Buffer.IsEnabled = true;
                textBlock_Max_FPS.IsEnabled = true;
                textBlock_Screen_Shot_Base_Name.IsEnabled = true;
                textBlock_Beta_Comment_File.IsEnabled = true;
                textBlock_Number_of_Shadows.IsEnabled = true;
                textBlock_PC_Footstep_Volume.IsEnabled = true;
                textBlock_QuadraticValue.IsEnabled = true;
                textBlock_QuadraticRadiusMult.IsEnabled = true;
                textBlock_Screen_Shot_Index.IsEnabled = true;
                textBlock_Maximum_Shadows_Per_Object.IsEnabled = true;

                textBlock_SurfaceFPS.IsEnabled = true;
                textBlock_Resolution.IsEnabled = true;
                
                // These three buttons are enabled here and disabled again in Reset, in step with
                // the value boxes they act on.
                button_Weather.IsEnabled = true;
                button_Recommended.IsEnabled = true;
                button_DefaultSettings.IsEnabled = true;

                //Собственный ключ
                textBlock_OwnKeyName.IsEnabled = true;
                textBlock_OwnKeySection.IsEnabled = true;
                textBlock_OwnKeyValue.IsEnabled = true;

                textBox_OwnKeyName.IsEnabled = true;
                textBox_OwnKeySection.IsEnabled = true;
                textBox_OwnKeyValue.IsEnabled = true;

                // button_OwnKeyClear is not in this list. It only empties the console, and Reset
                // never disables it either.
                button_OwnKeySet.IsEnabled = true;
                button_OwnKeyGet.IsEnabled = true;
                button_OwnKeyCreate.IsEnabled = true;

                // Set last, once the lists, grids and controls are ready. The add dialogs, Apply,
                // OK and LoadIniSettings all check it before they touch the data that this load
                // has just replaced.
                INI_Loaded = true;
            }
            else MessageBox.Show(GetMessage("LoadError"));
        }

        public void AdjustCulture()
        {
            // A ResourceManager over the TESIniTweaker.TESIniTweaker resources of this assembly
            // reads each label for the culture field. A culture with no resources of its own falls
            // back to the neutral resources, and a key with no value returns null, which leaves
            // that header or text empty.
            ResourceManager rm = new ResourceManager("TESIniTweaker.TESIniTweaker", typeof(MainWindow).Assembly);

            GameFiles.Header = rm.GetString("GameFilesHeader", culture);
            GameSettings.Header = rm.GetString("GameSettingsHeader", culture);
            ProgramSettings.Header = rm.GetString("ProgramSettingsHeader", culture);
            
            GroupBox_Game.Header = rm.GetString("GroupBox_GameHeader", culture);
            GroupBox_Archives.Header = rm.GetString("GroupBox_ArchivesHeader", culture);
            GroupBox_MasterFiles.Header = rm.GetString("GroupBox_MasterFilesHeader", culture);
            GroupBox_PluginsFiles.Header = rm.GetString("GroupBox_PluginsFilesHeader", culture);
                        
            // Column 1 of each grid is never relabelled here; only its visibility is switched, by
            // the Number check-box handlers.
            ArchivesGrid.Columns[0].Header = rm.GetString("ArchivesGrid0Header", culture);
            ArchivesGrid.Columns[2].Header = rm.GetString("ArchivesGrid2Header", culture);
            ArchivesGrid.Columns[3].Header = rm.GetString("ArchivesGrid3Header", culture);

            MastersGrid.Columns[0].Header = rm.GetString("MastersGrid0Header", culture);
            MastersGrid.Columns[2].Header = rm.GetString("MastersGrid2Header", culture);
            MastersGrid.Columns[3].Header = rm.GetString("MastersGrid3Header", culture);
            MastersGrid.Columns[4].Header = rm.GetString("MastersGrid4Header", culture);
            MastersGrid.Columns[5].Header = rm.GetString("MastersGrid5Header", culture);
            MastersGrid.Columns[6].Header = rm.GetString("MastersGrid6Header", culture);
            MastersGrid.Columns[7].Header = rm.GetString("MastersGrid7Header", culture);

            // The plugins grid takes its first header from the masters key, so column 0 shows the
            // same text in both grids.
            PluginsGrid.Columns[0].Header = rm.GetString("MastersGrid0Header", culture);
            PluginsGrid.Columns[2].Header = rm.GetString("PluginsGrid2Header", culture);
            PluginsGrid.Columns[3].Header = rm.GetString("PluginsGrid3Header", culture);
            PluginsGrid.Columns[4].Header = rm.GetString("PluginsGrid4Header", culture);
            PluginsGrid.Columns[5].Header = rm.GetString("PluginsGrid5Header", culture);
            PluginsGrid.Columns[6].Header = rm.GetString("PluginsGrid6Header", culture);
            PluginsGrid.Columns[7].Header = rm.GetString("PluginsGrid7Header", culture);            

            GroupBox_Performance.Header = rm.GetString("GroupBox_PerformanceHeader", culture);
            GroupBox_Screenshots.Header = rm.GetString("GroupBox_ScreenshotsHeader", culture);
            GroupBox_Modding.Header = rm.GetString("GroupBox_ModdingHeader", culture);
            GroupBox_Lighting.Header = rm.GetString("GroupBox_LightingHeader", culture);
            GroupBox_Water.Header = rm.GetString("GroupBox_WaterHeader", culture);
            GroupBox_Other.Header = rm.GetString("GroupBox_OtherHeader", culture);
            // Resource keys are case-sensitive by default, so keys that begin with a lower-case
            // letter, such as groupBox_LanguageHeader, must be spelled the same way in the
            // resource file.
            groupBox_Language.Header = rm.GetString("groupBox_LanguageHeader", culture);
            GroupBox_Loading.Header = rm.GetString("GroupBox_LoadingHeader", culture);
            GroupBox_ArchivesTabs.Header = rm.GetString("GroupBox_ArchivesTabsHeader", culture);
            GroupBox_MasterTabs.Header = rm.GetString("GroupBox_MasterTabsHeader", culture);
            GroupBox_PluginsTabs.Header = rm.GetString("GroupBox_PluginsTabsHeader", culture);
            groupBox_OwnKey.Header = rm.GetString("groupBox_OwnKey", culture);
            
            Button_Load.Content = rm.GetString("Button_LoadContent", culture);
            Button_Search.Content = rm.GetString("Button_SearchContent", culture);
            Button_Delete.Content = rm.GetString("Button_DeleteContent", culture);
            button_Folder.Content = rm.GetString("button_FolderContent", culture);
            Button_Apply.Content = rm.GetString("Button_ApplyContent", culture);
            Button_Exit.Content = rm.GetString("Button_ExitContent", culture);
            button_Weather.Content = rm.GetString("button_WeatherContent", culture);
            button_Recommended.Content = rm.GetString("button_RecommendedContent", culture);
            button_DefaultSettings.Content = rm.GetString("button_DefaultSettingsContent", culture);
            About.Content = rm.GetString("AboutContent", culture);
            ArchivesEnable.Content = rm.GetString("ArchivesEnableContent", culture);
            ArchivesComment.Content = rm.GetString("ArchivesCommentContent", culture);
            MastersEnable.Content = rm.GetString("MastersEnableContent", culture);
            MastersChanged.Content = rm.GetString("MastersChangedContent", culture);
            MastersComment.Content = rm.GetString("MastersCommentContent", culture);
            MastersMasters.Content = rm.GetString("MastersMastersContent", culture);
            MastersAuthor.Content = rm.GetString("MastersAuthorContent", culture);
            MastersAbout.Content = rm.GetString("MastersAboutContent", culture);
            PluginsEnable.Content = rm.GetString("PluginsEnableContent", culture);
            PluginsChanged.Content = rm.GetString("PluginsChangedContent", culture);
            PluginsComment.Content = rm.GetString("PluginsCommentContent", culture);
            PluginsMasters.Content = rm.GetString("PluginsMastersContent", culture);
            PluginsAuthor.Content = rm.GetString("PluginsAuthorContent", culture);
            PluginsAbout.Content = rm.GetString("PluginsAboutContent", culture);
            AutoLoad.Content = rm.GetString("AutoLoadContent", culture);

            // The own-key buttons use their control names as keys, without the Content suffix used
            // by the buttons above.
            button_OwnKeySet.Content = rm.GetString("Button_OwnKeySet", culture);
            button_OwnKeyGet.Content = rm.GetString("Button_OwnKeyGet", culture);
            button_OwnKeyCreate.Content = rm.GetString("Button_OwnKeyCreate", culture);
            button_OwnKeyClear.Content = rm.GetString("button_OwnKeyClear", culture);

            //ToolTip
            
            SkipProgramFlows.ToolTip = rm.GetString("SkipProgramFlowsToolTip", culture);
            // Tooltips are set on the check boxes themselves, but on the label text blocks for
            // value boxes; the value boxes get no tooltip in this block.
            UseExistingTempFile.ToolTip = rm.GetString("UseExistingTempFileToolTip", culture);
            DontThreadLoad.ToolTip = rm.GetString("DontThreadLoadToolTip", culture);
            textBlock_ThreadPriority.ToolTip = rm.GetString("textBlock_ThreadPriorityToolTip", culture);
            textBlock_Interior_Cell_Buffer.ToolTip = rm.GetString("textBlock_Interior_Cell_BufferToolTip", culture);
            textBlock_Exterior_Cell_Buffer.ToolTip = rm.GetString("textBlock_Exterior_Cell_BufferToolTip", culture);
            Show_FPS.ToolTip = rm.GetString("Show_FPSToolTip", culture);
            textBlock_Max_FPS.ToolTip = rm.GetString("textBlock_Max_FPSToolTip", culture);
            textBlock_Resolution.ToolTip = rm.GetString("textBlock_ResolutionToolTip", culture);
            Subtitles.ToolTip = rm.GetString("SubtitlesToolTip", culture);
            textBlock_Number_of_Shadows.ToolTip = rm.GetString("textBlock_Number_of_ShadowsToolTip", culture);
            textBlock_SurfaceFPS.ToolTip = rm.GetString("textBlock_SurfaceFPSToolTip", culture);
            Screen_Shot_Enable.ToolTip=rm.GetString("Screen_Shot_EnableToolTip",culture);
            textBlock_Screen_Shot_Base_Name.ToolTip = rm.GetString("textBlock_Screen_Shot_Base_NameToolTip", culture);
            textBlock_Screen_Shot_Index.ToolTip = rm.GetString("textBlock_Screen_Shot_IndexToolTip", culture);
            AllowYesToAll.ToolTip = rm.GetString("AllowYesToAllToolTip", culture);
            Background_Keyboard.ToolTip = rm.GetString("Background_KeyboardToolTip", culture);
            ShowHitFader.ToolTip = rm.GetString("ShowHitFaderToolTip", culture);
            Disable_Audio.ToolTip = rm.GetString("Disable_AudioToolTip", culture);
            textBlock_PC_Footstep_Volume.ToolTip = rm.GetString("textBlock_PC_Footstep_VolumeToolTip", culture);
            AllowMultipleEditors.ToolTip = rm.GetString("AllowMultipleEditorsToolTip", culture);
            textBlock_Beta_Comment_File.ToolTip = rm.GetString("textBlock_Beta_Comment_FileToolTip", culture);
            High_Detail_Shadows.ToolTip = rm.GetString("High_Detail_ShadowsToolTip", culture);
            radioButton_UseLinear.ToolTip = rm.GetString("radioButton_UseLinearToolTip", culture);
            radioButton_UseQuadratic.ToolTip = rm.GetString("radioButton_UseQuadraticToolTip", culture);
            textBlock_QuadraticValue.ToolTip = rm.GetString("textBlock_QuadraticValueToolTip", culture);
            textBlock_QuadraticRadiusMult.ToolTip = rm.GetString("textBlock_QuadraticRadiusMultToolTip", culture);
            textBlock_Maximum_Shadows_Per_Object.ToolTip = rm.GetString("textBlock_Maximum_Shadows_Per_ObjectToolTip", culture);
            
            // Each own-key label and its text box share one tooltip key, so hovering over either
            // one shows the same help.
            textBlock_OwnKeyName.ToolTip = rm.GetString("textBlock_OwnKeyNameToolTip", culture);
            textBox_OwnKeyName.ToolTip = rm.GetString("textBlock_OwnKeyNameToolTip", culture);
            textBlock_OwnKeySection.ToolTip = rm.GetString("textBlock_OwnKeySectionToolTip", culture);
            textBox_OwnKeySection.ToolTip = rm.GetString("textBlock_OwnKeySectionToolTip", culture);
            textBlock_OwnKeyValue.ToolTip = rm.GetString("textBlock_OwnKeyValueToolTip", culture);
            textBox_OwnKeyValue.ToolTip = rm.GetString("textBlock_OwnKeyValueToolTip", culture);
            button_OwnKeySet.ToolTip = rm.GetString("Button_OwnKeySetToolTip", culture);
            button_OwnKeyGet.ToolTip = rm.GetString("Button_OwnKeyGetToolTip", culture);
            button_OwnKeyCreate.ToolTip = rm.GetString("Button_OwnKeyCreateToolTip", culture);
                        
            // DontLoadedIni and ForIdiots are the two notices that Reset and LoadIniSettings show
            // and hide in turn. Their text is refreshed here whichever one is visible.
            DontLoadedIni.Text = rm.GetString("DontLoadedIniText", culture);
            ForIdiots.Text = rm.GetString("ForIdiotsText", culture);
            textBlock_OwnKeyName.Text = rm.GetString("textBlock_OwnKeyName", culture);
            textBlock_OwnKeyValue.Text = rm.GetString("textBlock_OwnKeyValue", culture);
            textBlock_OwnKeySection.Text = rm.GetString("textBlock_OwnKeySection", culture);

            // The context-menu headers of the three grids follow. Each menu has six entries: add,
            // delete, enable all, disable all, renumber and register all.
            CM_AddArchive.Header = rm.GetString("CM_AddArchive", culture);
            CM_AddPlugin.Header = rm.GetString("CM_AddPlugin", culture);
            CM_AddMasterFile.Header = rm.GetString("CM_AddMasterFile", culture);
            CM_DeleteArchive.Header = rm.GetString("CM_DeleteArchive", culture);
            CM_DeletePlugin.Header = rm.GetString("CM_DeletePlugin", culture);
            CM_DeleteMasterFile.Header = rm.GetString("CM_DeleteMasterFile", culture);
            CM_EnableAllArchives.Header = rm.GetString("CM_EnableAllArchives", culture);
            CM_EnableAllPlugins.Header = rm.GetString("CM_EnableAllPlugins", culture);
            CM_EnableAllMasterFiles.Header = rm.GetString("CM_EnableAllMasterFiles", culture);
            CM_DisableAllArchives.Header = rm.GetString("CM_DisableAllArchives", culture);
            CM_DisableAllPlugins.Header = rm.GetString("CM_DisableAllPlugins", culture);
            CM_DisableAllMasterFiles.Header = rm.GetString("CM_DisableAllMasterFiles", culture);
            CM_RecalculationArchives.Header = rm.GetString("CM_RecalculationArchives", culture);
            CM_RecalculationPlugins.Header = rm.GetString("CM_RecalculationPlugins", culture);
            CM_RecalculationMasterFiles.Header = rm.GetString("CM_RecalculationMasterFiles", culture);
            CM_RegisterAllArchives.Header = rm.GetString("CM_RegisterAllArchives", culture);
            CM_RegisterAllPlugins.Header = rm.GetString("CM_RegisterAllPlugins", culture);
            CM_RegisterAllMasterFiles.Header = rm.GetString("CM_RegisterAllMasterFiles", culture);
        }
        /// <summary>
        /// Получение строки ресурса для текущей культуры
        /// </summary>
        public string GetMessage(string input)
        {
            // A new ResourceManager with the same base name as in AdjustCulture is built on each
            // call, and the string is looked up for the culture field. Callers concatenate the
            // result with their own text, so a missing key leaves only that text.
            ResourceManager rm = new ResourceManager("TESIniTweaker.TESIniTweaker", typeof(MainWindow).Assembly);
            return rm.GetString(input, culture);
        }

        /// <summary>
        /// Удаление файла конфигурации из памяти
        /// </summary>
        public void Delete()
        {
            // The index is taken before removal because the same position is then removed from the
            // combo box, whose items are kept in the same order as Morrowind_INI.
            int i = INI_File.Default;
            // With an empty list nothing happens, so a Delete with no configuration left does
            // nothing.
            if (INI_File.Morrowind_INI.Count > 0)
            {
                INI_File.Morrowind_INI.RemoveAt(i);
                // Removal shifts the later entries down, so each Number is rewritten to match its
                // new position. With three entries and the one at 1 removed, the former entry 2
                // gets Number 1.
                for (int j = 0; j < INI_File.Morrowind_INI.Count; j++)
                {
                    INI_File.Morrowind_INI[j].Number = j;
                }
                // Default is reset to the first entry here, while the combo selection set below
                // can point elsewhere.
                INI_File.Default = 0;
                ComboBox_GamePath.Items.RemoveAt(i);
                // Trace: removing entry 1 of three leaves two; since 1 < 2, the selection moves to
                // the entry that slid into that slot. Removing entry 2 of three leaves i equal to
                // the count, so the selection falls back to index 0.
                if (i < INI_File.Morrowind_INI.Count)
                {
                    ComboBox_GamePath.SelectedIndex = i;
                }
                else ComboBox_GamePath.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Удаление объектов конфигурации, отображаемых при загрузке при смене конфигурации
        /// </summary>
        public void Reset()
        {
            // Unbinding the three grids stops them from showing the shared lists, which the next
            // Load replaces with new objects and binds again.
            PluginsGrid.ItemsSource = null;
            ArchivesGrid.ItemsSource = null;
            MastersGrid.ItemsSource = null;

            // Clearing the DataContext first cuts any binding to Settings.Instance, so the false
            // values set just below stay on the controls and do not reach the settings of the
            // configuration being left.
            AllowYesToAll.DataContext = null;
            AllowMultipleEditors.DataContext = null;
            Screen_Shot_Enable.DataContext = null;
            Subtitles.DataContext = null;
            SkipProgramFlows.DataContext = null;
            DontThreadLoad.DataContext = null;
            Disable_Audio.DataContext = null;
            Background_Keyboard.DataContext = null;
            ShowHitFader.DataContext = null;
            Show_FPS.DataContext = null;
            UseExistingTempFile.DataContext = null;
            High_Detail_Shadows.DataContext = null;
            radioButton_UseLinear.DataContext = null;
            radioButton_UseQuadratic.DataContext = null;

            AllowYesToAll.IsChecked = false;
            AllowMultipleEditors.IsChecked = false;
            Screen_Shot_Enable.IsChecked = false;
            Subtitles.IsChecked = false;
            SkipProgramFlows.IsChecked = false;
            DontThreadLoad.IsChecked = false;
            Disable_Audio.IsChecked = false;
            Background_Keyboard.IsChecked = false;
            ShowHitFader.IsChecked = false;
            Show_FPS.IsChecked = false;
            UseExistingTempFile.IsChecked = false;
            High_Detail_Shadows.IsChecked = false;
            radioButton_UseLinear.IsChecked = false;
            radioButton_UseQuadratic.IsChecked = false;

            AllowYesToAll.IsEnabled=false;
            AllowMultipleEditors.IsEnabled = false;
            Screen_Shot_Enable.IsEnabled = false;
            Subtitles.IsEnabled = false;
            SkipProgramFlows.IsEnabled = false;
            DontThreadLoad.IsEnabled = false;
            Disable_Audio.IsEnabled = false;
            Background_Keyboard.IsEnabled = false;
            ShowHitFader.IsEnabled = false;
            Show_FPS.IsEnabled = false;
            UseExistingTempFile.IsEnabled = false;
            High_Detail_Shadows.IsEnabled = false;
            radioButton_UseLinear.IsEnabled = false;
            radioButton_UseQuadratic.IsEnabled = false;

            //TextBlock
            textBlock_ThreadPriority.IsEnabled = false;
            textBlock_Beta_Comment_File.IsEnabled = false;
            textBlock_Exterior_Cell_Buffer.IsEnabled = false;
            textBlock_Interior_Cell_Buffer.IsEnabled = false;
            textBlock_Max_FPS.IsEnabled = false;
            textBlock_Number_of_Shadows.IsEnabled = false;
            textBlock_PC_Footstep_Volume.IsEnabled = false;
            textBlock_QuadraticRadiusMult.IsEnabled = false;
            textBlock_QuadraticValue.IsEnabled = false;
            textBlock_Screen_Shot_Base_Name.IsEnabled = false;
            textBlock_Screen_Shot_Index.IsEnabled = false;
            textBlock_Maximum_Shadows_Per_Object.IsEnabled = false;
            textBlock_SurfaceFPS.IsEnabled = false;
            textBlock_Resolution.IsEnabled = false;
            
            //Text
            textBox_ThreadPriority.Text = "";
            // The values are blanked here. LoadIniSettings refills them from Settings.Instance
            // after the next successful Load.
            textBox_Interior_Cell_Buffer.Text = "";
            textBox_Exterior_Cell_Buffer.Text = "";
            textBox_Number_of_Shadows.Text = "";
            textBox_PC_Footstep_Volume.Text = "";
            textBox_QuadraticValue.Text = "";
            textBox_QuadraticRadiusMult.Text = "";
            textBox_Beta_Comment_File.Text = "";
            textBox_Screen_Shot_Base_Name.Text = "";
            textBox_Max_FPS.Text = "";
            textBox_Screen_Shot_Index.Text = "";
            textBox_Maximum_Shadows_Per_Object.Text = "";
            textBox_SurfaceFPS.Text = "";
            textBox_Resolution.Text = "";

            textBox_ThreadPriority.IsEnabled = false;
            textBox_Interior_Cell_Buffer.IsEnabled = false;
            textBox_Exterior_Cell_Buffer.IsEnabled = false;
            textBox_Number_of_Shadows.IsEnabled = false;
            textBox_PC_Footstep_Volume.IsEnabled = false;
            textBox_QuadraticValue.IsEnabled = false;
            textBox_QuadraticRadiusMult.IsEnabled = false;
            textBox_Beta_Comment_File.IsEnabled = false;
            textBox_Screen_Shot_Base_Name.IsEnabled = false;
            textBox_Max_FPS.IsEnabled = false;
            textBox_Screen_Shot_Index.IsEnabled = false;
            textBox_Maximum_Shadows_Per_Object.IsEnabled = false;
            textBox_SurfaceFPS.IsEnabled = false;
            textBox_Resolution.IsEnabled = false;
            
            button_Weather.IsEnabled = false;
            button_Recommended.IsEnabled = false;
            button_DefaultSettings.IsEnabled = false;

            // The not-loaded notice is shown and the other one hidden, the reverse of what
            // LoadIniSettings does at the end of a load.
            DontLoadedIni.Visibility = Visibility.Visible;
            ForIdiots.Visibility = Visibility.Hidden;

            // Apply stays off until the next change calls ApplyActivate again.
            Button_Apply.IsEnabled = false;

            textBlock_OwnKeyName.IsEnabled = false;
            textBlock_OwnKeySection.IsEnabled = false;
            textBlock_OwnKeyValue.IsEnabled = false;

            textBox_OwnKeyName.IsEnabled = false;
            textBox_OwnKeySection.IsEnabled = false;
            textBox_OwnKeyValue.IsEnabled = false;

            button_OwnKeySet.IsEnabled = false;
            button_OwnKeyGet.IsEnabled = false;
            button_OwnKeyCreate.IsEnabled = false;

            // Cleared last, so Apply, OK and the add dialogs skip their write and list paths until
            // Load runs again.
            INI_Loaded = false;
        }

        /// <summary>
        /// Процедура инициализации интерфейса при запуске, т.е. при считывании настроек автозагрузки плагинов
        /// </summary>
        public void LoadSettings()
        {
            // Deserialize fills Program_Settings.Instance before anything reads it. Each line
            // below then copies one saved flag into a check box, grouped as archives (three
            // flags), masters (seven) and plugins (seven), the same flags the visibility handlers
            // further down write back.
            Program_Settings.Instance.Deserialize();
            AutoLoad.IsChecked = Program_Settings.Instance.AutoLoading;
            
            ArchivesEnable.IsChecked = Program_Settings.Instance.Vis_Archives_Enabled;
            ArchivesNumber.IsChecked = Program_Settings.Instance.Vis_Archives_Number;
            ArchivesComment.IsChecked = Program_Settings.Instance.Vis_Archives_Comment;

            MastersEnable.IsChecked = Program_Settings.Instance.Vis_Masters_Enabled;
            MastersNumber.IsChecked = Program_Settings.Instance.Vis_Masters_Number;
            MastersChanged.IsChecked = Program_Settings.Instance.Vis_Masters_Changed;
          	MastersComment.IsChecked = Program_Settings.Instance.Vis_Masters_Comment;
            MastersMasters.IsChecked = Program_Settings.Instance.Vis_Masters_Masters;
            MastersAuthor.IsChecked = Program_Settings.Instance.Vis_Masters_Author;
            MastersAbout.IsChecked = Program_Settings.Instance.Vis_Masters_About;

            PluginsEnable.IsChecked = Program_Settings.Instance.Vis_Plugins_Enabled;
            PluginsNumber.IsChecked = Program_Settings.Instance.Vis_Plugins_Number;
            PluginsChanged.IsChecked = Program_Settings.Instance.Vis_Plugins_Changed;
            PluginsComment.IsChecked = Program_Settings.Instance.Vis_Plugins_Comment;
            PluginsMasters.IsChecked = Program_Settings.Instance.Vis_Plugins_Masters;
            PluginsAuthor.IsChecked = Program_Settings.Instance.Vis_Plugins_Author;
            PluginsAbout.IsChecked = Program_Settings.Instance.Vis_Plugins_About;
        }

        public void LoadLanguages()
        {
            // The order of the items fixes the index mapping used below: 0 is Russian and 1 is
            // English.
            comboBox_Language.Items.Add("Русский");
            comboBox_Language.Items.Add("English");
            // A stored language name wins. If neither name is stored, the system culture decides:
            // ru-RU gives index 0 and any other culture, for example de-DE, gives index 1.
            if (Program_Settings.Instance.Language == "Русский") comboBox_Language.SelectedIndex = 0;
            else if (Program_Settings.Instance.Language == "English") comboBox_Language.SelectedIndex = 1;
            else
            if (culture.Name == "ru-RU") comboBox_Language.SelectedIndex = 0;
            else comboBox_Language.SelectedIndex = 1;
        }

        /// <summary>
        /// Перенумеровка отображаемых мастер-файлов
        /// </summary>
        public void NumbersRecalculationMasters(int count)
        {
            // Masters are numbered from 0 in list order. Callers pass the list's Count, so the
            // whole list is renumbered.
            for (int i = 0; i < count; i++)
            {
                PluginFile.Master_Files[i].Number = i;
            }
        }
        /// <summary>
        /// Перенумеровка плагинов
        /// </summary>
        public void NumbersRecalculationPlugins(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Plugin numbers continue after the masters. With 3 master files, plugin 0 gets 3
                // and plugin 2 gets 5, so any change in the number of masters needs this method as
                // well, as AddMasterFile and MasterDeleted do.
                PluginFile.Plugins[i].Number = i + PluginFile.Master_Files.Count;
            }
        }
        /// <summary>
        /// Перенумеровка архивов
        /// </summary>
        public void NumbersRecalculationArchives(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Archive numbers start at 0 in list order and do not depend on the other two
                // lists.
                Archives.ArchivesList[i].Number = i;
            }
        }

        /// <summary>
        /// Регистрация всех архивов для отображения, находящихся в папке Data Files
        /// </summary>
        public void RegisterAllArchives()
        {
            // A pending row edit is committed first, so the list matches what the grid shows
            // before names are compared and the grid is refreshed.
            ArchivesGrid.CommitEdit(DataGridEditingUnit.Row, true);
            // Only the Data Files folder of the current configuration is searched for .bsa files,
            // without its subfolders.
            String[] filePaths = Directory.GetFiles(INI_File.Morrowind_INI[INI_File.Default].AbsPath, "*.bsa");
            String sp = null;
            bool found;
            for (int i = 0; i < filePaths.Length; i++)
            {
                // The file name is the part after the last backslash; for example "X:\Game\Data
                // Files\Extra.bsa" gives "Extra.bsa".
                sp = filePaths[i].Substring(filePaths[i].LastIndexOf("\\") + 1);
                found = false;
                // The name test is exact and case-sensitive, so only that exact spelling is left
                // out.
                if (sp != "Morrowind.bsa")
                {
                    // The inner loop keeps running after a match. found only records that some
                    // listed entry has the same name, so names already listed are not added a
                    // second time.
                    for (int j = 0; j < Archives.ArchivesList.Count; j++)
                    {
                        if (sp == Archives.ArchivesList[j].Name) found = true;
                    }

                    if (!found)
                    {
                        // New archives are added enabled, with an empty comment.
                        Archives.Add(sp, true, "");
                    }
                }
            }
            // Refresh redraws the grid from the changed list. Apply is enabled even when no new
            // file was found.
            ArchivesGrid.Items.Refresh();
            ApplyActivate();
        }

        /// <summary>
        /// Регистрация всех плагинов для отображения, находящихся в папке Data Files
        /// </summary>
        public void RegisterAllPlugins()
        {
            PluginsGrid.CommitEdit(DataGridEditingUnit.Row, true);
            // The same scan as for archives, for .esp files, with no name left out.
            String[] filePaths = Directory.GetFiles(INI_File.Morrowind_INI[INI_File.Default].AbsPath, "*.esp");
            String sp = null;
            bool found = false;
            for (int i = 0; i < filePaths.Length; i++)
            {
                sp = filePaths[i].Substring(filePaths[i].LastIndexOf("\\") + 1);
                found = false;
                // A plugin counts as listed when its bare file name equals the Name of any entry
                // in PluginFile.Plugins.
                for (int j = 0; j < PluginFile.Plugins.Count; j++)
                {
                    if (sp == PluginFile.Plugins[j].Name) found = true;
                }
                if (!found)
                {
                    FileInfo fi = new FileInfo(filePaths[i]);
                    string Author = "", Description = "", Masters = "";
                    // Unlike archives, each new plugin goes through PluginFile.ScanPlugin with its
                    // FileInfo, the Windows-1251 code page and its bare name. The Author,
                    // Description and Masters outputs are not used here, and the grid is then
                    // refreshed from PluginFile.Plugins.
                    PluginFile.ScanPlugin(true, fi, Encoding.GetEncoding(1251), sp, "", out Author, out Description, out Masters);
                }
            }
            PluginsGrid.Items.Refresh();
            ApplyActivate();
        }

        /// <summary>
        /// Регистрация всех мастер-файлов для отображения, находящихся в папке Data Files
        /// </summary>
        public void RegisterAllMasterFiles()
        {
            MastersGrid.CommitEdit(DataGridEditingUnit.Row, true);
            // The same pattern for .esm files, with duplicates checked against
            // PluginFile.Master_Files.
            String[] filePaths = Directory.GetFiles(INI_File.Morrowind_INI[INI_File.Default].AbsPath, "*.esm");
            String sp = null;
            bool found = false;
            for (int i = 0; i < filePaths.Length; i++)
            {
                sp = filePaths[i].Substring(filePaths[i].LastIndexOf("\\") + 1);
                found = false;
                for (int j = 0; j < PluginFile.Master_Files.Count; j++)
                {
                    if (sp == PluginFile.Master_Files[j].Name) found = true;
                }
                if (!found)
                {
                    FileInfo fi = new FileInfo(filePaths[i]);
                    string Author = "", Description = "", Masters = "";
                    // ScanPlugin receives the same arguments as in RegisterAllPlugins; only the
                    // file and its name differ.
                    PluginFile.ScanPlugin(true, fi, Encoding.GetEncoding(1251), sp, "", out Author, out Description, out Masters);
                }
            }
            MastersGrid.Items.Refresh();
            ApplyActivate();
        }

        /// <summary>
        /// Активация кнопки Apply
        /// </summary>
        public void ApplyActivate()
        {
            // The edit paths call this. The button is disabled again only by a click on Apply or
            // by Reset.
            Button_Apply.IsEnabled = true;
        }

        /// <summary>
        /// Функция установки/считывания значения собственного ключа
        /// </summary>
        private void OwnKey(bool set)
        {
            // SectionNumber -1 means that no section is chosen, and KeyNumber 0 means that no key
            // was found. KeyNumber stays 0 when the section search fails, so the key test further
            // down reports the key as missing as well.
            int SectionNumber = -1;
            int KeyNumber = 0;
            // With a section name given, the first section whose text contains that name, ignoring
            // case, is used. FixSection has already added the brackets, so "[general]" matches a
            // section that contains "[General]".
            if (textBox_OwnKeySection.Text != "")
            {
                for (int i = 0; i < INI_File.Sections.Count; i++)
                {
                    if (INI_File.Sections[i].ToString().IndexOf(textBox_OwnKeySection.Text, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        SectionNumber = i;
                        // The key is looked up only inside that section. The "=" appended to the
                        // name keeps "Max FPS" from matching a key such as "Max FPS Limit=", where
                        // another character follows the name.
                        KeyNumber = Settings.Instance.FindSetting(SectionNumber, textBox_OwnKeyName.Text + "=", false);
                        break; 
                    }
                }
                // The error goes to the console, but the method continues. KeyNumber is still 0,
                // so the key-not-found message follows as well.
                if (SectionNumber == -1)
                {
                    textBox_Console.Text += GetMessage("Error_SectionNotFound") + textBox_OwnKeySection.Text + "." + "\n";
                }
            }
            else KeyNumber = Settings.Instance.FindSetting(textBox_OwnKeyName.Text + "=", ref SectionNumber);

            // Without a section, the ref overload searches the whole file, and the code below
            // indexes Sections with SectionNumber, so that path relies on the call filling it in
            // whenever it returns a position above 0. An empty key name is refused here, after
            // that search has already run.
            if (textBox_OwnKeyName.Text != "")
            {
                // Only a position above 0 counts as found. The value is read starting one
                // character before that position.
                if (KeyNumber > 0)
                {                    
                    try
                    {
                        int NLPosition = 0;
                        // The value ends at the first line-break character after the key
                        // position, '\n' when no '\r' follows. Files with CRLF or with bare LF
                        // line endings are both handled this way.
                        if (INI_File.Sections[SectionNumber].ToString().IndexOf("\r", KeyNumber) == -1 || INI_File.Sections[SectionNumber].ToString().IndexOf("\n", KeyNumber) < INI_File.Sections[SectionNumber].ToString().IndexOf("\r", KeyNumber))
                            NLPosition = INI_File.Sections[SectionNumber].ToString().IndexOf("\n", KeyNumber);
                        else NLPosition = INI_File.Sections[SectionNumber].ToString().IndexOf("\r", KeyNumber);
                        // OldString runs from KeyNumber - 1 up to, but not including, the line
                        // break. For example, KeyNumber 10 with the line break at 14 gives
                        // Substring(9, 5), the characters 9 to 13.
                        string OldString = INI_File.Sections[SectionNumber].ToString().Substring(KeyNumber - 1, NLPosition - KeyNumber + 1);
                        // Set with a non-empty value replaces the old text. Get copies the old
                        // text into the value box. Set with an empty value only reports empty
                        // fields.
                        if (textBox_OwnKeyValue.Text != "" && set != false)
                        {
                            // The replacement is limited to the range that starts at KeyNumber - 1
                            // and spans OldString.Length + 1 characters, so only this occurrence
                            // changes and equal text elsewhere in the section stays. In the
                            // example above the range starts at 9 with count 6, covering 9 to 14.
                            INI_File.Sections[SectionNumber].Replace(OldString, textBox_OwnKeyValue.Text, KeyNumber - 1, OldString.Length + 1);
                            //Console
                            if (textBox_OwnKeySection.Text != "") textBox_Console.Text += textBox_OwnKeySection.Text + "\t" + textBox_OwnKeyName.Text + "=" + textBox_OwnKeyValue.Text + "\n";
                            else textBox_Console.Text += textBox_OwnKeyName.Text + "=" + textBox_OwnKeyValue.Text + "\n";
                            ApplyActivate();
                        }
                        else if (!set) textBox_OwnKeyValue.Text = OldString;
                        else textBox_Console.Text += GetMessage("Error_EmptyFields") + "\n";
                    }
                    catch (Exception ex)
                    {
                        // Any exception from slicing the text ends here with its message in the
                        // console. One case is a key on the last line with no line break after it:
                        // NLPosition is then -1, and the Substring length becomes negative.
                        textBox_Console.Text += GetMessage("UnknownError") + ex.Message + "\n";
                    }
                }
                else textBox_Console.Text += GetMessage("Error_NotFoundOwnParameter") + textBox_OwnKeyName.Text + "." + "\n";
            }
            else textBox_Console.Text += GetMessage("Error_EmptyFields") + "\n";
            // The console is scrolled to the end after every outcome, so the newest message is
            // visible.
            textBox_Console.ScrollToEnd();
        }

        /// <summary>
        /// Функция создания собственного ключа
        /// </summary>
        private void CreateKey() 
        {
            // Both the section and the name are required. The value may be empty, which gives a
            // line such as "Key=".
            if (textBox_OwnKeySection.Text != "" && textBox_OwnKeyName.Text != "")
            {
                try
                {
                    // If no section matches, nothing is created and the console says so.
                    int WhatSection = -1;//Расположение данной секции, подходящей под введенное значение
                    int i;
                    // The section match is the same as in OwnKey: the first section whose text
                    // contains the bracketed name, ignoring case.
                    for (i = 0; i < INI_File.Sections.Count; i++)
                    {
                        if (INI_File.Sections[i].ToString().IndexOf(textBox_OwnKeySection.Text, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            WhatSection = i;
                            break;
                        }
                    }
                    if (WhatSection == -1)
                    {
                        textBox_Console.Text += GetMessage("Error_SectionNotFound") + textBox_OwnKeySection.Text + "." + "\n";
                    }
                    else
                    {
                        // The new line is appended to the end of that section's text and followed
                        // by an empty line, with CR LF line endings. No search is made for an
                        // existing key with the same name.
                        INI_File.Sections[WhatSection].Append(textBox_OwnKeyName.Text + "=" + textBox_OwnKeyValue.Text + "\r\n\r\n");
                        textBox_Console.Text += GetMessage("Console_Parameter") + textBox_OwnKeyName.Text + "=" + textBox_OwnKeyValue.Text + GetMessage("Console_Created") +textBox_OwnKeySection.Text + "\n";
                        ApplyActivate();
                    }
                }
                catch (Exception ex)
                {
                    textBox_Console.Text += GetMessage("UnknownError")+ex.Message;
                }
            }
            else textBox_Console.Text += GetMessage("Error_EmptyFields") + "\n";
            textBox_Console.ScrollToEnd();
        }

        /// <summary>
        /// Функция, расставляющая [] в названии раздела для собственного ключа
        /// </summary>
        private void FixSection()
        {
            // Empty section text stays empty, so OwnKey can take its whole-file search path.
            if (textBox_OwnKeySection.Text!="")
            {
                // Each missing bracket is added on its own: "General" becomes "[General]",
                // "[General" gets only the closing bracket and "General]" only the opening one.
                if (textBox_OwnKeySection.Text.StartsWith("[") != true)
                {
                    textBox_OwnKeySection.Text = "[" + textBox_OwnKeySection.Text;
                }
                if (textBox_OwnKeySection.Text.EndsWith("]") != true)
                {
                    textBox_OwnKeySection.Text += "]";
                }
            }
        }

        private void AddPlugin()
        {
            // Without a loaded configuration the call does nothing. This matters because the
            // Ctrl+P shortcut in AppKeyDown reaches this method directly.
            if (INI_Loaded)
            {
                // A pending row edit is committed before the list is searched and the grid
                // refreshed.
                PluginsGrid.CommitEdit(DataGridEditingUnit.Row, true);
                Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
                openDlg.Title = "Выберите нужный ESP-файл";
                openDlg.Filter = "ESP files |*.esp";
                Nullable<bool> result = openDlg.ShowDialog();
                // A name that is already listed shows the edit error and forces result to false,
                // so the same plugin name is never added twice through this dialog.
                for (int i = 0; i < PluginFile.Plugins.Count; i++)
                {
                    if (openDlg.SafeFileName == PluginFile.Plugins[i].Name)
                    {
                        MessageBox.Show(GetMessage("EditError"));
                        result = false;
                    }
                }
                // result is true only when the user confirmed a file and no duplicate was found.
                if (result == true)
                {
                    string Author = "", Description = "", Masters = "";
                    Encoding enc = Encoding.GetEncoding(1251);
                    // Only the chosen file's name is used. The FileInfo points into the Data Files
                    // folder of the current configuration, so a file picked in another folder is
                    // looked for there under the same name.
                    FileInfo fi_esp = new FileInfo(INI_File.Morrowind_INI[INI_File.Default].AbsPath + openDlg.SafeFileName);
                    PluginFile.ScanPlugin(true, fi_esp, enc, openDlg.SafeFileName, "", out Author, out Description, out Masters);
                    // Items.Refresh throws InvalidOperationException while the grid is inside an
                    // add or edit transaction. That case shows the edit error instead of ending
                    // the program.
                    try
                    {
                        PluginsGrid.Items.Refresh();
                        ApplyActivate();
                    }
                    catch (InvalidOperationException)
                    {
                        MessageBox.Show(GetMessage("EditError"));
                    }
                }
            }            
        }

        private void AddMasterFile()
        {
            if (INI_Loaded)
            {
                MastersGrid.CommitEdit(DataGridEditingUnit.Row, true);
                Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
                openDlg.Title = "Выберите нужный ESM-файл";
                openDlg.Filter = "ESM files |*.esm";
                // The same dialog, duplicate check and scan as in AddPlugin, applied to master
                // files.
                Nullable<bool> result = openDlg.ShowDialog();
                for (int i = 0; i < PluginFile.Master_Files.Count; i++)
                {
                    if (openDlg.SafeFileName == PluginFile.Master_Files[i].Name)
                    {
                        MessageBox.Show(GetMessage("EditError"));
                        result = false;
                    }
                }
                if (result == true)
                {
                    string Author = "", Description = "", Masters = "";
                    Encoding enc = Encoding.GetEncoding(1251);
                    FileInfo fi_esm = new FileInfo(INI_File.Morrowind_INI[INI_File.Default].AbsPath + openDlg.SafeFileName);
                    PluginFile.ScanPlugin(true, fi_esm, enc, openDlg.SafeFileName, "", out Author, out Description, out Masters);
                    try
                    {
                        // Plugin numbers start after the masters, so they are recomputed from the
                        // current master count before both grids are refreshed.
                        NumbersRecalculationPlugins(PluginFile.Plugins.Count);
                        MastersGrid.Items.Refresh();
                        PluginsGrid.Items.Refresh();
                        ApplyActivate();
                    }
                    catch (InvalidOperationException)
                    {
                        MessageBox.Show(GetMessage("EditError"));
                    }
                }
            }
        }

        private void AddArchive()
        {
            if (INI_Loaded)
            {
                ArchivesGrid.CommitEdit(DataGridEditingUnit.Row, true);
                Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
                openDlg.Title = "Выберите нужный ini-файл";
                openDlg.Filter = "BSA archives |*.bsa";
                Nullable<bool> result = openDlg.ShowDialog();
                // Archives use the same duplicate test by bare file name against
                // Archives.ArchivesList.
                for (int i = 0; i < Archives.ArchivesList.Count; i++)
                {
                    if (openDlg.SafeFileName == Archives.ArchivesList[i].Name)
                    {
                        MessageBox.Show(GetMessage("EditError"));
                        result = false;
                    }
                }
                if (result == true)
                {
                    // The chosen archive is added enabled with an empty comment, the same as in
                    // RegisterAllArchives; the file itself is not read.
                    Archives.Add(openDlg.SafeFileName, true, "");
                    ArchivesGrid.Items.Refresh();
                    ApplyActivate();
                }
            }
        }

        #region Основные элементы
        private void Button_Load_Click(object sender, RoutedEventArgs e)
        {
            Load();
        }

        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            // Only a loaded configuration is written. Program settings such as column visibility
            // and language are saved on every click, loaded or not.
            if (INI_Loaded)
            {
                INI_File.Morrowind_INI[INI_File.Default].Write();
            }
            Program_Settings.Instance.Serialize();
            Button_Apply.IsEnabled = false;
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // The current configuration is written before shutdown; Program_Settings is not
            // serialized on this path.
            if (INI_Loaded) INI_File.Morrowind_INI[INI_File.Default].Write();
            curApp.Shutdown();
        }

        private void Button_Search_Click(object sender, RoutedEventArgs e)
        {
            // The chosen file is compared by full path with the known configurations. A match
            // throws, and the catch below shows the message, so no entry is added.
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            openDlg.Title = "Выберите нужный ini-файл";
            openDlg.Filter = "Ini files |*.ini";
            Nullable<bool> result = openDlg.ShowDialog();
            if (result == true)
            {
                try
                {
                    foreach (INI_File ini in INI_File.Morrowind_INI)
                    {
                        if (ini.Path == openDlg.FileName)
                        {
                           throw new Exception("Этот файл уже присутствует в списке.");
                        }
                    }
                    // The section list is emptied before the new file becomes current, so no
                    // section text from the previous file can be written into it. A file already
                    // in the list leaves the loaded one untouched.
                    INI_File.Sections = new List<StringBuilder>();
                    INI_File.Morrowind_INI.Add(new INI_File(openDlg.FileName, INI_File.Morrowind_INI.Count)); 
                    // The new entry becomes the default. Its combo item is only added below, so
                    // this SelectedIndex is ignored and Path_Changed later sees no change; the
                    // previous configuration is therefore unloaded here, as Path_Changed does.
                    INI_File.Default = INI_File.Morrowind_INI.Count - 1;
                    ComboBox_GamePath.SelectedIndex = INI_File.Default;
                    Reset();
                    button_Folder.IsEnabled = true;
                    button_Data_Files.IsEnabled = true;

                    // The Data Files folder is derived by replacing the file name in the chosen
                    // path. For example "X:\Game\Settings.ini" gives "X:\Game\Data Files\".
                    INI_File.Morrowind_INI[INI_File.Default].AbsPath = openDlg.FileName.Replace(openDlg.SafeFileName, @"Data Files\");

                    // The combo item is added after the list entry, so both stay in the same
                    // order. The list is then saved with the new Default.
                    INI_File.AddElementToComboBox(ComboBox_GamePath, openDlg.FileName);
                    INI_File.SerializeToXml();
                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }                
        }

        private void Button_Delete_Click(object sender, RoutedEventArgs e)
        {
            Delete();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this window until the about box closes. The about box also stores
            // a culture key in the application properties.
            AboutBox form = new AboutBox();
            form.ShowDialog();
        }

        private void Button_Exit_Click(object sender, RoutedEventArgs e)
        {
            // Closes the application without writing the current configuration.
            curApp.Shutdown();
        }
        #endregion
        #region Дополнительные кнопки
        /// <summary>
        /// Очистка комментариев и сброс к стандартным настройкам производительности
        /// </summary>
        private void button_DefaultSettings_Click(object sender, RoutedEventArgs e)
        {
            // This method only sets controls and writes no section text itself. ShowHitFader and
            // the linear lighting button are the only options it turns on.
            AllowMultipleEditors.IsChecked = false;
            AllowYesToAll.IsChecked = false;
            Background_Keyboard.IsChecked = false;
            textBox_Beta_Comment_File.Text = "";
            Disable_Audio.IsChecked = false;
            DontThreadLoad.IsChecked = false;
            // Except for Max FPS, these texts equal the fallbacks that the value handlers use for
            // unreadable input; Max FPS is 240 here and 60 there.
            textBox_Exterior_Cell_Buffer.Text = "32";
            textBox_Interior_Cell_Buffer.Text = "10";
            textBox_Max_FPS.Text = "240";
            textBox_Number_of_Shadows.Text = "6";
            textBox_PC_Footstep_Volume.Text = "0.7";
            textBox_QuadraticRadiusMult.Text = "1.0";
            textBox_QuadraticValue.Text = "16.0";
            textBox_SurfaceFPS.Text="25";
            textBox_Resolution.Text = "256";
            textBox_Screen_Shot_Index.Text = "0"; 
            textBox_Maximum_Shadows_Per_Object.Text = "1";
            High_Detail_Shadows.IsChecked = false;
            textBox_Screen_Shot_Base_Name.Text = "ScreenShot";
            Screen_Shot_Enable.IsChecked = false;
            Show_FPS.IsChecked = false;
            ShowHitFader.IsChecked = true;
            SkipProgramFlows.IsChecked = false;
            Subtitles.IsChecked = false;
            textBox_ThreadPriority.Text = "-1";
            UseExistingTempFile.IsChecked = false;
            radioButton_UseLinear.IsChecked = true;
            radioButton_UseQuadratic.IsChecked = false;
        }

        /// <summary>
        /// Очистка комментариев и установка рекомендуемых параметров
        /// </summary>
        private void Recommended_Click(object sender, RoutedEventArgs e)
        {
            // Compared with the defaults, this preset turns on most flags, switches to quadratic
            // lighting and uses smaller cell buffers: 4 and 1 instead of 32 and 10.
            AllowMultipleEditors.IsChecked = true;
            AllowYesToAll.IsChecked = true;
            Background_Keyboard.IsChecked = true;
            textBox_Beta_Comment_File.Text = "BetaComments.txt";
            Disable_Audio.IsChecked = false;
            DontThreadLoad.IsChecked = false;
            textBox_Exterior_Cell_Buffer.Text = "4";
            textBox_Interior_Cell_Buffer.Text = "1";
            textBox_Max_FPS.Text = "60";
            textBox_Number_of_Shadows.Text = "6";
            textBox_PC_Footstep_Volume.Text = "0.6";
            textBox_QuadraticRadiusMult.Text = "2.0";
            textBox_QuadraticValue.Text = "3.0";
            textBox_SurfaceFPS.Text = "25";
            textBox_Resolution.Text = "256";
            textBox_Screen_Shot_Index.Text = "0";
            textBox_Maximum_Shadows_Per_Object.Text="1";
            High_Detail_Shadows.IsChecked = false;
            textBox_Screen_Shot_Base_Name.Text = "ScreenShot";
            Screen_Shot_Enable.IsChecked = true;
            Show_FPS.IsChecked = true;
            ShowHitFader.IsChecked = true;
            SkipProgramFlows.IsChecked = true;
            Subtitles.IsChecked = false;
            textBox_ThreadPriority.Text = "1";
            UseExistingTempFile.IsChecked = true;
            radioButton_UseLinear.IsChecked = false;
            radioButton_UseQuadratic.IsChecked = true;
        }

        /// <summary>
        /// Открытие диалога настроек погоды
        /// </summary>
        private void button_Weather_Click(object sender, RoutedEventArgs e)
        {
            // Apply is enabled before the dialog opens, whether or not anything is changed in it.
            Window weatherWin = new WeatherWindow();
            ApplyActivate();
            weatherWin.ShowDialog();
        }

        /// <summary>
        /// Открытие стандартным средством проводника папки с файлом игрового конфига
        /// </summary>
        private void button_Folder_Click(object sender, RoutedEventArgs e)
        {
            if (INI_File.Morrowind_INI.Count > 0)
            {
                // Explorer opens the folder that contains the current INI file, which
                // FileInfo.Directory yields.
                FileInfo fi_ini = new FileInfo(INI_File.Morrowind_INI[INI_File.Default].Path);
                System.Diagnostics.Process.Start("explorer.exe", fi_ini.Directory.ToString());
            }
        }

        /// <summary>
        /// Открытие стандартным средством проводника папки Data Files для текущего конфига
        /// </summary>
        private void button_Data_Files_Click(object sender, RoutedEventArgs e)
        {
            // Opens AbsPath, the Data Files folder derived when the file was added in
            // Button_Search_Click.
            if (INI_File.Morrowind_INI.Count > 0) System.Diagnostics.Process.Start("explorer.exe", INI_File.Morrowind_INI[INI_File.Default].AbsPath);
        }
        #endregion
        #region Собственные ключи
        private void button_OwnKeySet_Click(object sender, RoutedEventArgs e)
        {
            // FixSection runs first, so OwnKey searches with bracketed section text; the Get and
            // Create handlers use the same order.
            FixSection();
            OwnKey(true);            
        }

        private void button_OwnKeyClear_Click(object sender, RoutedEventArgs e)
        {
            // Only the console log is emptied; no section text changes.
            textBox_Console.Text = "";
        }

        private void button_OwnKeyGet_Click(object sender, RoutedEventArgs e)
        {
            FixSection();
            OwnKey(false);
        }

        private void button_OwnKeyCreate_Click(object sender, RoutedEventArgs e)
        {
            FixSection();
            CreateKey();
        }
        #endregion
        #region Элементы управления
        /// <summary>
        /// Смена выбора пути и подгрузка файла конфигурации
        /// </summary>
        private void Path_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Only a real change of the selection resets the window and saves the list with the
            // new Default. Selecting the same entry again leaves the loaded data in place.
            if (INI_File.Default != ComboBox_GamePath.SelectedIndex)
            {
                INI_File.Default = ComboBox_GamePath.SelectedIndex;             
                Reset();
                INI_File.SerializeToXml();
                INI_Loaded = false;
            }
            // When AutoLoad is on, Load runs on every selection event, including one that keeps
            // the same entry, and rebuilds the lists from the file again.
            if (AutoLoad.IsChecked == true) Load();
        }

        private void comboBox_Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The culture and the stored language name are set together. AdjustCulture also runs
            // for Russian, so the Russian texts then come from the resources.
            if (comboBox_Language.SelectedItem.ToString() == "Русский")
            {
                culture = CultureInfo.CreateSpecificCulture("ru-RU");
                Program_Settings.Instance.Language = "Русский";
            }
            else if (comboBox_Language.SelectedItem.ToString() == "English")
            {
                culture = CultureInfo.CreateSpecificCulture("en-US");
                Program_Settings.Instance.Language = "English";
            }
            AdjustCulture();
        }
        #endregion
        #region Контрольные флажки

        private void AutoLoad_Checked(object sender, RoutedEventArgs e)
        {
            // The flag reaches disk only when Program_Settings is serialized, by Apply or when the
            // window closes.
            Program_Settings.Instance.AutoLoading = true;
        }

        private void AutoLoad_Unchecked(object sender, RoutedEventArgs e)
        {
            Program_Settings.Instance.AutoLoading = false;
        }

        private void ArchivesEnable_Checked(object sender, RoutedEventArgs e)
        {
            // Archive columns map as 0 enabled, 1 number and 3 comment; column 2 has no switch.
            // Each handler both changes the column and stores the flag for the next start.
            ArchivesGrid.Columns[0].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Archives_Enabled = true;
        }

        private void ArchivesEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            ArchivesGrid.Columns[0].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Archives_Enabled = false;
        }

        private void ArchivesNumber_Checked(object sender, RoutedEventArgs e)
        {
            ArchivesGrid.Columns[1].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Archives_Number = true;
        }

        private void ArchivesNumber_Unchecked(object sender, RoutedEventArgs e)
        {
            ArchivesGrid.Columns[1].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Archives_Number = false;
        }

        private void ArchivesComment_Checked(object sender, RoutedEventArgs e)
        {
            ArchivesGrid.Columns[3].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Archives_Comment = true;
        }

        private void ArchivesComment_Unchecked(object sender, RoutedEventArgs e)
        {
            ArchivesGrid.Columns[3].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Archives_Comment = false;
        }

        private void MastersEnable_Checked(object sender, RoutedEventArgs e)
        {
            // Master columns map as 0 enabled, 1 number, 3 changed, 4 comment, 5 masters, 6 author
            // and 7 about; column 2 has no switch.
            MastersGrid.Columns[0].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Masters_Enabled = true;
        }

        private void MastersEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[0].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Masters_Enabled = false;
        }

        private void MastersNumber_Checked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[1].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Masters_Number = true;
        }

        private void MastersNumber_Unchecked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[1].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Masters_Number = false;
        }

        private void MastersChanged_Checked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[3].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Masters_Changed = true;
        }

        private void MastersChanged_Unchecked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[3].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Masters_Changed = false;
        }

        private void MastersComment_Checked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[4].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Masters_Comment = true;
        }

        private void MastersComment_Unchecked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[4].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Masters_Comment = false;
        }

        private void MastersMasters_Checked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[5].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Masters_Masters = true;
        }

        private void MastersMasters_Unchecked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[5].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Masters_Masters = false;
        }

        private void MastersAuthor_Checked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[6].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Masters_Author = true;
        }

        private void MastersAuthor_Unchecked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[6].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Masters_Author = false;
        }

        private void MastersAbout_Checked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[7].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Masters_About = true;
        }

        private void MastersAbout_Unchecked(object sender, RoutedEventArgs e)
        {
            MastersGrid.Columns[7].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Masters_About = false;
        }

        private void PluginsEnable_Checked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[0].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Plugins_Enabled = true;
        }

        private void PluginsEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[0].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Plugins_Enabled = false;
        }

        private void PluginsNumber_Checked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[1].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Plugins_Number = true;
        }

        private void PluginsNumber_Unchecked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[1].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Plugins_Number = false;
        }

        private void PluginsChanged_Checked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[3].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Plugins_Changed = true;
        }

        private void PluginsChanged_Unchecked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[3].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Plugins_Changed = false;
        }

        /// <summary>
        /// Plugins use the master layout: masters in column 5 and comment in column 4.
        /// </summary>
        private void PluginsMasters_Checked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[5].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Plugins_Masters = true;
        }

        private void PluginsMasters_Unchecked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[5].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Plugins_Masters = false;
        }

        private void PluginsComment_Checked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[4].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Plugins_Comment = true;
        }

        private void PluginsComment_Unchecked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[4].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Plugins_Comment = false;
        }

        private void PluginsAuthor_Checked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[6].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Plugins_Author = true;
        }

        private void PluginsAuthor_Unchecked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[6].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Plugins_Author = false;
        }

        private void PluginsAbout_Checked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[7].Visibility = Visibility.Visible;
            Program_Settings.Instance.Vis_Plugins_About = true;
        }

        private void PluginsAbout_Unchecked(object sender, RoutedEventArgs e)
        {
            PluginsGrid.Columns[7].Visibility = Visibility.Collapsed;
            Program_Settings.Instance.Vis_Plugins_About = false;
        }
        #endregion

        #region Обработка текстовых полей
        private void ThreadPriority_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The index is used as the place where the value text starts. The old value, as
                // held in Settings.Instance, is cut out there and the new value inserted. Example:
                // stored 1, typed "2": "1" is removed, 1 != 2 enables Apply, and "2" is inserted
                // at the same index.
                int index = Settings.Instance.FindSetting(INI_File.SectionGeneral, "ThreadPriority", true);
                // An empty box skips everything, so clearing it while typing leaves the old value
                // in the section and in Settings.Instance. The other numeric handlers have no such
                // check.
                if (textBox_ThreadPriority.Text != "")
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.ThreadPriority.ToString(), "", index, Settings.Instance.ThreadPriority.ToString().Length);
                    // Apply is enabled only for a real change, so writing back the same number
                    // leaves it off.
                    if (Settings.Instance.ThreadPriority != Convert.ToInt32(textBox_ThreadPriority.Text)) ApplyActivate();
                    Settings.Instance.ThreadPriority = Convert.ToInt32(textBox_ThreadPriority.Text);
                    INI_File.Sections[INI_File.SectionGeneral].Insert(index, Settings.Instance.ThreadPriority.ToString());
                }
            }
            catch (ArgumentException)
            {
                // StringBuilder.Replace throws ArgumentOutOfRangeException, a kind of
                // ArgumentException, when the start index and the length do not fit the section
                // text. The text is then inserted as typed, at a freshly found position.
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "ThreadPriority", true), textBox_ThreadPriority.Text);
                Settings.Instance.ThreadPriority = Convert.ToInt32(textBox_ThreadPriority.Text);
            }
            catch (FormatException)
            {
                // Input that is not a whole number, for example "1a", lands here after the old
                // value has already been cut out, so -1 is stored and its text takes the place of
                // the cut value.
                Settings.Instance.ThreadPriority = -1;
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "ThreadPriority", true), Settings.Instance.ThreadPriority);
            }
            catch (Exception ex)
            {
                // A number too large for Int32, for example "99999999999", makes Convert throw
                // OverflowException, which only this general branch catches and reports.
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Interior_Cell_Buffer_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                int index = Settings.Instance.FindSetting(INI_File.SectionGeneral, "Interior Cell Buffer", true);
                // Same scheme without an empty-text check: an empty box fails to convert and lands
                // in the FormatException branch, which puts 10 back.
                INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.Interior_Cell_Buffer.ToString(), "", index, Settings.Instance.Interior_Cell_Buffer.ToString().Length);
                if (Settings.Instance.Interior_Cell_Buffer != Convert.ToInt32(textBox_Interior_Cell_Buffer.Text)) ApplyActivate();
                Settings.Instance.Interior_Cell_Buffer = Convert.ToInt32(textBox_Interior_Cell_Buffer.Text);
                INI_File.Sections[INI_File.SectionGeneral].Insert(index, Settings.Instance.Interior_Cell_Buffer.ToString());
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Interior Cell Buffer", true), textBox_Interior_Cell_Buffer.Text);
                Settings.Instance.Interior_Cell_Buffer = Convert.ToInt32(textBox_Interior_Cell_Buffer.Text);
            }
            catch (FormatException)
            {
                // Fallback for unreadable input: 10 is stored and inserted where the old value was
                // cut out.
                Settings.Instance.Interior_Cell_Buffer = 10;
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Interior Cell Buffer", true), Settings.Instance.Interior_Cell_Buffer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Exterior_Cell_Buffer_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                int index = Settings.Instance.FindSetting(INI_File.SectionGeneral, "Exterior Cell Buffer", true);
                // Same scheme. The catch order does not matter here, since FormatException and
                // ArgumentException do not derive from each other.
                INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.Exterior_Cell_Buffer.ToString(), "", index, Settings.Instance.Exterior_Cell_Buffer.ToString().Length);
                if (Settings.Instance.Exterior_Cell_Buffer != Convert.ToInt32(textBox_Exterior_Cell_Buffer.Text)) ApplyActivate();
                Settings.Instance.Exterior_Cell_Buffer = Convert.ToInt32(textBox_Exterior_Cell_Buffer.Text);
                INI_File.Sections[INI_File.SectionGeneral].Insert(index, Settings.Instance.Exterior_Cell_Buffer.ToString());
            }
            catch (FormatException)
            {
                // Fallback for unreadable input: 32.
                Settings.Instance.Exterior_Cell_Buffer = 32;
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Exterior Cell Buffer", true), Settings.Instance.Exterior_Cell_Buffer);
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Exterior Cell Buffer", true), textBox_Exterior_Cell_Buffer.Text);
                Settings.Instance.Exterior_Cell_Buffer = Convert.ToInt32(textBox_Exterior_Cell_Buffer.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Max_FPS_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                int index = Settings.Instance.FindSetting(INI_File.SectionGeneral, "Max FPS", true);
                // Same scheme in the general section; the fallback below is 60.
                INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.Max_FPS.ToString(), "", index, Settings.Instance.Max_FPS.ToString().Length);
                if (Settings.Instance.Max_FPS != Convert.ToInt32(textBox_Max_FPS.Text)) ApplyActivate();
                Settings.Instance.Max_FPS = Convert.ToInt32(textBox_Max_FPS.Text);
                INI_File.Sections[INI_File.SectionGeneral].Insert(index, Settings.Instance.Max_FPS.ToString());
            }
            catch (FormatException)
            {
                Settings.Instance.Max_FPS = 60;
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Max FPS", true), Settings.Instance.Max_FPS);
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Max FPS", true), textBox_Max_FPS.Text);
                Settings.Instance.Max_FPS = Convert.ToInt32(textBox_Max_FPS.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Screen_Shot_Base_Name_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // String values are swapped in one call: the old text at the found position is
                // replaced with the box text. If the old value was empty, Replace throws
                // ArgumentException because the text to search for may not be empty, and the
                // branch below inserts the box text instead.
                INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.Screen_Shot_Base_Name.ToString(), textBox_Screen_Shot_Base_Name.Text, Settings.Instance.FindSetting(INI_File.SectionGeneral, "Screen Shot Base Name", true), Settings.Instance.Screen_Shot_Base_Name.ToString().Length);
                if (Settings.Instance.Screen_Shot_Base_Name != textBox_Screen_Shot_Base_Name.Text) ApplyActivate();
                Settings.Instance.Screen_Shot_Base_Name = textBox_Screen_Shot_Base_Name.Text;
            }
            catch (FormatException)
            {
                Settings.Instance.Screen_Shot_Base_Name = "ScreenShot";
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Screen Shot Base Name", true), Settings.Instance.Screen_Shot_Base_Name);
            }
            catch (ArgumentException)
            {
                // Reached for an empty old value or a position that does not fit the section; the
                // box text is inserted as typed and stored.
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Screen Shot Base Name", true), textBox_Screen_Shot_Base_Name.Text);
                Settings.Instance.Screen_Shot_Base_Name = textBox_Screen_Shot_Base_Name.Text;
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Beta_Comment_File_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Same string scheme as the screenshot name. Changing an empty comment-file value
                // always goes through the insert branch below.
                INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.Beta_Comment_File.ToString(), textBox_Beta_Comment_File.Text, Settings.Instance.FindSetting(INI_File.SectionGeneral, "Beta Comment File", true), Settings.Instance.Beta_Comment_File.ToString().Length);
                if (Settings.Instance.Beta_Comment_File != textBox_Beta_Comment_File.Text) ApplyActivate();
                Settings.Instance.Beta_Comment_File = textBox_Beta_Comment_File.Text;
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Beta Comment File", true), textBox_Beta_Comment_File.Text);
                Settings.Instance.Beta_Comment_File = textBox_Beta_Comment_File.Text;
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Number_of_Shadows_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                int index = Settings.Instance.FindSetting(INI_File.SectionGeneral, "Number of Shadows", true);
                if (textBox_Number_of_Shadows.Text != "")
                {
                    INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.Number_of_Shadows.ToString(), "", index, Settings.Instance.Number_of_Shadows.ToString().Length);
                    if (Settings.Instance.Number_of_Shadows != Convert.ToInt32(textBox_Number_of_Shadows.Text)) ApplyActivate();
                    Settings.Instance.Number_of_Shadows = Convert.ToInt32(textBox_Number_of_Shadows.Text);
                    INI_File.Sections[INI_File.SectionGeneral].Insert(index, Settings.Instance.Number_of_Shadows.ToString());
                }
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Number of Shadows", true), textBox_Number_of_Shadows.Text);
                Settings.Instance.Number_of_Shadows = Convert.ToInt32(textBox_Number_of_Shadows.Text);
            }
            catch (FormatException)
            {
                Settings.Instance.Number_of_Shadows = 6;
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Number of Shadows", true), Settings.Instance.Number_of_Shadows);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void PC_Footstep_Volume_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The volume is kept as text, so no number parsing takes place and "0.7" and
                // "0.70" count as different values.
                INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.PC_Footstep_Volume.ToString(), textBox_PC_Footstep_Volume.Text, Settings.Instance.FindSetting(INI_File.SectionGeneral, "PC Footstep Volume", true), Settings.Instance.PC_Footstep_Volume.ToString().Length);
                if (Settings.Instance.PC_Footstep_Volume != textBox_PC_Footstep_Volume.Text) ApplyActivate();
                Settings.Instance.PC_Footstep_Volume = textBox_PC_Footstep_Volume.Text;
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "PC Footstep Volume", true), textBox_PC_Footstep_Volume.Text);
                Settings.Instance.PC_Footstep_Volume = textBox_PC_Footstep_Volume.Text;
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void QuadraticValue_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Same string scheme, but in the light-attenuation section, with the position
                // looked up there.
                INI_File.Sections[INI_File.SectionLightAttenuation].Replace(Settings.Instance.QuadraticValue.ToString(), textBox_QuadraticValue.Text, Settings.Instance.FindSetting(INI_File.SectionLightAttenuation, "QuadraticValue", true), Settings.Instance.QuadraticValue.ToString().Length);
                if (Settings.Instance.QuadraticValue != textBox_QuadraticValue.Text) ApplyActivate();
                Settings.Instance.QuadraticValue = textBox_QuadraticValue.Text;
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionLightAttenuation].Insert(Settings.Instance.FindSetting(INI_File.SectionLightAttenuation, "QuadraticValue", true), textBox_QuadraticValue.Text);
                Settings.Instance.QuadraticValue = textBox_QuadraticValue.Text;
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void QuadraticRadiusMult_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Same scheme and section as QuadraticValue, for the radius multiplier.
                INI_File.Sections[INI_File.SectionLightAttenuation].Replace(Settings.Instance.QuadraticRadiusMult.ToString(), textBox_QuadraticRadiusMult.Text, Settings.Instance.FindSetting(INI_File.SectionLightAttenuation, "QuadraticRadiusMult", true), Settings.Instance.QuadraticRadiusMult.ToString().Length);
                if (Settings.Instance.QuadraticRadiusMult != textBox_QuadraticRadiusMult.Text) ApplyActivate();
                Settings.Instance.QuadraticRadiusMult = textBox_QuadraticRadiusMult.Text;
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionLightAttenuation].Insert(Settings.Instance.FindSetting(INI_File.SectionLightAttenuation, "QuadraticRadiusMult", true), textBox_QuadraticRadiusMult.Text);
                Settings.Instance.QuadraticRadiusMult = textBox_QuadraticRadiusMult.Text;
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Screen_Shot_Index_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Numeric scheme in the general section; unreadable input falls back to 0.
                int index = Settings.Instance.FindSetting(INI_File.SectionGeneral, "Screen Shot Index", true);
                INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.Screen_Shot_Index.ToString(), "", index, Settings.Instance.Screen_Shot_Index.ToString().Length);
                if (Settings.Instance.Screen_Shot_Index != Convert.ToInt32(textBox_Screen_Shot_Index.Text)) ApplyActivate();
                Settings.Instance.Screen_Shot_Index = Convert.ToInt32(textBox_Screen_Shot_Index.Text);
                INI_File.Sections[INI_File.SectionGeneral].Insert(index, Settings.Instance.Screen_Shot_Index.ToString());
            }
            catch (FormatException)
            {
                Settings.Instance.Screen_Shot_Index = 0;
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Screen Shot Index", true), Settings.Instance.Screen_Shot_Index);
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Screen Shot Index", true), textBox_Screen_Shot_Index.Text);
                Settings.Instance.Screen_Shot_Index = Convert.ToInt32(textBox_Screen_Shot_Index.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Maximum_Shadows_Per_Object_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Numeric scheme in the general section; unreadable input falls back to 1.
                int index = Settings.Instance.FindSetting(INI_File.SectionGeneral, "Maximum Shadows Per Object", true);
                INI_File.Sections[INI_File.SectionGeneral].Replace(Settings.Instance.Maximum_Shadows_Per_Object.ToString(), "", index, Settings.Instance.Maximum_Shadows_Per_Object.ToString().Length);
                if (Settings.Instance.Maximum_Shadows_Per_Object != Convert.ToInt32(textBox_Maximum_Shadows_Per_Object.Text)) ApplyActivate();
                Settings.Instance.Maximum_Shadows_Per_Object = Convert.ToInt32(textBox_Maximum_Shadows_Per_Object.Text);
                INI_File.Sections[INI_File.SectionGeneral].Insert(index, Settings.Instance.Maximum_Shadows_Per_Object.ToString());
            }
            catch (FormatException)
            {
                Settings.Instance.Maximum_Shadows_Per_Object = 1;
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Maximum Shadows Per Object", true), Settings.Instance.Maximum_Shadows_Per_Object);
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionGeneral].Insert(Settings.Instance.FindSetting(INI_File.SectionGeneral, "Maximum Shadows Per Object", true), textBox_Maximum_Shadows_Per_Object.Text);
                Settings.Instance.Maximum_Shadows_Per_Object = Convert.ToInt32(textBox_Maximum_Shadows_Per_Object.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void SurfaceFPS_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Numeric scheme in the pixel-water section; unreadable input falls back to 25.
                int index = Settings.Instance.FindSetting(INI_File.SectionPixelWater, "SurfaceFPS", true);
                INI_File.Sections[INI_File.SectionPixelWater].Replace(Settings.Instance.SurfaceFPS.ToString(), "", index, Settings.Instance.SurfaceFPS.ToString().Length);
                if (Settings.Instance.SurfaceFPS != Convert.ToInt32(textBox_SurfaceFPS.Text)) ApplyActivate();
                Settings.Instance.SurfaceFPS = Convert.ToInt32(textBox_SurfaceFPS.Text);
                INI_File.Sections[INI_File.SectionPixelWater].Insert(index, Settings.Instance.SurfaceFPS.ToString());
            }
            catch (FormatException)
            {
                Settings.Instance.SurfaceFPS = 25;
                INI_File.Sections[INI_File.SectionPixelWater].Insert(Settings.Instance.FindSetting(INI_File.SectionPixelWater, "SurfaceFPS", true), Settings.Instance.SurfaceFPS);
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionPixelWater].Insert(Settings.Instance.FindSetting(INI_File.SectionPixelWater, "SurfaceFPS", true), textBox_SurfaceFPS.Text);
                Settings.Instance.SurfaceFPS = Convert.ToInt32(textBox_SurfaceFPS.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }
        private void Resolution_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Numeric scheme in the pixel-water section; unreadable input falls back to 256.
                int index = Settings.Instance.FindSetting(INI_File.SectionPixelWater, "Resolution", true);
                INI_File.Sections[INI_File.SectionPixelWater].Replace(Settings.Instance.Resolution.ToString(), "", index, Settings.Instance.Resolution.ToString().Length);
                if (Settings.Instance.Resolution != Convert.ToInt32(textBox_Resolution.Text)) ApplyActivate();
                Settings.Instance.Resolution = Convert.ToInt32(textBox_Resolution.Text);
                INI_File.Sections[INI_File.SectionPixelWater].Insert(index, Settings.Instance.Resolution.ToString());
            }
            catch (FormatException)
            {
                Settings.Instance.Resolution = 256;
                INI_File.Sections[INI_File.SectionPixelWater].Insert(Settings.Instance.FindSetting(INI_File.SectionPixelWater, "Resolution", true), Settings.Instance.Resolution);
            }
            catch (ArgumentException)
            {
                INI_File.Sections[INI_File.SectionPixelWater].Insert(Settings.Instance.FindSetting(INI_File.SectionPixelWater, "Resolution", true), textBox_Resolution.Text);
                Settings.Instance.Resolution = Convert.ToInt32(textBox_Resolution.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetMessage("UnknownError") + ex.Message);
            }
        }

        #endregion

        #region Обработка таблиц

        private void MastersBeginEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Cleared when a masters cell enters edit mode, so a Delete typed in the cell does not
            // renumber.
            MastersReady = false;
        }

        private void MastersEndEdit(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Ending an edit counts as a change even when the cell text is the same, so Apply is
            // enabled.
            MastersReady = true;
            ApplyActivate();
        }

        private void PluginsBeginEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            PluginsReady = false;
        }

        private void PluginsEndEdit(object sender, DataGridCellEditEndingEventArgs e)
        {
            PluginsReady = true;
            ApplyActivate();
        }

        private void ArchivesBeginEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            ArchivesReady = false;
        }

        private void ArchivesEndEdit(object sender, DataGridCellEditEndingEventArgs e)
        {
            ArchivesReady = true;
            ApplyActivate();
        }

        private void MasterDeleted(object sender, KeyEventArgs e)
        {
            // The key is compared by its name. Renumbering happens only for Delete while no
            // masters cell is being edited.
            if (e.Key.ToString() == "Delete" && MastersReady == true)
            {
                // Master numbers and the plugin offset both depend on the master count, so both
                // lists are renumbered and both grids refreshed; with 2 masters left, plugin 0
                // gets Number 2.
                NumbersRecalculationMasters(PluginFile.Master_Files.Count);
                NumbersRecalculationPlugins(PluginFile.Plugins.Count);
                MastersGrid.Items.Refresh();
                PluginsGrid.Items.Refresh();
                ApplyActivate();
            }
        }

        private void ArchiveDeleted(object sender, KeyEventArgs e)
        {
            if (e.Key.ToString() == "Delete" && ArchivesReady == true)
            {
                // Archives have their own numbering from 0, so only this list and grid change.
                NumbersRecalculationArchives(Archives.ArchivesList.Count);
                ArchivesGrid.Items.Refresh();
                ApplyActivate();
            }
        }

        private void PluginDeleted(object sender, KeyEventArgs e)
        {
            if (e.Key.ToString() == "Delete" && PluginsReady == true)
            {
                // Only the plugin list is renumbered, still offset by the current master count.
                NumbersRecalculationPlugins(PluginFile.Plugins.Count);
                PluginsGrid.Items.Refresh();
                ApplyActivate();                
            }
        }        

        #endregion

        #region Обработка контекстных меню
        private void AddArchive(object sender, RoutedEventArgs e)
        {
            AddArchive();
        }

        private void AddMasterFile(object sender, RoutedEventArgs e)
        {
            AddMasterFile();
        }

        private void AddPlugin(object sender, RoutedEventArgs e)
        {
            AddPlugin();
        }

        private void RecalculationPlugins(object sender, RoutedEventArgs e)
        {
            // Manual renumbering commits the pending edit, renumbers and refreshes; unlike the
            // enable and disable entries, it does not enable Apply.
            PluginsGrid.CommitEdit(DataGridEditingUnit.Row, true);
            NumbersRecalculationPlugins(PluginFile.Plugins.Count);
            PluginsGrid.Items.Refresh();
        }

        private void RecalculationMasterFiles(object sender, RoutedEventArgs e)
        {
            MastersGrid.CommitEdit(DataGridEditingUnit.Row, true);
            NumbersRecalculationMasters(PluginFile.Master_Files.Count);
            MastersGrid.Items.Refresh();
        }

        private void RecalculationArchives(object sender, RoutedEventArgs e)
        {
            ArchivesGrid.CommitEdit(DataGridEditingUnit.Row, true);
            NumbersRecalculationArchives(Archives.ArchivesList.Count);
            ArchivesGrid.Items.Refresh();
        }

        private void EnableAllPlugins(object sender, RoutedEventArgs e)
        {
            PluginsGrid.CommitEdit(DataGridEditingUnit.Row, true);
            // Enabled is set on every entry of the shared list, and the grid is redrawn; the
            // change reaches the file only through Apply.
            for (int i = 0; i < PluginFile.Plugins.Count; i++) PluginFile.Plugins[i].Enabled = true;
            PluginsGrid.Items.Refresh();
            ApplyActivate();
        }

        private void EnableAllMasterFiles(object sender, RoutedEventArgs e)
        {
            MastersGrid.CommitEdit(DataGridEditingUnit.Row, true);
            for (int i = 0; i < PluginFile.Master_Files.Count; i++) PluginFile.Master_Files[i].Enabled = true;
            MastersGrid.Items.Refresh();
            ApplyActivate();
        }

        private void EnableAllArchives(object sender, RoutedEventArgs e)
        {
            ArchivesGrid.CommitEdit(DataGridEditingUnit.Row, true);
            for (int i = 0; i < Archives.ArchivesList.Count; i++) Archives.ArchivesList[i].Enabled = true;
            ArchivesGrid.Items.Refresh();
            ApplyActivate();
        }

        private void DisableAllPlugins(object sender, RoutedEventArgs e)
        {
            PluginsGrid.CommitEdit(DataGridEditingUnit.Row, true);
            for (int i = 0; i < PluginFile.Plugins.Count; i++) PluginFile.Plugins[i].Enabled = false;
            PluginsGrid.Items.Refresh();
            ApplyActivate();
        }

        private void DisableAllMasterFiles(object sender, RoutedEventArgs e)
        {
            MastersGrid.CommitEdit(DataGridEditingUnit.Row, true);
            for (int i = 0; i < PluginFile.Master_Files.Count; i++) PluginFile.Master_Files[i].Enabled = false;
            MastersGrid.Items.Refresh();
            ApplyActivate();
        }

        private void DisableAllArchives(object sender, RoutedEventArgs e)
        {
            ArchivesGrid.CommitEdit(DataGridEditingUnit.Row, true);
            for (int i = 0; i < Archives.ArchivesList.Count; i++) Archives.ArchivesList[i].Enabled = false;
            ArchivesGrid.Items.Refresh();
            ApplyActivate();
        }

        private void RegisterAllArchives(object sender, RoutedEventArgs e)
        {
            RegisterAllArchives();
        }

        private void RegisterAllPlugins(object sender, RoutedEventArgs e)
        {
            RegisterAllPlugins();
        }

        private void RegisterAllMasterFiles(object sender, RoutedEventArgs e)
        {
            RegisterAllMasterFiles();
        }
        #endregion

        #region Обработка изменения контрольных флажков
        private void EnableApply(object sender, RoutedEventArgs e)
        {
            ApplyActivate();
            // Apply is enabled for any sender; only check boxes also get a console line. A check
            // box's ToString gives its type name followed by " Content:" and " IsChecked:" parts,
            // so "System.Windows.Controls.CheckBox Content:Show FPS IsChecked:True" becomes "Show
            // FPS=1".
            StringBuilder str = new StringBuilder(sender.ToString());
            if (sender.GetType().Name == "CheckBox")
            {
                // 8 is the length of "Content:", so everything up to and including that marker is
                // removed.
                str.Remove(0, sender.ToString().IndexOf("Content:") + 8);
                str.Replace(" IsChecked:", "=");
                str.Replace("True", "1");
                str.Replace("False", "0");
                textBox_Console.Text +=  str + "\n";
                textBox_Console.ScrollToEnd();
            }
        }
        #endregion

        #region Обработка горячих клавиш

        private void AppKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+P, Ctrl+M and Ctrl+B open the plugin, master and archive dialogs. The test
            // needs Control alone, so Ctrl+Shift+P does nothing, and each add method still checks
            // INI_Loaded itself.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.P)
            {
                AddPlugin();
                return;
            }
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.M)
            {
                AddMasterFile();
                return;
            }
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.B)
            {
                AddArchive();
                return;
            }
        }

        #endregion

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The size is stored as whole units, and Convert.ToUInt32 rounds a double to the
            // nearest integer, so 800.6 becomes 801. It is saved together with the other program
            // settings each time the window closes.
            Program_Settings.Instance.Height = Convert.ToUInt32(Height);
            Program_Settings.Instance.Width = Convert.ToUInt32(Width);
            Program_Settings.Instance.Serialize();
        }
        
        private void LoadIniSettings(object sender, RoutedEventArgs e)
        {
            // The INI values are shown only after a load; until then the notice set by Reset stays
            // visible.
            if (INI_Loaded)
            {
                // ScanSettings is called before anything is copied out of Settings.Instance below,
                // so the controls show what it has just produced for the loaded sections.
                Settings.Instance.ScanSettings();
                #region Загрузка DataContext
                // The DataContext makes any bindings on these check boxes resolve against the
                // Settings.Instance singleton; Reset sets it back to null.
                AllowYesToAll.DataContext = Settings.Instance;
                AllowMultipleEditors.DataContext = Settings.Instance;
                Screen_Shot_Enable.DataContext = Settings.Instance;
                Subtitles.DataContext = Settings.Instance;
                SkipProgramFlows.DataContext = Settings.Instance;
                DontThreadLoad.DataContext = Settings.Instance;
                Disable_Audio.DataContext = Settings.Instance;
                Background_Keyboard.DataContext = Settings.Instance;
                ShowHitFader.DataContext = Settings.Instance;
                Show_FPS.DataContext = Settings.Instance;
                UseExistingTempFile.DataContext = Settings.Instance;
                High_Detail_Shadows.DataContext = Settings.Instance;
                #endregion

                #region Загрузка постоянных значений
                // The stored numbers are shown in their default ToString form, the same text the
                // numeric handlers later convert back.
                textBox_ThreadPriority.Text = Settings.Instance.ThreadPriority.ToString();
                textBox_Interior_Cell_Buffer.Text = Settings.Instance.Interior_Cell_Buffer.ToString();
                textBox_Exterior_Cell_Buffer.Text = Settings.Instance.Exterior_Cell_Buffer.ToString();
                textBox_Max_FPS.Text = Settings.Instance.Max_FPS.ToString();
                textBox_Number_of_Shadows.Text = Settings.Instance.Number_of_Shadows.ToString();
                textBox_Screen_Shot_Index.Text=Settings.Instance.Screen_Shot_Index.ToString();
                textBox_Maximum_Shadows_Per_Object.Text = Settings.Instance.Maximum_Shadows_Per_Object.ToString();
                textBox_SurfaceFPS.Text=Settings.Instance.SurfaceFPS.ToString();
                textBox_Resolution.Text = Settings.Instance.Resolution.ToString();
                
                // String values are copied unchanged.
                textBox_Beta_Comment_File.Text = Settings.Instance.Beta_Comment_File;
                textBox_Screen_Shot_Base_Name.Text = Settings.Instance.Screen_Shot_Base_Name;
                textBox_PC_Footstep_Volume.Text = Settings.Instance.PC_Footstep_Volume;
                textBox_QuadraticRadiusMult.Text = Settings.Instance.QuadraticRadiusMult;
                textBox_QuadraticValue.Text = Settings.Instance.QuadraticValue;
                #endregion

                #region Загрузка DataContext для переключателей освещения
                // The lighting radio buttons get the same DataContext, after the value boxes are
                // filled.
                radioButton_UseLinear.DataContext = Settings.Instance;
                radioButton_UseQuadratic.DataContext = Settings.Instance;
                #endregion

                // The not-loaded notice is swapped for the other one, the reverse of Reset.
                DontLoadedIni.Visibility = Visibility.Hidden;
                ForIdiots.Visibility = Visibility.Visible;
            }
        }
    }
}
