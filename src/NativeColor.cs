/// <summary>
/// Represents a native color as an opaque 16-byte block with no fields of its own; copying and
/// destruction are forwarded to Module1 through CopyFrom and Release.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[Microsoft.VisualC.MiscellaneousBits(64)]
[Microsoft.VisualC.DebugInfoInPDB]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeColor
{
    [System.Runtime.CompilerServices.SpecialName]
    unsafe public static void CopyFrom(NativeColor* s, NativeColor* t)
    {
        Module1.CopyNativeColor(s, t);
    }


    [System.Runtime.CompilerServices.SpecialName]
    unsafe public static void Release(NativeColor* s)
    {
        Module1.ReleaseNativeColor(s);
    }
}
