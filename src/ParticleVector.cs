/*
 * Declares two opaque native types with no fields of their own: NativeSlot, which Module1 copies,
 * and the 12-byte ParticleVector, which Module1 releases.
 */
namespace std
{
    [Microsoft.VisualC.DebugInfoInPDB]
    [Microsoft.VisualC.MiscellaneousBits(64)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct NativeSlot
    {
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public static void CopyFrom(NativeSlot* s, NativeSlot* t)
        {
            Module1.CopyNativeSlot(s, t);
        }
    }
}


/// <summary>
/// App keeps pointers of this type for its particle rotations and positions.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB]
[Microsoft.VisualC.MiscellaneousBits(64)]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12)]
public struct ParticleVector
{
    [System.Runtime.CompilerServices.SpecialName]
    unsafe public static void Release(ParticleVector* s)
    {
        Module1.ReleaseParticleVector(s);
    }
}
