// STUB: stands in for the Windows Media Player COM interop (WMPLib), which no package serves.
// Only the two members MainWindow calls are declared, as the player's own dispatch interfaces,
// so that on Windows the real player answers; elsewhere creating it fails and the user types the duration.
namespace WMPLib
{
    using System.Runtime.InteropServices;

    /// <summary>IWMPPlayer4, the player's interface (CLSID 6BF52A52-394A-11D3-B153-00C04F79FAA6).</summary>
    [ComImport, Guid("6C497D62-8919-413C-82DB-E935FB3EC584"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WindowsMediaPlayer
    {
        [DispId(42)]
        IWMPMedia newMedia(string bstrURL);
    }

    [ComImport, Guid("94D55E95-3FAC-11D3-B155-00C04F79FAA6"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMPMedia
    {
        [DispId(757)]
        double duration { get; }
    }
}
