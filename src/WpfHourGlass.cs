namespace LegendaSM
{
    #region Using directives
    using System;
    using System.Windows.Input;

    #endregion

    /// <summary>
    /// Mostra a ampulheta enquanto existir; Dispose volta o cursor anterior.
    /// </summary>
    public class WpfHourGlass : IDisposable
    {
        private Cursor _PreviousCursor;

        public WpfHourGlass(Cursor cursor = null)
        {
            _PreviousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = cursor ?? Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _PreviousCursor;
        }
    }
}
