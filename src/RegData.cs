namespace LegendaSM
{
    #region Using directives
    using System.IO;
    using System.Xml.Serialization;

    #endregion

    /// <summary>
    /// Informações de registro do programa.
    /// </summary>
    public class RegData
    {
        public string Id
        { get; set; }

        public bool RegisteredApp
        { get; set; }

        /// <summary>
        /// Grava o registro em XML na pasta de dados comum do programa.
        /// </summary>
        public void Save()
        {
            string folder = App.CommonApplicationData.ApplicationFolderPath;
            // Creates the data folder if it is missing; otherwise StreamWriter fails on the first
            // save.
            Directory.CreateDirectory(folder);
            XmlSerializer serializer = new XmlSerializer(typeof(RegData));
            // Any existing RegData.xml is overwritten, and the using block closes the file even
            // when serialization throws.
            using (TextWriter textWriter = new StreamWriter(Path.Combine(folder, "RegData.xml")))
            {
                serializer.Serialize(textWriter, this);
            }
        }
    }
}
