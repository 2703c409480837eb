namespace TESIniTweaker
{
    using System.Windows;

    public partial class App : Application
    {
        /// <summary>
        /// Nothing is saved on exit; settings are written elsewhere.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
        }
    }
}
