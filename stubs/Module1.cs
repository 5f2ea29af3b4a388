// Stand-in for the module's native functions from the C runtime and the C++ standard library
// (free, Sleep, new and delete, std::string, std::vector and the native value types), which the
// real wrapper links into its own DLL. A std::string keeps the pointer to its characters in its
// first bytes, a std::vector the pointer to its items and their count (std.NativeVector).
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct NativeVector
    {
        public byte* myItems;
        public int myCount;
    }
}

internal static unsafe partial class Module1
{
    public static void free(void* aPointer)
    {
        NativeMemory.Free(aPointer);
    }

    public static void Sleep(uint someMilliseconds)
    {
        System.Threading.Thread.Sleep((int)someMilliseconds);
    }

    /// <summary>
    /// Returns zero-filled memory, unlike C++ operator new, which leaves the bytes uninitialised;
    /// so here a fresh NativeString or vector starts with a null pointer and a zero count.
    /// </summary>
    public static void* @new(int aSize)
    {
        return NativeMemory.AllocZeroed((nuint)aSize);
    }

    public static void delete(void* aPointer)
    {
        NativeMemory.Free(aPointer);
    }

    public static void ConstructNativeString(std.NativeString* aString, sbyte* someChars)
    {
        WriteNativeString(aString, new string(someChars));
    }

    public static sbyte* GetNativeStringChars(std.NativeString* aString)
    {
        return *(sbyte**)aString;
    }

    public static void CopyNativeString(std.NativeString* aString, std.NativeString* aSource)
    {
        WriteNativeString(aString, ReadNativeString(aSource));
    }

    public static void ReleaseNativeString(std.NativeString* aString)
    {
        Marshal.FreeHGlobal(*(System.IntPtr*)aString);
        *(sbyte**)aString = null;
    }

    static string ReadNativeString(std.NativeString* aString)
    {
        return new string(GetNativeStringChars(aString));
    }

    static void WriteNativeString(std.NativeString* aString, string aText)
    {
        ReleaseNativeString(aString);
        *(sbyte**)aString = (sbyte*)Marshal.StringToHGlobalAnsi(aText);
    }

    public static void CopyNativeRef(std.NativeRef* aRef, std.NativeRef* aSource)
    {
        *aRef = *aSource;
    }

    public static void CopyNativeSlot(std.NativeSlot* aSlot, std.NativeSlot* aSource)
    {
        *aSlot = *aSource;
    }

    public static void CopyNativeColor(NativeColor* aColor, NativeColor* aSource)
    {
        *aColor = *aSource;
    }

    public static void ReleaseNativeColor(NativeColor* aColor)
    {
    }

    public static void CopyNativeVector4(NativeVector4* aVector, NativeVector4* aSource)
    {
        *aVector = *aSource;
    }

    public static void ReleaseNativeVector4(NativeVector4* aVector)
    {
    }

    /// <summary>
    /// Reallocates on every push, so a pointer from GetAt goes stale after each PushBack, while
    /// std::vector moves its items only when its capacity runs out.
    /// </summary>
    public static void PushBack(void* aVector, void* anItem, int anItemSize)
    {
        std.NativeVector* vector = (std.NativeVector*)aVector;
        vector->myItems = (byte*)NativeMemory.Realloc(vector->myItems, (nuint)((vector->myCount + 1) * anItemSize));
        System.Buffer.MemoryCopy(anItem, vector->myItems + vector->myCount * anItemSize, anItemSize, anItemSize);
        vector->myCount = vector->myCount + 1;
    }

    public static int GetSize(void* aVector)
    {
        return ((std.NativeVector*)aVector)->myCount;
    }

    public static void* GetAt(void* aVector, int anIndex, int anItemSize)
    {
        return ((std.NativeVector*)aVector)->myItems + anIndex * anItemSize;
    }

    public static void ReleaseVector(void* aVector)
    {
        delete(((std.NativeVector*)aVector)->myItems);
        *(std.NativeVector*)aVector = default;
    }

    public static void ReleaseParticleVector(ParticleVector* aVector)
    {
        ReleaseVector(aVector);
    }
}
