/*
 * Declares a parameterless bool delegate and an interface of two sender-taking hooks for XML
 * serialization and deserialization.
 */
namespace LegendaSM
{
    #region Using directives
    using System;
    
    using System.Windows.Threading;
    using System.Windows;
    using System.Windows.Media.Animation; 

    #endregion

    public delegate bool Func();

    public interface IXmlSerializationCallbacks
    {
        void OnXmlSerialization(object sender);
        void OnXmlDeserialization(object sender);
    }
}
