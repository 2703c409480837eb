namespace TESIniTweaker
{
    using System.Text;
    using System.Windows;

    public partial class App : Application
    {
        /// <summary>
        /// The ini file and the plugin headers are code page 1251, which .NET serves only
        /// through the code pages provider.
        /// </summary>
        public App()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Nothing is saved on exit; settings are written elsewhere.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
        }
    }
}
