/*
 * Thin helpers that read a whole file into memory, rebuild an object from XML bytes with a
 * serializer for a given type, and show a message box with every option passed through.
 */
namespace LegendaSM
{
    #region Using directives
    using System;
    using System.IO;
    using System.Windows;
    using System.Xml.Serialization;

    #endregion

    public static partial class Util
    {
        public static byte[] GetFileBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// The result comes back as object, so the caller must cast it to the requested type;
        /// malformed XML makes the serializer throw.
        /// </summary>
        public static object ObjectFromXmlBytes(byte[] bytes, Type type)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        public static MessageBoxResult MessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            return System.Windows.MessageBox.Show(text, caption, button, image, defaultResult, options);
        }
    }
}
