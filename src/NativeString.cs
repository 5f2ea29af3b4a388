/*
 * Declares opaque native types used across the interop boundary: a 28-byte NativeString whose
 * copying and release go through Module1, and a NativeRef that supports only copying.
 */
namespace std
{
    [System.Runtime.CompilerServices.UnsafeValueType]
    [Microsoft.VisualC.DebugInfoInPDB]
    [Microsoft.VisualC.MiscellaneousBits(64)]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 28)]
    [System.Runtime.CompilerServices.NativeCppClass]
    public struct NativeString
    {
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public static void CopyFrom(NativeString* s, NativeString* t)
        {
            Module1.CopyNativeString(s, t);
        }


        /// <summary>
        /// EngineWrapper.CallWithNativeString calls this once it has copied the characters into a
        /// managed string.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public static void Release(NativeString* s)
        {
            Module1.ReleaseNativeString(s);
        }
    }

    [Microsoft.VisualC.DebugInfoInPDB]
    [Microsoft.VisualC.MiscellaneousBits(64)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct NativeRef
    {
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public static void CopyFrom(NativeRef* s, NativeRef* t)
        {
            Module1.CopyNativeRef(s, t);
        }
    }
}
