/*
 * Holds one subtitle-generation project: the paths of the subtitle and video files, the video
 * length in hours and minutes, the interval and duration of the messages, the user's message list
 * and a catalogue of preset programações. A new project loads that catalogue from an embedded XML
 * resource. A saved project is written with XmlSerializer and read back with CustomXmlSerializer,
 * whose callback rebuilds state that serialization leaves out. Setters raise PropertyChanged for
 * data binding and set a dirty flag. MarkDirty clears or sets that flag across the project, its
 * programações and its mensagens, and ValidarDados gathers every rule violation into one
 * exception.
 */
namespace LegendaSM
{
    #region Using directives
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;

    using System.Reflection;
    using System.Xml;
    using LegendaSM.Services;
    using System.IO;
    using System.Text;
    using System.Linq;
    using System.Windows;
    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// The only constructor is private, so instances come from CreateObject for a new project or
    /// from LoadProjeto for a saved file.
    /// </summary>
    [Serializable()]
    public class Projeto : INotifyPropertyChanged, IXmlSerializationCallbacks
    {
        /// <summary>
        /// Guards subscribing to and unsubscribing from PropertyChanged; it is not serialized, so
        /// the constructor and OnXmlDeserialization both create it.
        /// </summary>
        [NonSerialized] private Object objlock;
        [NonSerialized]
        private PropertyChangedEventHandler PropertyChangedHandlers;

        /// <summary>
        /// Event that occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                lock (objlock)
                {
                    // Delegate.Combine returns a new delegate, and the lock makes the
                    // read-combine-write step atomic when several threads subscribe at once.
                    this.PropertyChangedHandlers = (PropertyChangedEventHandler)System.Delegate.Combine(this.PropertyChangedHandlers, value);
                }
            }
            remove
            {
                lock (objlock)
                {
                    this.PropertyChangedHandlers = (PropertyChangedEventHandler)System.Delegate.Remove(this.PropertyChangedHandlers, value);
                }
            }
        }

        /// <summary>
        /// Lets code outside the class raise PropertyChanged for a property it has changed by other
        /// means.
        /// </summary>
        public void RaiseOnPropertyChanged(string propname)
        {
            OnPropertyChanged(propname);
        }

        /// <summary>
        /// Event that is fired whenever a property value changes.
        /// </summary>
        /// <param name="PropertyName"></param>
        protected virtual void OnPropertyChanged(string PropertyName)
        {
            // Any exception thrown by a handler is caught and discarded, so a failing subscriber
            // never breaks the setter that raised the event; handlers after it in the invocation
            // list are not called for that change.
            try
            {
                if (PropertyChangedHandlers != null)
                    PropertyChangedHandlers(this, new PropertyChangedEventArgs(PropertyName));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Defaults for a new project; the interval is in seconds, because ValidarDados compares it
        /// with the video length in seconds.
        /// </summary>
        private int _IntervaloEntreMensagens = 10;
        private float _DuracaoDasMensagens = 0.015f;

        private Projeto()
        {
            objlock = new object();

            Mensagens = new ObservableCollection<Mensagem>();
        }

        public bool IsNew
        { get; set; }

        private bool _IsDirty;
        /// <summary>
        /// Reports true when any programação or any mensagem is dirty, even if the project's own
        /// flag is false, so edits inside child objects count as unsaved changes.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                for (int i = 0; i < Programacoes.Count; i++)
                    if (Programacoes[i].IsDirty)
                        return true;
                for (int i = 0; i < Mensagens.Count; i++)
                    if (Mensagens[i].IsDirty)
                        return true;
                return _IsDirty;
            }
            // Sets only the project's own flag; MarkDirty is what also resets the children.
            set { _IsDirty = value; }
        }


        public string Filename
        { get; set; }

        private string _LegendaFileName;
        public string LegendaFileName
        {
            get { return _LegendaFileName; }
            set 
            {
                // Whitespace is trimmed before comparing, so "  a.srt " is stored as "a.srt" and
                // setting the same name with extra spaces changes nothing; null stays null.
                string _value = null;
                if (value != null)
                    _value = value.Trim();

                if (_LegendaFileName != _value) 
                {
                    _LegendaFileName = _value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("LegendaFileName");
                }
            }
        }

        private string _VideoFileName;
        public string VideoFileName
        {
            get { return _VideoFileName; }
            set 
            {
                if (_VideoFileName != value) 
                {
                    _VideoFileName = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("VideoFileName");
                }
            }
        }

        private string _NewMessage;
        public string NewMessage
        {
            get { return _NewMessage; }
            set 
            {
                if (_NewMessage != value) 
                {
                    _NewMessage = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("NewMessage");
                }
            }
        }

        /// <summary>
        /// No range check is made here; ValidarDados limits hours to 10 and minutes to 59.
        /// </summary>
        private int _Horas;
        public int Horas
        {
            get { return _Horas; }
            set 
            {
                if (_Horas != value) 
                {
                    _Horas = value;
                    this.IsDirty= true;
                    this.OnPropertyChanged("Horas");
                }
            }
        }

        private int _Minutos;
        public int Minutos
        {
            get { return _Minutos; }
            set 
            {
                if (_Minutos != value) 
                {
                    _Minutos = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("Minutos");
                }
            }
        }

        public int IntervaloEntreMensagens
        {
            get { return _IntervaloEntreMensagens; }
            set 
            {
                if (_IntervaloEntreMensagens != value) 
                {
                    _IntervaloEntreMensagens = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("IntervaloEntreMensagens");
                }
            }
        }

        public float DuracaoDasMensagens
        {
            get { return _DuracaoDasMensagens; }
            set 
            {
                if (_DuracaoDasMensagens != value) 
                {
                    _DuracaoDasMensagens = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("DuracaoDasMensagens");
                }
            }
        }

        /// <summary>
        /// Builds the preset catalogue from the embedded ListaDeProgramacoes.xml. Each child of the
        /// Programacoes element becomes a Programacao: a Title child sets its title, and under a
        /// Mensagens child every Texto element in each entry becomes one Mensagem. If no
        /// Programacoes element is found, the method returns without setting Programacoes.
        /// </summary>
        void CarregarProgramacoes()
        {
            List<Programacao> list = new List<Programacao>();
            Assembly asm = Assembly.GetExecutingAssembly();
            XmlDocument doc = new XmlDocument();
            doc.Load(asm.GetManifestResourceStream("LegendaSM.Resources.ListaDeProgramacoes.xml"));
            XmlNode root = null;
            // Only direct children of the document are searched, so the Programacoes element must
            // be the document root.
            foreach (XmlNode node in doc.ChildNodes)
                if (node.Name == "Programacoes")
                {
                    root = node;
                    break;
                }
            if (root == null)
                return;

            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                XmlNode child = root.ChildNodes[i];
                Programacao newProg = Programacao.CreateObject();
                foreach (XmlNode child2 in child.ChildNodes)
                {
                    if (child2.Name == "Title")
                    {
                        newProg.Title = child2.InnerText;
                        continue;
                    }
                    if (child2.Name == "Mensagens")
                    {
                        for (int mi = 0; mi < child2.ChildNodes.Count; mi++)
                        {
                            foreach (XmlNode child3 in child2.ChildNodes[mi].ChildNodes)
                            {
                                if (child3.Name == "Texto")
                                {
                                    Mensagem newMsg = Mensagem.CreateObject();
                                    newMsg.Texto = child3.InnerText;
                                    newProg.Mensagens.Add(newMsg);
                                }
                            }
                        }
                    }
                }
                list.Add(newProg);
            }

            // The list is sorted by title before being wrapped, so the catalogue is shown in
            // alphabetical order.
            Programacoes = new ObservableCollection<Programacao>(
                list
                .OrderBy(o => o.Title)
                .ToList()
                );

        }

        private ObservableCollection<Programacao> _Programacoes;
        public ObservableCollection<Programacao> Programacoes
        {
            get { return _Programacoes; }
            set 
            {
                // Replacing the catalogue or the selection raises PropertyChanged but does not
                // mark the project dirty.
                _Programacoes = value;
                this.OnPropertyChanged("Programacoes");
            }
        }

        private Programacao _SelectedProgramacao;
        public Programacao SelectedProgramacao
        {
            get { return _SelectedProgramacao; }
            set 
            {
                _SelectedProgramacao = value;
                this.OnPropertyChanged("SelectedProgramacao");
            }
        }

        private ObservableCollection<Mensagem> _Mensagens;
        public ObservableCollection<Mensagem> Mensagens
        {
            get { return _Mensagens; }
            set
            {
                // Unlike Programacoes, assigning a different message collection counts as an
                // unsaved change.
                if (_Mensagens != value)
                {
                    _Mensagens = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("Mensagens");
                }
            }
        }


        /// <summary>
        /// Reads a project saved by SaveProjeto, inside a WpfHourGlass scope that is disposed when
        /// the block ends.
        /// </summary>
        public static Projeto LoadProjeto(string filename)
        {
            Projeto item = null;
            using(new WpfHourGlass(null))
            {
                CustomXmlSerializer serializer = new CustomXmlSerializer(typeof(Projeto));
                var stream = new FileStream(filename, FileMode.Open);
                var reader = XmlReader.Create(stream);
            
                item = serializer.Deserialize(reader) as Projeto;
                stream.Close();
                // A loaded project starts out marked clean, so only edits made after loading count
                // as changes.
                item.IsNew = false;
                item.MarkDirty(false);
            }

            return item;

        }

        /// <summary>
        /// Writes every public property with XmlSerializer, then records the file name and clears
        /// every dirty flag so the project reads as saved.
        /// </summary>
        public void SaveProjeto(string filename)
        {
            using(new WpfHourGlass(null))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Projeto));
                TextWriter textWriter = new StreamWriter(filename);
                serializer.Serialize(textWriter, this);
                textWriter.Close();
                IsNew = false;
                Filename = filename;
                MarkDirty(false);
            }
        }

        /// <summary>
        /// Collects every violated rule into a single message instead of stopping at the first one,
        /// then throws a ValidationException carrying all of them. File.Exists returns false for a
        /// null path, so a missing video name is reported too.
        /// </summary>
        public void ValidarDados()
        {
            // validar dados
            StringBuilder _msg = new StringBuilder();
            if (!File.Exists(VideoFileName))
                _msg.AppendLine("A informação da localização do arquivo do vídeo ou legenda está ausente ou desatualizada.");
                
            if (Mensagens.Count == 0)
                _msg.AppendLine("Ao menos uma mensagem deve estar na lista de mensagens.");
                
            String _ext = Path.GetExtension(VideoFileName);
            // Length rules apply only when the file is not a .srt file (the comparison ignores
            // case), and also when there is no extension at all.
            if (String.IsNullOrWhiteSpace(_ext) || _ext.ToUpper() != ".SRT")
            {
                if (Minutos > 59)
                    _msg.AppendLine("Minutos não pode ser maior que 59.");
                    
                if (Horas <= 0 && Minutos <= 0)
                    _msg.AppendLine("Faltando informar a duração do vídeo.");
                    
                if (Horas > 10)
                    _msg.AppendLine("Horas não pode ser maior que 10.");

                // For example, 1 hour and 30 minutes gives 5400 seconds, which passes with the
                // default 10-second interval; 0 hours and 0 minutes gives 0 seconds and fails both
                // this check and the missing-length check above.
                TimeSpan totalVideo = new TimeSpan(Horas, Minutos, 0);
                if (totalVideo.TotalSeconds < IntervaloEntreMensagens)
                    _msg.AppendLine("Intervalo entre mensagens não pode ser maior que o tempo do vídeo.");
            }

            if (IntervaloEntreMensagens <= 0)
                _msg.AppendLine("Intervalo entre mensagens tem que ser maior que zero.");

            // Duration and interval are compared in the same unit, so with the default interval of
            // 10 any duration up to 10 passes this check.
            if (DuracaoDasMensagens > IntervaloEntreMensagens)
                _msg.AppendLine("Duração das mensagens não pode ser maior que o intervalo entre elas.");

            if (DuracaoDasMensagens <= 0)
                _msg.AppendLine("Duração das mensagens tem que ser maior que zero.");

            // Each failed rule adds one line, so an empty string means every rule passed.
            String erros = _msg.ToString();
            if (erros.Length > 0)
                throw new ValidationException(erros);
        }

        /// <summary>
        /// Runs after deserialization. It recreates the lock that was not serialized, then puts the
        /// deserialized SelectedProgramacao back into Programacoes in place of the entry with the
        /// same title. That keeps the selection the same object as a list item.
        /// </summary>
        public void OnXmlDeserialization(object sender)
        {
            objlock = new object();

            // colocar a SelectedProgramacao no lugar que ela era antes
            if (SelectedProgramacao != null)
            {
                // First requires that an entry with the selected title exists in Programacoes.
                Programacoes.Remove(Programacoes.First(o => o.Title == SelectedProgramacao.Title));
                Programacoes.Add(SelectedProgramacao);
            }

            // reordenar
            List<Programacao> list = Programacoes.OrderBy(o => o.Title).ToList();
            // Add put the selection at the end, so the list is sorted by title again and replaced
            // as a new collection, which raises PropertyChanged.
            Programacoes = new ObservableCollection<Programacao>(list);

            // mudar o estado
            this.MarkDirty(false);

        }

        public void OnXmlSerialization(object sender)
        {
        }

        /// <summary>
        /// Sets the same flag on the project, on every programação and on every mensagem; both
        /// collections must already be set.
        /// </summary>
        public void MarkDirty(bool value)
        {
            IsDirty = value;

            foreach (var i in Programacoes)
                i.MarkDirty(value);

            foreach (Mensagem o in Mensagens)
                o.IsDirty = value;
        }

        /// <summary>
        /// The catalogue is loaded before the project is marked clean, so the presets loaded here
        /// do not count as unsaved changes.
        /// </summary>
        public static Projeto CreateObject()
        {
            var _new = new Projeto();
            _new.CarregarProgramacoes();

            // A new project also reports IsNew as false.
            _new.IsNew = false;
            _new.MarkDirty(false);

            return _new;
        }

    }
}
