namespace LegendaSM
{
    #region Using directives
    using System;

    #endregion

    /// <summary>
    /// Lançada por Projeto.ValidarDados com a lista dos problemas encontrados.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }
    }
}
