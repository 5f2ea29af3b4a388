/// <summary>
/// Represents a native four-component vector as an opaque 16-byte block with no fields of its own;
/// CopyFrom and Release forward copying and destruction to Module1.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB]
[Microsoft.VisualC.MiscellaneousBits(64)]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
internal struct NativeVector4
{
    [System.Runtime.CompilerServices.SpecialName]
    public unsafe static void CopyFrom(NativeVector4* s, NativeVector4* t)
    {
        Module1.CopyNativeVector4(s, t);
    }


    [System.Runtime.CompilerServices.SpecialName]
    public unsafe static void Release(NativeVector4* s)
    {
        Module1.ReleaseNativeVector4(s);
    }
}
