/*
 * Lets the user view and edit one RGB colour in the loaded INI weather sections, chosen by weather
 * type, element and time of day. The constructor finds each "Weather <type>" section, stores its
 * index in the shared INI_Weather instance and lists only the types it finds. The three combo
 * boxes drive Parsing, which reads the "<element> <time> Color" line into INI_Weather's Red, Green
 * and Blue and shows them in the text boxes. ApplyChanges finds those stored values in the line
 * and replaces them with the text-box values, so Parsing must have run for the same selection
 * first.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Resources;
using System.Globalization;
using System.Windows.Media;

namespace TESIniTweaker
{
    /// <summary>
    /// Логика взаимодействия для WeatherWindow.xaml
    /// </summary>
    public partial class WeatherWindow : Window
    {
        /// <summary>
        /// Set only by AdjustCulture for a non-Russian language; otherwise it stays null.
        /// </summary>
        private CultureInfo culture;

        /// <summary>
        /// Returns the section index for "Weather " plus the type, or -1 when ScanSections reports
        /// none; only found types are added to the list, so a missing type can never be selected.
        /// </summary>
        private Int32 AddWeatherType(String WeatherType)
        {
            Int32 Section = INI_Weather.Instance.ScanSections("Weather " + WeatherType);

            if (Section != -1)
            {
                comboBox_WeatherClass.Items.Add(WeatherType);

                return Section;
            }
            else
                return -1;
        }

        private void AddWeatherElement(String WeatherElement)
        {
            comboBox_WeatherElement.Items.Add(WeatherElement);
        }

        private void AddWeatherTime(String WeatherTime)
        {
            comboBox_WeatherTime.Items.Add(WeatherTime);
        }

        /// <summary>
        /// Maps a listed type name to the section index the constructor cached in INI_Weather;
        /// these fields are filled only by the constructor, so they must be set before any Parsing
        /// or ApplyChanges call.
        /// </summary>
        private Int32 SetCurrentSection(String Section)
        {
            switch (Section)
            {
                case "Clear":
                    return INI_Weather.Instance.SectionWeatherClear;
                case "Cloudy":
                    return INI_Weather.Instance.SectionWeatherCloudy;
                case "Foggy":
                    return INI_Weather.Instance.SectionWeatherFoggy;
                case "Overcast":
                    return INI_Weather.Instance.SectionWeatherOvercast;
                case "Rain":
                    return INI_Weather.Instance.SectionWeatherRain;
                case "Thunderstorm":
                    return INI_Weather.Instance.SectionWeatherThunderstorm;

                case "Ashstorm":
                    return INI_Weather.Instance.SectionWeatherAshstorm;
                case "Blight":
                    return INI_Weather.Instance.SectionWeatherBlight;
                case "Snow":
                    return INI_Weather.Instance.SectionWeatherSnow;
                case "Blizzard":
                    return INI_Weather.Instance.SectionWeatherBlizzard;

                // Any unknown name falls back to the Clear section.
                default:
                    return INI_Weather.Instance.SectionWeatherClear;
            }
        }

        /// <summary>
        /// Reads the colour line for the selection, stores it in INI_Weather as the baseline that
        /// ApplyChanges searches for and EnableApply compares against, then shows it in the text
        /// boxes.
        /// </summary>
        private void Parsing(String CurrentWeather, String CurrentElement, String CurrentTime)
        {
            String RGB_Color = "";

            try
            {
                Int32 _CurrentSection = SetCurrentSection(CurrentWeather);

                // Builds the key to look up, e.g. "Sky" and "Sunrise" give "Sky Sunrise Color"; it
                // is built before anything can throw so error messages can name it.
                RGB_Color = CurrentElement + " " + CurrentTime + " Color";

                String _SectionText = INI_File.Sections[_CurrentSection].ToString();

                // The substring below runs from _Index to the next carriage return, so the line
                // must end with "\r"; a negative start or a missing "\r" makes Substring throw
                // ArgumentOutOfRangeException, reported as a string that could not be found.
                Int32 _Index = Settings.Instance.FindSetting(_CurrentSection, RGB_Color, true);

                // Координаты поиска
                String _Search = _SectionText.Substring(_Index, _SectionText.IndexOf("\r", _Index) - _Index);

                // E.g. "045,120,200" splits into three parts that parse to 45, 120 and 200; parts
                // after the third are ignored.
                String[] _RGB_Colors = _Search.Split(new Char[] { ',' });

                // Byte.Parse accepts surrounding spaces and leading zeros; a value above 255, a
                // non-number or fewer than three parts throws and falls to the general handler.
                INI_Weather.Instance.Red = Byte.Parse(_RGB_Colors[0]);
                INI_Weather.Instance.Green = Byte.Parse(_RGB_Colors[1]);
                INI_Weather.Instance.Blue = Byte.Parse(_RGB_Colors[2]);

                SetText(INI_Weather.Instance.Red, INI_Weather.Instance.Green, INI_Weather.Instance.Blue);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                // Nothing is changed when the line cannot be located; the previous Red, Green and
                // Blue values stay.
                MessageBox.Show(Settings.Instance.GetMessage("UnableToFindStringBegin") + RGB_Color + Settings.Instance.GetMessage("UnableToFindStringEnd"));
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Settings.Instance.GetMessage("ReadParameterError") + RGB_Color + Settings.Instance.GetMessage("ReadParameterErrorEnd") + Ex.Message);
            }
        }

        private void SetText(Byte RedValue, Byte GreenValue, Byte BlueValue)
        {
            textBox_Red.Text = RedValue.ToString();
            textBox_Green.Text = GreenValue.ToString();
            textBox_Blue.Text = BlueValue.ToString();
        }

        /// <summary>
        /// Writes the text-box values back over the values last read by Parsing, within the same
        /// colour line.
        /// </summary>
        private void ApplyChanges(String CurrentWeather, String CurrentElement, String CurrentTime)
        {
            String RGB_Color = "";

            try
            {
                Int32 _CurrentSection = SetCurrentSection(CurrentWeather);

                RGB_Color = CurrentElement + " " + CurrentTime + " Color";

                String _SectionText = INI_File.Sections[_CurrentSection].ToString();

                // The old values are padded to three digits, e.g. Red 5, Green 45, Blue 200 give
                // "005,045,200"; the line only changes when it holds the values in exactly this
                // form, otherwise no text matches and nothing is written or reported.
                String Source_Text = AddNulls(INI_Weather.Instance.Red) + "," + AddNulls(INI_Weather.Instance.Green) + "," + AddNulls(INI_Weather.Instance.Blue);

                // The text-box text is padded but not checked as a number, so whatever is typed is
                // written as long as it has one to three characters.
                String ReplaceText = AddNulls(textBox_Red.Text) + "," + AddNulls(textBox_Green.Text) + "," + AddNulls(textBox_Blue.Text);

                Int32 _Index = Settings.Instance.FindSetting(_CurrentSection, RGB_Color, true);

                // The replacement is limited to the span from the setting's index to its line end,
                // so the same digits elsewhere in the section stay untouched.
                INI_File.Sections[_CurrentSection].Replace(Source_Text, ReplaceText, _Index, _SectionText.IndexOf("\r", _Index) - _Index);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                MessageBox.Show(Settings.Instance.GetMessage("UnableToFindStringBegin") + RGB_Color + Settings.Instance.GetMessage("UnableToFindStringEnd"));
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Settings.Instance.GetMessage("ReadParameterError") + RGB_Color + Settings.Instance.GetMessage("ReadParameterErrorEnd") + Ex.Message);
            }
        }

        /// <summary>
        /// Pads a byte to three digits: 200 stays "200", 45 becomes "045", 7 becomes "007".
        /// </summary>
        private String AddNulls(Byte Input)
        {
            if (Input >= 100)
            {
                return Input.ToString();
            }
            else
            {
                if (Input >= 10)
                {
                    return "0" + Input.ToString();
                }
                else
                {
                    return "00" + Input.ToString();
                }
            }
        }

        /// <summary>
        /// Pads text by length alone: "7" gives "007", "45" gives "045".
        /// </summary>
        private String AddNulls(String Input)
        {
            if (Input.Length == 3)
            {
                return Input;
            }
            else
            {
                if (Input.Length == 2)
                {
                    return "0" + Input;
                }
                else
                {
                    if (Input.Length == 1)
                    {
                        return "00" + Input;
                    }
                    else
                    {
                        // Empty text or text longer than three characters, e.g. "1234", becomes
                        // "000".
                        return "000";
                    }
                }
            }
        }

        /// <summary>
        /// For any language other than "Русский", replaces the XAML texts with en-US strings from
        /// the program's resource file; for that language the XAML texts are kept.
        /// </summary>
        public void AdjustCulture()
        {
            if (Program_Settings.Instance.Language != "Русский")
            {
                culture = CultureInfo.CreateSpecificCulture("en-US");
                // The resources are looked up in the assembly that holds MainWindow, under the
                // base name given here.
                ResourceManager rm = new ResourceManager("TESIniTweaker.TESIniTweaker",
                                                             typeof(MainWindow).Assembly);

                this.groupBox_WeatherType.Header = rm.GetString("groupBox_WeatherTypeHeader", culture);

                this.groupBox_Spectrum.Header = rm.GetString("groupBox_SpectrumHeader", culture);

                this.textBlock_Red.Text = rm.GetString("textBlock_RedText", culture);

                this.textBlock_Green.Text = rm.GetString("textBlock_GreenText", culture);

                this.textBlock_Blue.Text = rm.GetString("textBlock_BlueText", culture);

                this.comboBox_WeatherClass.ToolTip = rm.GetString("comboBox_WeatherClassToolTip", culture);

                this.comboBox_WeatherElement.ToolTip = rm.GetString("comboBox_WeatherElementToolTip", culture);

                this.comboBox_WeatherTime.ToolTip = rm.GetString("comboBox_WeatherTimeToolTip", culture);

                this.button_Apply.Content = rm.GetString("button_ApplyWContent", culture);

                this.button_Cancel.Content = rm.GetString("button_CancelWContent", culture);
            }           
        }

        /// <summary>
        /// Culture is set before the lists are filled, and the type lists must be filled before any
        /// selection, because selection triggers Parsing, which needs the cached section indexes.
        /// </summary>
        public WeatherWindow()
        {
            InitializeComponent();

            AdjustCulture();

            // Пополнение типами погод
            INI_Weather.Instance.SectionWeatherClear = AddWeatherType("Clear");
            INI_Weather.Instance.SectionWeatherCloudy = AddWeatherType("Cloudy");
            INI_Weather.Instance.SectionWeatherFoggy = AddWeatherType("Foggy");
            INI_Weather.Instance.SectionWeatherOvercast = AddWeatherType("Overcast");
            INI_Weather.Instance.SectionWeatherRain = AddWeatherType("Rain");
            INI_Weather.Instance.SectionWeatherThunderstorm = AddWeatherType("Thunderstorm");

            INI_Weather.Instance.SectionWeatherAshstorm = AddWeatherType("Ashstorm");
            INI_Weather.Instance.SectionWeatherBlight = AddWeatherType("Blight");
            INI_Weather.Instance.SectionWeatherSnow = AddWeatherType("Snow");
            INI_Weather.Instance.SectionWeatherBlizzard = AddWeatherType("Blizzard");

            // Пополнение элементами
            AddWeatherElement("Sky");
            AddWeatherElement("Fog");
            AddWeatherElement("Ambient");
            AddWeatherElement("Sun");

            // Пополнение временами суток
            AddWeatherTime("Sunrise");
            AddWeatherTime("Day");
            AddWeatherTime("Sunset");
            AddWeatherTime("Night");

            // Инициализация отображения
            comboBox_WeatherClass.SelectedIndex = 0;
            comboBox_WeatherElement.SelectedIndex = 0;
            comboBox_WeatherTime.SelectedIndex = 0;
        }

        private void WeatherElement_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Index 3 is "Sun", the only element with an extra "Disc Sunset" time, which becomes
            // item 4. Parsing below runs after the time list changes, so no other element is read
            // with that time. Removing the item for other elements resets the time to index 0,
            // which fires WeatherTime_Changed and reads the colour too.
            if (comboBox_WeatherElement.SelectedIndex == 3)
            {
                AddWeatherTime("Disc Sunset");
            }
            else
            {
                // The item at index 4 exists only while "Disc Sunset" was added for Sun, so this
                // removes it only when leaving Sun.
                if (comboBox_WeatherTime.Items.Count > 4)
                {
                    comboBox_WeatherTime.Items.RemoveAt(4);

                    comboBox_WeatherTime.SelectedIndex = 0;
                }
            }

            // When any list has no selection yet, the Clear sky colour at sunrise is shown
            // instead.
            if (comboBox_WeatherElement.SelectedItem != null && comboBox_WeatherTime.SelectedItem != null && comboBox_WeatherClass.SelectedItem != null)
                Parsing(comboBox_WeatherClass.SelectedItem.ToString(), comboBox_WeatherElement.SelectedItem.ToString(), comboBox_WeatherTime.SelectedItem.ToString());
            else
                Parsing("Clear", "Sky", "Sunrise");
        }

        /// <summary>
        /// A type change keeps element and time and rereads the colour from the new section.
        /// </summary>
        private void WeatherType_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_WeatherElement.SelectedItem != null && comboBox_WeatherTime.SelectedItem != null && comboBox_WeatherClass.SelectedItem != null)
                Parsing(comboBox_WeatherClass.SelectedItem.ToString(), comboBox_WeatherElement.SelectedItem.ToString(), comboBox_WeatherTime.SelectedItem.ToString());
            else
                Parsing("Clear", "Sky", "Sunrise");
        }

        private void WeatherTime_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_WeatherElement.SelectedItem != null && comboBox_WeatherTime.SelectedItem != null && comboBox_WeatherClass.SelectedItem != null)
                Parsing(comboBox_WeatherClass.SelectedItem.ToString(), comboBox_WeatherElement.SelectedItem.ToString(), comboBox_WeatherTime.SelectedItem.ToString());
            else
                Parsing("Clear", "Sky", "Sunrise");
        }

        private void button_Apply_Click(object sender, RoutedEventArgs e)
        {
            // All three lists are expected to have a selection here; the constructor selects the
            // first item of each.
            ApplyChanges(comboBox_WeatherClass.SelectedItem.ToString(), comboBox_WeatherElement.SelectedItem.ToString(), comboBox_WeatherTime.SelectedItem.ToString());
            // The stored values are read again from the section just written, so a further edit
            // of the same colour searches for the applied text.
            Parsing(comboBox_WeatherClass.SelectedItem.ToString(), comboBox_WeatherElement.SelectedItem.ToString(), comboBox_WeatherTime.SelectedItem.ToString());

            // Apply stays off until a slider moves away from the stored values again.
            button_Apply.IsEnabled = false;
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            // The window closes even when ApplyChanges has shown an error, since its errors are
            // caught inside it.
            ApplyChanges(comboBox_WeatherClass.SelectedItem.ToString(), comboBox_WeatherElement.SelectedItem.ToString(), comboBox_WeatherTime.SelectedItem.ToString());

            Close();
        }

        /// <summary>
        /// Only turns Apply on, when any loaded slider differs from its stored value; Apply is
        /// turned off only by button_Apply_Click.
        /// </summary>
        private void EnableApply(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            // The IsLoaded checks skip value changes raised before a slider is loaded, so initial
            // values do not enable Apply.
            if (slider_Red.IsLoaded && slider_Red.Value != INI_Weather.Instance.Red)
                button_Apply.IsEnabled = true;

            if (slider_Blue.IsLoaded && slider_Blue.Value != INI_Weather.Instance.Blue)
                button_Apply.IsEnabled = true;

            if (slider_Green.IsLoaded && slider_Green.Value != INI_Weather.Instance.Green)
                button_Apply.IsEnabled = true;
        }
    }
}
