/*
 * Works out the shared data folder path once, at construction, by joining the machine-wide
 * application data folder with a company subfolder and an application subfolder. Nothing is
 * created on disk here.
 */
namespace LegendaSM
{
    #region Using directives
    using System;
    using System.IO;

    #endregion

    /// <summary>
    /// Pasta de dados comum do programa: %ProgramData%\Empresa\Aplicativo.
    /// </summary>
    public class CommonApplicationData
    {
        public CommonApplicationData(string companyFolder, string applicationFolder)
        {
            ApplicationFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyFolder, applicationFolder);
        }

        public string ApplicationFolderPath
        { get; private set; }
    }
}
