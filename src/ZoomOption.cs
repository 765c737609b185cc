namespace LegendaSM
{
    /// <summary>
    /// Uma opção de zoom da janela: o texto mostrado e o fator de escala.
    /// </summary>
    public class ZoomOption
    {
        /// <summary>
        /// Text and factor are fixed here; the private setters keep them from changing later.
        /// </summary>
        public ZoomOption(string text, double factor)
        {
            Text = text;
            Factor = factor;
        }

        public string Text
        { get; private set; }

        public double Factor
        { get; private set; }
    }
}
