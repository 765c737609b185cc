/*
 * Holds a programme's title and its observable collection of Mensagem items, and reports itself
 * dirty when its own flag is set or any contained message is dirty. PropertyChanged subscriptions
 * are guarded by a lock object that is not serialized and is recreated by OnXmlDeserialization.
 * CreateObject builds a new instance and then calls MarkDirty(false), which clears the programme's
 * flag and every message's, because assigning the collection in the initializer has already set
 * the flag.
 */
namespace LegendaSM
{
    #region Using directives
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;

    #endregion

    [Serializable()]
    public class Programacao : INotifyPropertyChanged, IXmlSerializationCallbacks
    {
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
        /// Event that is fired whenever a property value changes.
        /// </summary>
        /// <param name="PropertyName"></param>
        protected virtual void OnPropertyChanged(string PropertyName)
        {
            try
            {
                if (PropertyChangedHandlers != null)
                    PropertyChangedHandlers(this, new PropertyChangedEventArgs(PropertyName));
            }
            catch
            {
            }
        }

        private Programacao()
        {
            objlock = new object();

            // Gives every instance a non-null collection so the IsDirty getter can iterate it; no
            // subscriber exists yet, so the setter's notification reaches no one.
            Mensagens = new ObservableCollection<Mensagem>(new System.Collections.Generic.List<Mensagem>());
        }

        public bool IsNew
        { get; set; }

        private bool _IsDirty;
        public bool IsDirty
        {
            get
            {
                // Message flags take priority: with its own flag false and one of three messages
                // dirty, this returns true; setting IsDirty to false cannot clear the messages,
                // only MarkDirty can.
                for (int i = 0; i < Mensagens.Count; i++)
                    if (Mensagens[i].IsDirty)
                        return true;
                return _IsDirty;
            }
            set { _IsDirty = value; }
        }

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set 
            {
                // Ordinal string equality, unlike the culture-aware compare in Mensagem.
                if (_Title != value) 
                {
                    _Title = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("Title");
                }
            }
        }


        private ObservableCollection<Mensagem> _Mensagens;
        public ObservableCollection<Mensagem> Mensagens
        {
            get { return _Mensagens; }
            set
            {
                // Reference comparison: adding or removing items inside the collection neither
                // sets the flag nor raises this event; only assigning a different collection does.
                if (_Mensagens != value)
                {
                    _Mensagens = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("Mensagens");
                }
            }
        }

        private bool _Selecionada;
        public bool Selecionada
        {
            get { return _Selecionada; }
            set
            {
                _Selecionada = value;
                OnPropertyChanged("Selecionada");
            }
        }

        public void OnXmlDeserialization(object sender)
        {
            objlock = new object();

        }

        public void OnXmlSerialization(object sender)
        {
        }

        public static Programacao CreateObject()
        {
            var _new = new Programacao() 
            { 
                IsNew = true, 
                Mensagens = new ObservableCollection<Mensagem>() 
            };
            _new.MarkDirty(false);

            return _new;
        }

        /// <summary>
        /// Only the messages present at the time of the call are reset; messages added later keep
        /// their own flags.
        /// </summary>
        public void MarkDirty(bool value)
        {
            this.IsDirty = value;

            foreach (Mensagem o in this.Mensagens)
                o.IsDirty = value;
        }
    }
}
