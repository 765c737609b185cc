using System.Windows;

namespace LegendaSM
{
    /// <summary>
    /// Interação lógica para App.xaml
    /// </summary>
    public partial class App : Application
    {
        public const string Title = "LegendaSM";

        static CommonApplicationData _CommonApplicationData = new CommonApplicationData("Lorsavan", "LegendaSM");
        /// <summary>
        /// Pasta de dados comum do programa.
        /// </summary>
        public static CommonApplicationData CommonApplicationData { get { return _CommonApplicationData; } }

        /// <summary>
        /// Registro em vigor: não registrado ao iniciar.
        /// </summary>
        public static RegData Registration { get; set; } = new RegData();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }

        public static bool ShowOpenFileDialog(string title, string filter, out string[] fileNames, string fileName, bool multiselect, string initialDirectory)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = title;
            dlg.Filter = filter;
            dlg.FileName = fileName;
            dlg.Multiselect = multiselect;
            dlg.InitialDirectory = initialDirectory;
            fileNames = null;
            if (dlg.ShowDialog() != true)
            {
                return false;
            }
            fileNames = dlg.FileNames;
            return true;
        }

        public static bool ShowSaveFileDialog(string title, string filter, out string fileName, string defaultFileName, string initialDirectory, bool overwritePrompt)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = title;
            dlg.Filter = filter;
            dlg.FileName = defaultFileName;
            dlg.InitialDirectory = initialDirectory;
            dlg.OverwritePrompt = overwritePrompt;
            fileName = null;
            if (dlg.ShowDialog() != true)
            {
                return false;
            }
            fileName = dlg.FileName;
            return true;
        }
    }
}
