/*
 * Holds one message's text and checked flag, marks itself dirty when either truly changes, and
 * raises PropertyChanged for them and for the selection flag, which never marks it dirty.
 * Subscriptions are guarded by a lock object that is not serialized, so OnXmlDeserialization must
 * run to recreate it before a restored instance takes subscribers. Code outside the class creates
 * instances through CreateObject because the constructor is private.
 */
namespace LegendaSM
{
    #region Using directives
    using System;
    using System.ComponentModel;

    #endregion

    [Serializable()]
    public class Mensagem : INotifyPropertyChanged, IXmlSerializationCallbacks
    {
        /// <summary>
        /// Guards the handler list in the event accessors; locking on a null object throws, hence
        /// the recreation after deserialization.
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
            // Any exception from a subscriber is swallowed, so setters never fail because of a
            // handler, though later handlers in the invocation list are then skipped.
            try
            {
                if (PropertyChangedHandlers != null)
                    PropertyChangedHandlers(this, new PropertyChangedEventArgs(PropertyName));
            }
            catch
            {
            }
        }

        private Mensagem()
        {
            objlock = new object();
        }

        private string _Texto;
        public string Texto
        {
            get { return _Texto; }
            set
            {
                // Culture-aware, case-sensitive comparison in which null equals null and sorts
                // before any text; so changing "abc" to "ABC" counts as a change and marks the
                // message dirty.
                if (String.Compare(_Texto, value, false) != 0) 
                {
                    _Texto = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("Texto");
                }
            }
        }

        private bool _Ticada;
        public bool Ticada
        {
            get { return _Ticada; }
            set 
            {
                if (_Ticada != value) 
                {
                    _Ticada = value;
                    this.IsDirty = true;
                    this.OnPropertyChanged("Ticada");
                }
            }
        }

        private bool _Selecionada;
        public bool Selecionada
        {
            get { return _Selecionada; }
            set
            {
                // Selection always notifies, even when the value is unchanged, and never touches
                // IsDirty.
                _Selecionada = value;
                OnPropertyChanged("Selecionada");
            }
        }
        
        private bool _IsDirty;
        public bool IsDirty
        {
            get { return _IsDirty; }
            set { _IsDirty = value; }
        }

        public bool IsNew
        { get; set; }

        public void OnXmlDeserialization(object sender)
        {
            objlock = new object();
        }

        public void OnXmlSerialization(object sender)
        {
        }

        /// <summary>
        /// IsDirty stays false here because the initializer sets only IsNew.
        /// </summary>
        public static Mensagem CreateObject()
        {
            var _new = new Mensagem() { IsNew = true };

            return _new;
        }
    }
}
