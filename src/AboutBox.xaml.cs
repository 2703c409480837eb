using System;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace TESIniTweaker
{
    /// <summary>
    /// Логика взаимодействия для AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
            // Both branches write the culture key back into the shared application properties, so
            // any window opened later reads the value this dialog last set.
            // The language chosen in the main window decides, as in Settings.GetMessage.
            if (Program_Settings.Instance.Language != "Русский")
            {
                App.Current.Properties["culture"] = "en-US";
                // This branch fills the about text with English lines and marks the culture as
                // English.
                TheAuthor.Text = "Title: Auxiliary Program for Morrowind Coder.\n";
                // The version comes from the running assembly, so it always matches the build
                // being shown.
                TheAuthor.Text += "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n";
                TheAuthor.Text += "Author: Sample Author, 2011 year.\n";
                TheAuthor.Text += "Contacts: mailto:author@mail.example.\n";
                TheAuthor.Text += "Russian website: http://4pda.ru\n";
                TheAuthor.Text += "My topic: http://forum.example/index.php?showtopic=1\n";
                TheAuthor.Text += "All rights belong to their owners and respected.\n";
                TheAuthor.Text += "The program is distributed in the form as-is.\n";
                TheAuthor.Text += "The author does not bear any responsibility for any consequences of the use of.";
            }
            else
            {
                // The Russian language lands here. It stores the Russian culture and fills the about
                // text mostly in Russian.
                App.Current.Properties["culture"] = "ru-RU";
                TheAuthor.Text = "Название: Auxiliary Program for Morrowind Coder.\n";
                TheAuthor.Text += "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n";
                TheAuthor.Text += "Author: Sample Author, 2011 год.\n";
                TheAuthor.Text += "Contacts: mailto:author@mail.example.\n";
                TheAuthor.Text += "Russian website: http://4pda.ru\n";
                TheAuthor.Text += "My topic: http://forum.example/index.php?showtopic=1\n";
                TheAuthor.Text += "Все права принадлежат их владельцам.\n";
                TheAuthor.Text += "Программа распространяется в виде как есть.\n";
                TheAuthor.Text += "Автор не несет никакой ответственности за любые последствия использования.";
            }
        }
    }
}
