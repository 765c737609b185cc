/*
 * Deserializes through the base serializer, then walks the result and calls OnXmlDeserialization
 * on each IXmlSerializationCallbacks object reached, children before parents. The walk enters
 * collection elements, and properties only of callback objects.
 */
namespace LegendaSM.Services
{
    #region Using directives
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;

    #endregion

    /// <summary>
    /// XmlSerializer que, depois de desserializar, chama OnXmlDeserialization
    /// em cada objeto IXmlSerializationCallbacks criado (nas propriedades e coleções, e por fim na raiz).
    /// </summary>
    public class CustomXmlSerializer : XmlSerializer
    {
        public CustomXmlSerializer(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Hides rather than overrides the base method, so notification only happens when called
        /// through a CustomXmlSerializer reference.
        /// </summary>
        public new object Deserialize(XmlReader reader)
        {
            object item = base.Deserialize(reader);
            AvisarDesserializacao(item, new HashSet<object>());
            return item;
        }

        void AvisarDesserializacao(object item, HashSet<object> visitados)
        {
            // Strings are skipped because they enumerate as characters; the visited set stops
            // cycles and repeat notifications.
            if (item == null || item is string || !visitados.Add(item))
                return;

            IEnumerable lista = item as IEnumerable;
            if (lista != null)
            {
                foreach (object o in lista)
                    AvisarDesserializacao(o, visitados);
                return;
            }

            IXmlSerializationCallbacks callbacks = item as IXmlSerializationCallbacks;
            if (callbacks == null)
                return;

            foreach (PropertyInfo prop in item.GetType().GetProperties())
                if (prop.GetIndexParameters().Length == 0)
                    AvisarDesserializacao(prop.GetValue(item, null), visitados);

            // Runs after every property is walked, so nested objects are already notified.
            callbacks.OnXmlDeserialization(this);
        }
    }
}
