/*
 * About window that shows the running assembly's version after a fixed label and closes when its
 * close button is clicked.
 */
using System.Reflection;
using System.Windows;

namespace LegendaSM
{
    /// <summary>
    /// Interação lógica para frmAbout.xaml
    /// </summary>
    public partial class frmAbout : Window
    {
        public frmAbout()
        {
            InitializeComponent();

            txtVersao.Text = "Versão " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void btnFechar_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
