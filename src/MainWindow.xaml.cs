/*
 * Main window of a subtitle tool: it edits a project of messages held in ObjProjeto, which is also
 * the DataContext, and turns those messages into an .srt subtitle file. Subtitles come from one of
 * two paths. The first spreads the messages evenly across a video's length. The second weaves them
 * into the gaps of an existing .srt. Menu commands and key gestures are bound in code to handlers
 * that open, create and save projects, register the program and exit. Exiting and window closing
 * share one save prompt through the IsClosing flag. The zoom factor is kept in the current user's
 * registry between runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.IO;
using WMPLib;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;

namespace LegendaSM
{
	/// <summary>
	/// Interação lógica para MainWindow.xaml
	/// </summary>
    public partial class MainWindow : Window
    {
        #region Zoom
        /// <summary>
        /// Dependency property behind ViewZoomFactor, with a default of 1.0 (100 %). The
        /// constructor loads it from the registry and MainWindow_Closing writes it back.
        /// </summary>
        public static readonly DependencyProperty ViewZoomFactorProperty =
            DependencyProperty.Register("ViewZoomFactor", typeof(double?), typeof(MainWindow),
            new PropertyMetadata((double?)1.0));

        /// <summary>
        /// Nullable wrapper over ViewZoomFactorProperty. The closing handler casts the stored value
        /// to a plain double before saving it.
        /// </summary>
        public double? ViewZoomFactor
        {
            get { return (double?)GetValue(ViewZoomFactorProperty); }
            set { SetValue(ViewZoomFactorProperty, value); }
        }

        List<ZoomOption> m_ZoomOptions;
        /// <summary>
        /// Zoom choices from 30 % to 250 %, built once on first access and then returned as the
        /// same list each time. Each ZoomOption pairs a label with its factor, for example "150 %"
        /// with 1.5.
        /// </summary>
        public List<ZoomOption> ZoomOptions
        {
            get
            {
                if (m_ZoomOptions == null)
                {
                    m_ZoomOptions = new List<ZoomOption>()
                {
                    new ZoomOption("30 %", 0.3),
                    new ZoomOption("40 %", 0.4),
                    new ZoomOption("50 %", 0.5),
                    new ZoomOption("60 %", 0.6),
                    new ZoomOption("70 %", 0.7),
                    new ZoomOption("80 %", 0.8),
                    new ZoomOption("90 %", 0.9),
                    new ZoomOption("100 %", 1.0),
                    new ZoomOption("110 %", 1.1),
                    new ZoomOption("120 %", 1.2),
                    new ZoomOption("130 %", 1.3),
                    new ZoomOption("150 %", 1.5),
                    new ZoomOption("175 %", 1.75),
                    new ZoomOption("200 %", 2.0),
                    new ZoomOption("250 %", 2.5)
                };
                }

                return m_ZoomOptions;
            }
        }

        #endregion Zoom

        #region Commands

        /// <summary>
        /// Each RoutedCommand is created once per window and exposed read-only.
        /// RegisterCommandBindings attaches its handlers and key gestures.
        /// </summary>
        RoutedCommand _RegistrarCommand = new RoutedCommand();
        public RoutedCommand RegistrarCommand { get { return _RegistrarCommand; } }

        RoutedCommand _AbrirProjetoCommand = new RoutedCommand();
        public RoutedCommand AbrirProjetoCommand { get { return _AbrirProjetoCommand; } }
        RoutedCommand _NovoProjetoCommand = new RoutedCommand();
        public RoutedCommand NovoProjetoCommand { get { return _NovoProjetoCommand; } }
        RoutedCommand _SalvarProjetoCommand = new RoutedCommand();
        public RoutedCommand SalvarProjetoCommand { get { return _SalvarProjetoCommand; } }
        RoutedCommand _SalvarProjetoComoCommand = new RoutedCommand();
        public RoutedCommand SalvarProjetoComoCommand { get { return _SalvarProjetoComoCommand; } }
        RoutedCommand _ManualCommand = new RoutedCommand();
        public RoutedCommand ManualCommand { get { return _ManualCommand; } }
        RoutedCommand _VideoCommand = new RoutedCommand();
        public RoutedCommand VideoCommand { get { return _VideoCommand; } }
        RoutedCommand _SobreCommand = new RoutedCommand();
        public RoutedCommand SobreCommand { get { return _SobreCommand; } }
        RoutedCommand _SairCommand = new RoutedCommand();
        public RoutedCommand SairCommand { get { return _SairCommand; } }


		# endregion Commands 

		#region CommandHandlers

        /// <summary>
        /// Opens a saved project file. If the current project has unsaved changes, the user is
        /// first offered a save. Answering No discards the changes without a further prompt.
        /// </summary>
        private void AbrirProjetoCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }

                // Moves keyboard focus to HyperLinkSI before the dirty check. The same step
                // appears in the other handlers that check IsDirty.
                HyperLinkSI.Focus();

                if (ObjProjeto.IsDirty)
                {
                    if (MessageBox.Show("O projeto atual tem alterações não salvas. Deseja salvá-las?", App.Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Salvar();
                    }
                }
                string[] arrFileName;
                // A false result from the dialog helper ends the command with nothing loaded and
                // the current project kept.
                if (!App.ShowOpenFileDialog(App.Title + " - Abrir arquivo de projeto", "Arquivos de projeto do LegendaSM (*.LGP)|*.LGP|Todos os arquivos (*.*)|*.*", out arrFileName, "", false, ""))
                {
                    return;
                }
                if (arrFileName != null)
                {
                    // Assigning ObjProjeto also swaps the DataContext, so the whole window rebinds
                    // to the loaded project. Only the first selected file is used.
                    ObjProjeto = Projeto.LoadProjeto(arrFileName[0]);
                    ObjProjeto.Filename = arrFileName[0];
                    // A project that has just been loaded starts clean, so closing right away does
                    // not ask to save.
                    ObjProjeto.MarkDirty(false);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        /// <summary>
        /// Always enabled. The same holds for every CanExecute handler in this window.
        /// </summary>
        private void CanExecute_AbrirProjetoCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        /// <summary>
        /// Replaces the current project with a new empty one, after offering to save unsaved
        /// changes. Errors from that save are shown and the command stops.
        /// </summary>
        private void NovoProjetoCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }

                HyperLinkSI.Focus();

                if (ObjProjeto.IsDirty)
                {
                    if (MessageBox.Show("O projeto atual tem alterações não salvas. Deseja salvá-las?", App.Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Salvar();
                    }
                }
                // The setter rebinds the DataContext to the fresh project.
                ObjProjeto = Projeto.CreateObject();
            }
            catch (ValidationException ve)
            {
                MessageBox.Show(ve.Message, App.Title);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        private void CanExecute_NovoProjetoCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        /// <summary>
        /// Saves to the project's current file, or asks for a name when there is none (see Salvar).
        /// </summary>
        private void SalvarProjetoCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }
                Salvar();
            }
            catch (ValidationException ve)
            {
                MessageBox.Show(ve.Message, App.Title);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        private void CanExecute_SalvarProjetoCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        /// <summary>
        /// Always asks for a file name, even when the project already has one.
        /// </summary>
        private void SalvarProjetoComoCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }
                SalvarComo();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        private void CanExecute_SalvarProjetoComoCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        /// <summary>
        /// Exit command. Sair(false) runs the save prompt and then closes the window itself.
        /// </summary>
        private void SairCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }
                Sair(false);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        private void CanExecute_SairCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        /// <summary>
        /// Shared exit logic. fromClosing is true when the call comes from the Closing event, where
        /// the window is already closing and must not be closed again.
        /// </summary>
        void Sair(bool fromClosing)
        {
            try
            {
                HyperLinkSI.Focus();
                if (ObjProjeto.IsDirty)
                {
                    if (MessageBox.Show("O projeto atual tem alterações não salvas. Deseja salvá-las?", App.Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Salvar();
                    }
                }
                // IsClosing must be set before Close(). Close raises Closing, and the flag tells
                // MainWindow_Closing that the save prompt has already run, so it is not shown
                // twice.
                if (!fromClosing)
                {
                    IsClosing = true;
                    this.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on every path, so the flag is cleared again whether the close finished or
                // threw. Exceptions are rethrown to the caller above.
                IsClosing = false;
            }
        }
        /// <summary>
        /// Runs on every close, whether from the exit command, Alt+F4 or the title bar. It saves
        /// the zoom and runs the save prompt unless Sair has already done so. A failing save lets
        /// the user cancel the close.
        /// </summary>
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The zoom is stored before the save prompt, so it is kept even when the close is
                // later cancelled.
                double factor = (double)GetValue(ViewZoomFactorProperty);
                // The value is written with the current culture's ToString, and the constructor
                // reads it back with the matching culture-sensitive TryParse.
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Lorsavan\\LegendaSM", "ViewZoomFactor", factor.ToString(), Microsoft.Win32.RegistryValueKind.String);
                // Sair(true) only prompts. It does not call Close again, because the window is
                // already closing.
                if (!this.IsClosing)
                {
                    Sair(true);
                }
            }
            catch (ValidationException ve)
            {
                MessageBox.Show(ve.Message, App.Title);
                // The default button is No. Choosing No sets e.Cancel, which keeps the window open
                // so the user can correct the data.
                if (MessageBox.Show("Ocorreram os erros abaixo: " + Environment.NewLine + ve.Message + Environment.NewLine + "Deseja fechar mesmo assim?", App.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // The same choice for any other failure. Answering Yes lets the window close
                // without a save.
                if (MessageBox.Show("Ocorreu o erro abaixo: " + Environment.NewLine + ex.Message + Environment.NewLine + "Deseja fechar mesmo assim?", App.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// Shows the about window modelessly with Show, so the main window stays usable and each
        /// call opens another instance.
        /// </summary>
        private void SobreCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }
                frmAbout fAbout = new frmAbout();
                fAbout.Show();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        private void CanExecute_SobreCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        private void VideoCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                using (new WpfHourGlass())
                {
                    // Opens a fixed web page through the shell. Any launch failure ends up in the
                    // message box below.
                    Process.Start(new ProcessStartInfo("http://www.valderix.example/legendasm/videos.shtml"));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        private void CanExecute_VideoCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        /// <summary>
        /// Opens the PDF manual from the application's common data folder, or tells the user to
        /// reinstall when the file is not there.
        /// </summary>
        private void ManualCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                // The path is built by plain concatenation, so ApplicationFolderPath is expected
                // to carry no trailing backslash.
                string sManual = App.CommonApplicationData.ApplicationFolderPath + "\\Manual\\manual.pdf";
                if (System.IO.File.Exists(sManual))
                {
                    System.Diagnostics.Process.Start(sManual);
                }
                else
                {
                    System.Windows.MessageBox.Show("Erro: não foi possível encontrar o arquivo de ajuda. Reinstale o programa para que ele seja recriado.", App.Title);
                }

            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        private void CanExecute_ManualCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        /// <summary>
        /// Loads a registration file chosen by the user. The file is decrypted and deserialized
        /// into a RegData, then saved and set as App.Registration.
        /// </summary>
        private void RegistrarCommand_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = ".srg";
                dlg.Title = "Informe o arquivo com a informação de registro.";
                dlg.Filter = "Chave de registro (*.srg) | *.srg";
                bool? result;
                // Anything other than true, meaning cancel or a closed dialog, leaves the
                // registration untouched.
                if ((result = dlg.ShowDialog()) == true)
                {
                    byte[] buffer;
                    RegData regData = null;

                    buffer = Util.GetFileBytes(dlg.FileName);
                    try
                    {
                        // Any failure while decrypting or deserializing is swallowed here. It
                        // leaves regData null, which becomes the single "invalid key" error below.
                        regData = Util.ObjectFromXmlBytes(Util.DecryptBytes(buffer), typeof(RegData)) as RegData;
                    }
                    catch { }
                    if (regData == null)
                    {
                        throw new Exception("Erro: chave de licença inválida.");
                    }
                    else
                    {
                        // A key whose Id matches the current registration while that registration
                        // is marked as not registered is refused. The user is told and nothing is
                        // saved.
                        if (App.Registration.Id == regData.Id && App.Registration.RegisteredApp == false)
                        {
                            Util.MessageBox("Estas informações de registro foram canceladas por uma operação de desregistro.", "Lorsavan - ValdeRix 4.0", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.Cancel, MessageBoxOptions.None);
                            return;
                        }
                        // Persists the new data first, then replaces the in-memory
                        // App.Registration that btnCriarLegendas_Click reads.
                        regData.Save();
                        App.Registration = regData;
                        Util.MessageBox("Parabéns, registro completado com sucesso!", "LegendaSM", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.Cancel, MessageBoxOptions.None);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
        private void CanExecute_RegistrarCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

		# endregion CommandHandlers

        /// <summary>
        /// Wires every command to its handlers and keyboard shortcut. Both collections are cleared
        /// first, so calling this again rebuilds the bindings instead of duplicating them.
        /// </summary>
        void RegisterCommandBindings()
        {
            // Add commands to the Command Bindings collection
            this.CommandBindings.Clear();
            // Create a CommandBinding and attach an Executed and a CanExecute Handler, then add bindings to the window
            CommandBinding cbAbrirProjeto = new CommandBinding(AbrirProjetoCommand, AbrirProjetoCommand_Executed, CanExecute_AbrirProjetoCommand);
            this.CommandBindings.Add(cbAbrirProjeto);

            CommandBinding cbNovoProjeto = new CommandBinding(NovoProjetoCommand, NovoProjetoCommand_Executed, CanExecute_NovoProjetoCommand);
            this.CommandBindings.Add(cbNovoProjeto);

            CommandBinding cbSalvarProjeto = new CommandBinding(SalvarProjetoCommand, SalvarProjetoCommand_Executed, CanExecute_SalvarProjetoCommand);
            this.CommandBindings.Add(cbSalvarProjeto);

            CommandBinding cbSalvarProjetoComoCommand = new CommandBinding(SalvarProjetoComoCommand, SalvarProjetoComoCommand_Executed, CanExecute_SalvarProjetoComoCommand);
            this.CommandBindings.Add(cbSalvarProjetoComoCommand);

            CommandBinding cbManualCommand = new CommandBinding(ManualCommand, ManualCommand_Executed, CanExecute_ManualCommand);
            this.CommandBindings.Add(cbManualCommand);

            CommandBinding cbVideoUrlCommand = new CommandBinding(VideoCommand, VideoCommand_Executed, CanExecute_VideoCommand);
            this.CommandBindings.Add(cbVideoUrlCommand);

            // Sobre and Sair are bound without a CanExecute handler. WPF then treats a binding
            // that has an Executed handler as always executable.
            CommandBinding cbSobreCommand = new CommandBinding(SobreCommand, SobreCommand_Executed);
            this.CommandBindings.Add(cbSobreCommand);

            CommandBinding cbSairCommand = new CommandBinding(SairCommand, SairCommand_Executed);
            this.CommandBindings.Add(cbSairCommand);
            CommandBinding cbRegistrarCommand = new CommandBinding(RegistrarCommand, RegistrarCommand_Executed, CanExecute_RegistrarCommand);
            this.CommandBindings.Add(cbRegistrarCommand);

            //Inputs
            this.InputBindings.Clear();
            // Shortcuts: Ctrl+A opens, Ctrl+N creates, Ctrl+S saves, Alt+F4 exits, Ctrl+M shows
            // the manual, Ctrl+O opens the video page and Ctrl+R registers.
            InputBinding ib = new InputBinding(AbrirProjetoCommand, new KeyGesture(Key.A, ModifierKeys.Control));
            this.InputBindings.Add(ib);
            ib = new InputBinding(NovoProjetoCommand, new KeyGesture(Key.N, ModifierKeys.Control));
            this.InputBindings.Add(ib);
            ib = new InputBinding(SalvarProjetoCommand, new KeyGesture(Key.S, ModifierKeys.Control));
            this.InputBindings.Add(ib);
            ib = new InputBinding(SairCommand, new KeyGesture(Key.F4, ModifierKeys.Alt));
            this.InputBindings.Add(ib);
            #region Shortcut for Manual and Registration
            ib = new InputBinding(ManualCommand, new KeyGesture(Key.M, ModifierKeys.Control));
            this.InputBindings.Add(ib);
            ib = new InputBinding(VideoCommand, new KeyGesture(Key.O, ModifierKeys.Control));
            this.InputBindings.Add(ib);
            ib = new InputBinding(RegistrarCommand, new KeyGesture(Key.R, ModifierKeys.Control));
            this.InputBindings.Add(ib);
            #endregion Shortcut for Manual and Registration
            // Makes WPF query CanExecute again, so controls bound to these commands refresh their
            // enabled state at once.
            CommandManager.InvalidateRequerySuggested();

        }

        #region Properties

        /// <summary>
        /// True only while Sair is closing the window itself. It is read by MainWindow_Closing and
        /// reset in Sair's finally block.
        /// </summary>
        private bool IsClosing { get; set; }

        /// <summary>
        /// Backing field for ObjProjeto. Always set it through the property, so that the
        /// DataContext follows.
        /// </summary>
        private Projeto _ObjProjeto;
        /// <summary>
        /// ObjProjeto is the main data object of this MainView.
        /// </summary>		
        private Projeto ObjProjeto
        {
            get
            {
                return _ObjProjeto;
            } //get
            set
            {
                this._ObjProjeto = value;
                // Keeps DataContext equal to the current project. Every XAML binding therefore
                // reads from whichever Projeto is assigned.
                this.DataContext = ObjProjeto;
            } //set
        }

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Order matters here. InitializeComponent creates named elements such as Registro before
        /// they are used, and the project exists before any binding needs a DataContext.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            this.Closing += new CancelEventHandler(MainWindow_Closing);

            this.ObjProjeto = Projeto.CreateObject();

            // The Registro element starts hidden and disabled. Nothing else in this class changes
            // it.
            this.Registro.Visibility = Visibility.Hidden;
            this.Registro.IsEnabled = false;

            this.RegisterCommandBindings();

            try
            {
                // Registry.GetValue returns the default "1" when the value is missing, and null
                // when the key is missing. The "as" cast also gives null for a value that is not a
                // string.
                string factor = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Lorsavan\\LegendaSM", "ViewZoomFactor", "1") as string;
                // Null, empty or unparsable text falls back to 100 %. If reading throws, the catch
                // keeps the metadata default, which is also 1.0.
                if (string.IsNullOrEmpty(factor))
                {
                    SetValue(ViewZoomFactorProperty, 1.0);
                }
                else
                {
                    double result;
                    if (double.TryParse(factor, out result))
                    {
                        SetValue(ViewZoomFactorProperty, result);
                    }
                    else
                    {
                        SetValue(ViewZoomFactorProperty, 1.0);
                    }
                }
            }
            catch { }
        }

        #endregion Constructor

        /// <summary>
        /// Picks a video or .srt file for the project and fills Horas and Minutos with its length.
        /// Picking the same file again changes nothing.
        /// </summary>
        private void btnLoadVideoFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }

                string[] arrFileName;

                if (!App.ShowOpenFileDialog(App.Title, "Arquivos de vídeo ou legenda (*.AVI;*.MP4;*.MPG;*.MPEG;*.MKV;*.WMP;*.MOV;*.FLV;*.WEBM;*.SRT)|*.AVI;*.MP4;*.MPG;*.MPEG;*.MKV;*.WMP;*.MOV;*.FLV;*.WEBM;*.SRT|Todos os arquivos (*.*)|*.*", out arrFileName, @"Informe o vídeo ou legenda (.srt).", false, ""))
                {
                    return;
                }
                if (arrFileName != null)
                {
                    if (ObjProjeto.VideoFileName == arrFileName[0])
                    {
                        return;
                    }

                    // Init the Hours and Minutes variable with zero.
                    ObjProjeto.Horas = 0;
                    // Both fields are cleared first, so a failed duration read shows as 0 h 0 min.
                    // The check at the end relies on that.
                    ObjProjeto.Minutos = 0;

                    // Atualizar o objeto com o nome do arquivo.
                    ObjProjeto.VideoFileName = arrFileName[0];

                    // Obter a duração do arquio de vídeo.
                    Type playerType;
                    // Creates the COM media player object registered under this CLSID, so the
                    // file's duration can be read without playing it.
                    playerType = System.Type.GetTypeFromCLSID(new Guid("{6BF52A52-394A-11D3-B153-00C04F79FAA6}"));
                    WMPLib.WindowsMediaPlayer player = (WMPLib.WindowsMediaPlayer)Activator.CreateInstance(playerType);
                    // Duration is in seconds. A file whose length can't be read yields 0, which
                    // ends in the warning below.
                    double duracao = player.newMedia(arrFileName[0]).duration;
                    int minutos = 0;
                    // Example: 3725.4 s gives 5.4 s left over and 62 whole minutes. 62 % 60 leaves
                    // 2, so Horas = 1 and Minutos = 2. Seconds are dropped.
                    double segundos = duracao % 60;
                    if (duracao - segundos >= 60)
                    {
                        minutos = (int)((duracao - segundos) / 60);
                    }
                    int minutosRestantes = minutos % 60;
                    if (minutos - minutosRestantes >= 60)
                    {
                        ObjProjeto.Horas = (minutos - minutosRestantes) / 60;
                    }
                    ObjProjeto.Minutos = minutosRestantes;
                    string ext = System.IO.Path.GetExtension(ObjProjeto.VideoFileName);
                    // For a subtitle file the length is only informative, so the warning is
                    // skipped. Subtitle creation treats .srt files through IntercalarLegendas.
                    if (!string.IsNullOrWhiteSpace(ext) && ext.ToUpper() == ".SRT")
                    {
                        return;
                    }
                    // The user is asked to type the length by hand when neither hours nor minutes
                    // could be found.
                    if (ObjProjeto.Horas == 0 && ObjProjeto.Minutos == 0)
                    {
                        MessageBox.Show("Não foi possível determinar a duração do vídeo. Será preciso abri-lo num programa de exibição de vídeos para colher a duração e informá-la nos campos 'horas' e 'minutos' nesta janela.", App.Title);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        /// <summary>
        /// Adds the text typed in NewMessage to the project's message list as a new Mensagem. Empty
        /// or blank text is rejected with a message.
        /// </summary>
        private void btnIncluirMensagem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }

                if (string.IsNullOrWhiteSpace(ObjProjeto.NewMessage))
                {
                    MessageBox.Show("Faltando informar o texto da mensagem.", App.Title);
                    return;
                }

                Mensagem newMessage = Mensagem.CreateObject();
                newMessage.Texto = ObjProjeto.NewMessage;
                ObjProjeto.Mensagens.Add(newMessage);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        /// <summary>
        /// Marks every message as selected, then moves focus to the list view.
        /// </summary>
        private void btnSelecionarTodas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in ObjProjeto.Mensagens)
                {
                    item.Selecionada = true;
                }
                lvMensagens.Focus();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        private void btnRemoverSelecionadas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Keeps only unselected messages and assigns a new collection. The old collection
                // instance is not modified, so anything holding it keeps the old items.
                List<Mensagem> mensagens = ObjProjeto.Mensagens.Where(o => !o.Selecionada).ToList();
                ObjProjeto.Mensagens = new System.Collections.ObjectModel.ObservableCollection<Mensagem>(mensagens);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        /// <summary>
        /// Flips Ticada on each selected message. Unselected messages keep their state.
        /// </summary>
        private void btnAtivarDesativarSelecionadas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WpfHourGlass())
                {
                    // Select is lazy. The ToList call forces the enumeration, without which the
                    // toggle would never run.
                    ObjProjeto.Mensagens.Select(o =>
                    {
                        if (o.Selecionada)
                        {
                            o.Ticada = !o.Ticada;
                        }
                        return o;
                    }).ToList();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        /// <summary>
        /// Builds the .srt output. Both the per-project validation and every later failure are
        /// reported through the catch below.
        /// </summary>
        private void btnCriarLegendas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }

                ObjProjeto.ValidarDados();

                #region Preparar as informações do registro.
                bool comRegistro = false;
                // Copies the registration state into comRegistro, which is passed on only on the
                // .srt path.
                if (App.Registration.RegisteredApp)
                {
                    comRegistro = true;
                }
                #endregion Preparar as informações do registro.

                #region Checa se o arquivo informado é uma injeção de legendas

                string novoVideo = ObjProjeto.VideoFileName;
                string ext = System.IO.Path.GetExtension(novoVideo);
                // When the project file is itself an .srt, its cues are kept and messages are
                // inserted between them, and this method ends there.
                if (!string.IsNullOrWhiteSpace(ext) && ext.ToUpper() == ".SRT")
                {
                    IntercalarLegendas(novoVideo, comRegistro);
                    return;
                }

                #endregion Checa se o arquivo informado é uma injeção de legendas

                #region Prepara o caminho do arquivo

                // Replaces the extension after the last dot, so "C:\v\filme.mp4" becomes
                // "C:\v\filme.srt" in the same folder.
                string srt = ObjProjeto.VideoFileName.Substring(0, ObjProjeto.VideoFileName.LastIndexOf('.'));
                srt += ".srt";
                // The default answer is No. Declining leaves the existing file untouched and
                // writes nothing.
                if (System.IO.File.Exists(srt))
                {
                    if (System.Windows.MessageBox.Show("Já existe um arquivo com o nome '" + System.IO.Path.GetFileName(srt) + "' na pasta do vídeo." + Environment.NewLine + "Deseja sobregravá-lo?", App.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                #endregion Prepara o caminho do arquivo

                using (new WpfHourGlass())
                {
                    // Lays out cues from time zero until the video's end, each one lasting
                    // DuracaoDasMensagens seconds and separated by IntervaloEntreMensagens
                    // seconds.
                    var sb = new StringBuilder();

                    // Inserir as mensagens na timeline

                    long numeradorDaMsg = 1;
                    // The date only serves as a carrier for the time of day. Starting at midnight
                    // makes HH:mm:ss read as the offset from the start of the video.
                    DateTime baseDate = new DateTime(2021, 11, 30, 0, 0, 0); // Sem nenhum Miliseconds
                    DateTime endDate = baseDate.AddSeconds(ObjProjeto.DuracaoDasMensagens);
                    // The DateTime constructor accepts only hours 0–23 and minutes 0–59. Other
                    // values throw and reach the catch.
                    DateTime dtFimVideo = new DateTime(2021, 11, 30, ObjProjeto.Horas, ObjProjeto.Minutos, 0);
                    string desc = "";
                    int indexMessage = 0;

                    // Example with a duration of 2, an interval of 10 and a 1-minute video: cues
                    // start at 0, 12, 24, 36 and 48 s. The next would start at 60 s, which is not
                    // below the end, so 5 cues are written.
                    while (baseDate < dtFimVideo)
                    {
                        sb.AppendLine(numeradorDaMsg.ToString());
                        // Gives the SRT timing line, for example "00:00:12,000 --> 00:00:14,000".
                        // The comma before the milliseconds is literal text.
                        desc = string.Format("{0:HH}:{1:mm}:{2:ss},{3:fff} --> {4:HH}:{5:mm}:{6:ss},{7:fff}", baseDate, baseDate, baseDate, baseDate, endDate, endDate, endDate, endDate);
                        sb.AppendLine(desc);
                        // Requires at least one message. With an empty list this index throws on
                        // the first cue.
                        sb.AppendLine(ObjProjeto.Mensagens[indexMessage].Texto);
                        sb.AppendLine();

                        // The next cue starts one interval after this one ends.
                        baseDate = endDate.AddSeconds(ObjProjeto.IntervaloEntreMensagens);
                        endDate = baseDate.AddSeconds(ObjProjeto.DuracaoDasMensagens);
                        indexMessage++;
                        // Messages repeat in order. After the last one the index wraps to 0 until
                        // the video ends.
                        if (indexMessage >= ObjProjeto.Mensagens.Count)
                        {
                            indexMessage = 0;
                        }
                        numeradorDaMsg++;
                    }
                    // Overwrites any existing file at that path, which the user has already agreed
                    // to above.
                    GravaArquivoTextoUTF8(srt, sb.ToString());
                }
                System.Windows.MessageBox.Show("Legendas criadas na pasta em que se encontra o vídeo.", App.Title);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        /// <summary>
        /// Writes the text to path, replacing any existing file. StreamWriter(string) writes UTF-8
        /// without a byte order mark.
        /// </summary>
        private void GravaArquivoTextoUTF8(string path, string texto)
        {
            Byte[] encodedBytes = Encoding.UTF8.GetBytes(texto);
            // Encodes to UTF-8 and decodes straight back. For ordinary text the characters come
            // out the same as the input.
            char[] chars = System.Text.Encoding.UTF8.GetChars(encodedBytes);

            StreamWriter writer = new StreamWriter(path);
            writer.Write(chars);
            writer.Close();
        }

        /// <summary>
        /// Appends the ticked messages of the selected Programacao to the project as new copies, in
        /// their original order. Nothing is added when no Programacao is selected or none of its
        /// messages is ticked.
        /// </summary>
        private void btnIncluirMsgDeProgramacao_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WpfHourGlass())
                {
                }

                if (ObjProjeto.SelectedProgramacao == null)
                {
                    MessageBox.Show("Nenhuma programação está selecionada.", App.Title);
                    return;
                }

                // The count is checked first, so the user gets a message instead of a silent
                // no-op.
                if (ObjProjeto.SelectedProgramacao.Mensagens.Count(o => o.Ticada) == 0)
                {
                    MessageBox.Show("Nenhuma mensagem da programação está ticada.", App.Title);
                    return;
                }

                for (int i = 0; i < ObjProjeto.SelectedProgramacao.Mensagens.Count; i++)
                {
                    Mensagem message = ObjProjeto.SelectedProgramacao.Mensagens[i];

                    if (message.Ticada)
                    {
                        Mensagem newMessage = Mensagem.CreateObject();
                        newMessage.Texto = message.Texto;
                        // Each copy is marked clean on its own.
                        newMessage.IsDirty = false;
                        ObjProjeto.Mensagens.Add(newMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        /// <summary>
        /// Button version of the save command. Validation errors and other failures are both shown
        /// to the user.
        /// </summary>
        private void btnSalvarProjeto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Salvar();
            }
            catch (ValidationException ve)
            {
                MessageBox.Show(ve.Message, App.Title);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        /// <summary>
        /// Asks for a file name, adds ".lgp" when it is missing and saves. Cancelling or giving a
        /// blank name returns quietly without saving.
        /// </summary>
        void SalvarComo()
        {
            string filename;
            if (!App.ShowSaveFileDialog(App.Title + " - Salvar projeto como", "Arquivos de projeto do LegendaSM (*.LGP)|*.LGP", out filename, "", "", true))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(filename))
            {
                return;
            }
            // Compares the last four characters case-insensitively. "proj.LGP" is kept as it is,
            // and "proj" becomes "proj.lgp".
            if (filename.Substring(filename.Length - 4).ToLower() != ".lgp")
            {
                filename += ".lgp";
            }
            ObjProjeto.SaveProjeto(filename);
            System.Windows.MessageBox.Show("Projeto salvo com sucesso.", App.Title, MessageBoxButton.OK);
        }

        /// <summary>
        /// Saves a project that is new or has no file name through SalvarComo's dialog. Otherwise
        /// it writes to ObjProjeto.Filename, adding ".lgp" when the name lacks it.
        /// </summary>
        void Salvar()
        {
            if (ObjProjeto.IsNew)
            {
                SalvarComo();
                return;
            }
            if (string.IsNullOrWhiteSpace(ObjProjeto.Filename))
            {
                SalvarComo();
                return;
            }
            string filename = ObjProjeto.Filename;
            if (filename.Substring(filename.Length - 4).ToLower() != ".lgp")
            {
                filename += ".lgp";
            }
            ObjProjeto.SaveProjeto(filename);
            System.Windows.MessageBox.Show("Projeto salvo com sucesso.", App.Title, MessageBoxButton.OK);
        }

        /// <summary>
        /// Clears the dirty flag once the window has loaded, so the empty project created in the
        /// constructor does not cause a save prompt unless the user edits it. Errors are ignored.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ObjProjeto.MarkDirty(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the hyperlink's target through the shell. Handled stops WPF from handling the
        /// navigation any further.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }

        /// <summary>
        /// Changes the text of each selected message to upper case. There is no try/catch here, so
        /// any exception leaves the handler.
        /// </summary>
        private void btnMudarSelecaoParaMaiusculas_Click(object sender, RoutedEventArgs e)
        {
            using (new WpfHourGlass())
            {
                foreach (var item in ObjProjeto.Mensagens)
                {
                    if (item.Selecionada)
                    {
                        item.Texto = item.Texto.ToUpper();
                    }
                }
            }
        }

        /// <summary>
        /// Lower-case counterpart of the handler above, with the same selection rule.
        /// </summary>
        private void btnMudarSelecaoParaMinusculas_Click(object sender, RoutedEventArgs e)
        {
            using (new WpfHourGlass())
            {
                foreach (var item in ObjProjeto.Mensagens)
                {
                    if (item.Selecionada)
                    {
                        item.Texto = item.Texto.ToLower();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the registration web page. If the launch fails, the user gets the page address in
        /// a message box instead.
        /// </summary>
        private void mnuRegComoRegistrar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WpfHourGlass())
                {
                    System.Diagnostics.Process.Start(new ProcessStartInfo("http://www.valderix.example/legendasm/vendas.shtml"));
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Para se registrar, visite a página http://www.valderix.example/legendasm/vendas.shtml .", App.Title);
            }
        }

        /// <summary>
        /// Reads an existing .srt and writes a copy with the project's messages inserted into the
        /// gaps between its cues. All cues are renumbered in sequence. A message goes into a gap
        /// only when it fits whole, leaving the interval after the previous message and ending
        /// before the next cue starts.
        /// </summary>
        void IntercalarLegendas(string legendafilename, bool comregistro)
        {
            // Matches a timing line such as "00:01:02,345 --> 00:01:04,000". There is one match
            // per cue.
            string padraoTempos = @"\d\d\:\d\d\:\d\d\,\d\d\d\s-->\s\d\d\:\d\d\:\d\d\,\d\d\d";
            // Matches one or more newlines, a cue number, more newlines and a timing line. A cue
            // sitting at the very start of the file has no leading newline, so when the file
            // starts with a cue, match i marks where cue i+1 begins.
            string padraoInicioDeItem = @"\n+[\d]+\n+\d\d\:\d\d\:\d\d\,\d\d\d\s-->\s\d\d\:\d\d\:\d\d\,\d\d\d";

            string txtSRT = System.IO.File.ReadAllText(legendafilename);
            // Removes carriage returns, tabs and NULs, so lines end only in "\n", which is what
            // both patterns and the text search below expect.
            txtSRT = txtSRT.Replace("\r", "");
            txtSRT = txtSRT.Replace("\t", "");
            txtSRT = txtSRT.Replace("\0", "");
            int numerador = 1;
            StringBuilder sbNovo = new StringBuilder();
            // A file with no timing lines is rejected as not being an .srt.
            System.Text.RegularExpressions.MatchCollection mcHours = System.Text.RegularExpressions.Regex.Matches(txtSRT, padraoTempos);
            if (mcHours.Count == 0)
            {
                throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
            }
            System.Text.RegularExpressions.MatchCollection arrTexts = System.Text.RegularExpressions.Regex.Matches(txtSRT, padraoInicioDeItem);
            // Running state across cues. FinalUltimoItem is the end of the previous original cue,
            // FinalMensagem is the end of the last inserted message, and InicioItemAtual is the
            // start of the current cue. All start at zero.
            TimeSpan FinalUltimoItem = TimeSpan.Zero;
            TimeSpan InicioItemAtual = TimeSpan.Zero;
            TimeSpan FinalMensagem = TimeSpan.Zero;
            int indexMsg = 0;
            // indexMsg cycles through the project's messages. An empty message list makes the
            // first insert throw.
            int CntMsg = ObjProjeto.Mensagens.Count;
            using (new WpfHourGlass())
            {
                // For each original cue, first fill the gap before it with messages, then copy the
                // cue itself, then record its end time for the next gap.
                for (int i = 0; i < mcHours.Count; i++)
                {
                    string InHourValue = mcHours[i].Value;
                    int posicao = InHourValue.IndexOf(" --> ");
                    // Splits the start time "00:01:02,345" into "00", "01" and "02,345". Anything
                    // other than three pieces means the line is malformed.
                    System.Text.RegularExpressions.MatchCollection rxNumerals = System.Text.RegularExpressions.Regex.Matches(InHourValue.Substring(0, posicao), @"[\d\,]+");
                    if (rxNumerals.Count != 3)
                    {
                        throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
                    }
                    else
                    {
                        int _hours = 0;
                        if (!int.TryParse(rxNumerals[0].Value, out _hours))
                        {
                            throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
                        }
                        int _minutes = 0;
                        if (!int.TryParse(rxNumerals[1].Value, out _minutes))
                        {
                            throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
                        }
                        float _seconds = 0;
                        // The pt-BR culture uses a comma as the decimal separator, so "02,345"
                        // parses as 2.345 seconds.
                        if (!float.TryParse(rxNumerals[2].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.GetCultureInfo("pt-BR"), out _seconds))
                        {
                            throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
                        }
                        // The seconds are split into whole seconds and a fraction, and the
                        // fraction becomes milliseconds for the TimeSpan.
                        int sec = (int)Math.Truncate(_seconds);
                        float msec = _seconds - sec;
                        InicioItemAtual = new TimeSpan(0, _hours, _minutes, sec, (int)(msec * 1000f));
                    }
                    // First checks that at least one message fits in the gap before this cue. The
                    // same earliest-start rule is then applied inside the loop.
                    if (PodeInserirMensagem(comregistro, FinalUltimoItem, FinalMensagem, ObjProjeto.IntervaloEntreMensagens, ObjProjeto.DuracaoDasMensagens, InicioItemAtual))
                    {
                        do
                        {
                            // The next message starts one interval after the last one, but never
                            // earlier than 1 ms after the previous cue ends. Example: a last
                            // message ending at 0, an interval of 10 s and a previous cue ending
                            // at 15 s give a start of 15001 ms.
                            int millis = (int)Math.Round(FinalMensagem.TotalMilliseconds) + (ObjProjeto.IntervaloEntreMensagens * 1000);
                            if (FinalUltimoItem.TotalMilliseconds > millis)
                            {
                                millis = (int)Math.Round(FinalUltimoItem.TotalMilliseconds + 1);
                            }
                            // Turns the millisecond count back into hours, minutes and seconds for
                            // InsereMensagem.
                            TimeSpan inicioMsgSpan = new TimeSpan(0, 0, 0, 0, millis);
                            // Writes the message cue and keeps its end time, which sets the start
                            // of the next insertion.
                            FinalMensagem = InsereMensagem(sbNovo, numerador, ObjProjeto.Mensagens[indexMsg].Texto, inicioMsgSpan.Hours, inicioMsgSpan.Minutes, inicioMsgSpan.Seconds + (inicioMsgSpan.Milliseconds / 1000.0f), ObjProjeto.DuracaoDasMensagens);

                            // Wraps around to the first message after the last, so messages repeat
                            // in order across the whole file.
                            if (indexMsg == CntMsg - 1)
                            {
                                indexMsg = 0;
                            }
                            else
                            {
                                indexMsg++;
                            }
                            // Inserted and original cues share one counter, so the output is
                            // numbered 1, 2, 3… with no gaps.
                            numerador++;
                        }
                        while ((FinalMensagem + new TimeSpan(0, 0, 0, 0, (int)((ObjProjeto.IntervaloEntreMensagens + ObjProjeto.DuracaoDasMensagens) * 1000))) <= InicioItemAtual);
                    }
                    //Localate the text block then Gets the texts of each item
                    posicao = mcHours[i].Index + mcHours[i].Length;
                    // Starts at the end of the timing line and steps over each newline found right
                    // at the current position. nextbreakline_inc ends at the first character of
                    // the cue's text.
                    int nextbreakline_inc = posicao;
                    int nextbreakline;
                    // Example: for "…,000\nHola\n\n2\n…" the newline sits exactly at the position,
                    // so the position moves one step. The next newline is then further on, and the
                    // loop stops with the position on "H".
                    while (true)
                    {
                        nextbreakline = txtSRT.IndexOf('\n', nextbreakline_inc);
                        if (nextbreakline > nextbreakline_inc || nextbreakline < 0)
                        {
                            break;
                        }
                        nextbreakline_inc++;
                    }
                    string text;
                    if (i < mcHours.Count - 1)
                    {
                        // The text runs up to where padraoInicioDeItem matched the next cue, which
                        // begins at the blank lines before that cue's number.
                        text = txtSRT.Substring(nextbreakline_inc, arrTexts[i].Index - nextbreakline_inc);
                    }
                    else
                    {
                        // The last cue takes everything to the end of the file.
                        text = txtSRT.Substring(nextbreakline_inc);
                    }

                    // Adiciona o item da legenda original
                    sbNovo.AppendLine(numerador.ToString());
                    // The original cue is copied with its timing line and text unchanged, but with
                    // the new number.
                    numerador++;
                    sbNovo.AppendLine(mcHours[i].Value);
                    sbNovo.AppendLine(text);
                    sbNovo.AppendLine();

                    // Parses the end time after "--> " the same way as the start time. It becomes
                    // FinalUltimoItem, the lower bound for messages in the next gap.
                    posicao = InHourValue.IndexOf("--> ") + 4;
                    System.Text.RegularExpressions.MatchCollection rxNumerals2 = System.Text.RegularExpressions.Regex.Matches(InHourValue.Substring(posicao), @"[\d\,]+");
                    if (rxNumerals2.Count != 3)
                    {
                        throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
                    }
                    int _hours2 = 0;
                    if (!int.TryParse(rxNumerals2[0].Value, out _hours2))
                    {
                        throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
                    }
                    int _minutes2 = 0;
                    if (!int.TryParse(rxNumerals2[1].Value, out _minutes2))
                    {
                        throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
                    }
                    float _seconds2 = 0;
                    if (!float.TryParse(rxNumerals2[2].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.GetCultureInfo("pt-BR"), out _seconds2))
                    {
                        throw new Exception("O arquivo parece não ser um arquivo de legendas '.srt', o tipo que é o manipulável pelo LegendaSM.");
                    }
                    int sec2 = (int)Math.Truncate(_seconds2);
                    float msec2 = _seconds2 - sec2;
                    // The end time rounds its milliseconds, while the start time above truncates
                    // them.
                    FinalUltimoItem = new TimeSpan(0, _hours2, _minutes2, sec2, (int)Math.Round(msec2 * 1000f));
                }
            }

            // Gravar o arquivo de legenda.
            string srt = ObjProjeto.VideoFileName.Substring(0, ObjProjeto.VideoFileName.LastIndexOf('.'));
            // Writes next to the input with a suffix, so "filme.srt" becomes
            // "filme(LegendaSM).srt" and the source subtitle file is not overwritten.
            srt += "(LegendaSM).srt";
            // The default answer is No. Declining discards the built text without writing
            // anything.
            if (System.IO.File.Exists(srt))
            {
                if (System.Windows.MessageBox.Show("Já existe um arquivo com o nome '" + System.IO.Path.GetFileName(srt) +
                    "' na pasta do vídeo." + Environment.NewLine + "Deseja sobregravá-lo?", App.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    return;
                }
            }
            GravaArquivoTextoUTF8(srt, sbNovo.ToString());
            System.Windows.MessageBox.Show("As legendas com mensagens subliminares intercaladas foram gravadas na pasta do arquivo" + Environment.NewLine + "'" + ObjProjeto.VideoFileName + "'" + Environment.NewLine + "com o nome: " + System.IO.Path.GetFileName(srt), App.Title);
        }

        /// <summary>
        /// Appends one message cue to sb and returns its end time. The start comes in as hours,
        /// minutes and fractional seconds, and the end is the start plus duracao seconds.
        /// </summary>
        TimeSpan InsereMensagem(StringBuilder sb, int numerador, string textoMsg, int hora, int minuto, float segundo, float duracao)
        {
            int sec = (int)(Math.Truncate(segundo));
            // Example: segundo 15.001 gives sec 15 and msec 1. Rounding absorbs float error from
            // the caller's milliseconds / 1000f conversion.
            int msec = (int)Math.Round((segundo - sec) * 1000);
            TimeSpan tsIni = new TimeSpan(0, hora, minuto, sec, msec);
            // Only the Hours, Minutes and Seconds parts are printed below, so times from 24 h
            // upward would lose the day part.
            TimeSpan tsEnd = tsIni + new TimeSpan(0, 0, 0, 0, (int)Math.Round(duracao * 1000));
            sb.AppendLine(numerador.ToString());
            // Uses the pt-BR format so the decimal separator is a comma, as SRT requires. "0#.000"
            // pads seconds to two digits, giving for example "00:00:15,001 --> 00:00:17,001".
            string str = string.Format(System.Globalization.CultureInfo.GetCultureInfo("pt-BR"), "{0:D2}:{1:D2}:{2:0#.000} --> {3:D2}:{4:D2}:{5:0#.000}", tsIni.Hours, tsIni.Minutes, tsIni.Seconds + (tsIni.Milliseconds / 1000.0f), tsEnd.Hours, tsEnd.Minutes, tsEnd.Seconds + (tsEnd.Milliseconds / 1000.0f));
            sb.AppendLine(str);
            sb.AppendLine(textoMsg);
            sb.AppendLine();
            // The caller keeps this as FinalMensagem, which sets the earliest start of the next
            // inserted message.
            return tsEnd;
        }

        /// <summary>
        /// Decides whether one more message fits before the current cue. Its earliest start comes
        /// from the same rule the caller uses. The message must then start and end strictly before
        /// InicioItemAtual.
        /// </summary>
        bool PodeInserirMensagem(bool comregistro, TimeSpan FinalUltimoItem, TimeSpan FinalUltiMsg, int intervaloMsg, float durMsg, TimeSpan InicioItemAtual)
        {
            // Example: a last message ending at 0, an interval of 10 and a previous cue ending at
            // 15000 ms give a start of 15001. With a duration of 2 and a cue starting at 20000 ms,
            // 15001 and 17001 are both below 20000, so the result is true.
            int millis = (int)Math.Round(FinalUltiMsg.TotalMilliseconds) + (intervaloMsg * 1000);
            if (FinalUltimoItem.TotalMilliseconds > millis)
            {
                millis = (int)Math.Round(FinalUltimoItem.TotalMilliseconds + 1);
            }

            // There is no room when the earliest start is already at or after the cue's start.
            if (millis >= (int)Math.Round(InicioItemAtual.TotalMilliseconds))
            {
                return false;
            }

            // The whole message must end before the cue starts. Touching the cue's start time
            // counts as not fitting.
            if ((millis + (int)Math.Round(durMsg * 1000f)) >= Math.Round(InicioItemAtual.TotalMilliseconds))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same behaviour as Hyperlink_RequestNavigate, for the second link in the window.
        /// </summary>
        private void HyperLinkCanal_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, App.Title);
            }
        }
    }
}
