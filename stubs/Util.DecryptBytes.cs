// STUB: stands in for the vendor's licence-key decryption, which is not part of these sources.
// It refuses every key file, so Registro > Informar registro always ends in "chave de licença inválida".
namespace LegendaSM
{
    using System;

    public static partial class Util
    {
        public static byte[] DecryptBytes(byte[] buffer)
        {
            throw new NotSupportedException("Decifração da chave de licença não disponível.");
        }
    }
}
