/*
 * Starts the program by showing the main window and holds process-wide state: the shared data
 * folder and the registration in force, which begins unregistered. The open and save helpers each
 * set up their own dialog, then share one routine that applies the title, filter, default name and
 * start folder. They return the chosen paths through an out parameter only when the user confirms.
 */
using System.Windows;
using Microsoft.Win32;

namespace LegendaSM
{
    /// <summary>
    /// Interação lógica para App.xaml
    /// </summary>
    public partial class App : Application
    {
        public const string Title = "LegendaSM";

        /// <summary>
        /// Pasta de dados comum do programa.
        /// </summary>
        public static CommonApplicationData CommonApplicationData { get; } = new CommonApplicationData("Lorsavan", "LegendaSM");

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
            OpenFileDialog dlg = new OpenFileDialog() { Multiselect = multiselect };
            bool ok = ShowFileDialog(dlg, title, filter, fileName, initialDirectory);
            // On cancel the out array is null, so callers must check the returned flag before
            // touching it.
            fileNames = ok ? dlg.FileNames : null;
            return ok;
        }

        public static bool ShowSaveFileDialog(string title, string filter, out string fileName, string defaultFileName, string initialDirectory, bool overwritePrompt)
        {
            SaveFileDialog dlg = new SaveFileDialog() { OverwritePrompt = overwritePrompt };
            bool ok = ShowFileDialog(dlg, title, filter, defaultFileName, initialDirectory);
            fileName = ok ? dlg.FileName : null;
            return ok;
        }

        static bool ShowFileDialog(FileDialog dlg, string title, string filter, string fileName, string initialDirectory)
        {
            dlg.Title = title;
            dlg.Filter = filter;
            dlg.FileName = fileName;
            dlg.InitialDirectory = initialDirectory;
            // ShowDialog returns a nullable bool, and comparing it with true turns both false and
            // null into a plain false.
            return dlg.ShowDialog() == true;
        }
    }
}
