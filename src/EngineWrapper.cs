/*
 * Bridges a managed caller to a native rendering App through one static EngineWrapper instance,
 * created by Create and torn down by ShutDown. Render and Update run only while no pause is held.
 * Each command that touches the App first takes the pause through Pause, which then waits for any
 * render or update already in progress, so commands and frame work do not overlap on the App.
 * String arguments go through CallWithNativeString, which marshals them into UTF-8 buffers owned
 * by a marshal_context and wraps them in a native string for the call. It then copies that native
 * string back into the returned managed string, and the msclr.interop types free the temporary
 * buffers when disposed.
 */
namespace My3DGFXEngineWrapper
{
    /// <summary>
    /// Carries a position and a rotation of three floats each between callers and the App's
    /// skinned-offset methods. The constructor sizes both arrays to 3 because App reads and writes
    /// indices 0 to 2.
    /// </summary>
    public class SkinnedOffsetStruct
    {
        public float[] pos;
        public float[] rot;

        public SkinnedOffsetStruct()
        {
            pos = new float[3];
            rot = new float[3];
        }
    }

    /// <summary>
    /// Holds the pause, render and update flags that keep callers and frame work from using myApp
    /// at the same time.
    /// </summary>
    public class EngineWrapper
    {
        /// <summary>
        /// Destroys the App before shutting down and releasing the native module. It dereferences
        /// ourInstance, so Create must have run first, and it leaves ourInstance pointing at the
        /// destroyed wrapper.
        /// </summary>
        public static void ShutDown()
        {
            ourInstance.myApp.Destroy();
            Module1.ShutDown();
            Module1.DestroyInstance();
        }

        public static EngineWrapper GetInstance()
        {
            return ourInstance;
        }

        /// <summary>
        /// Replaces any earlier instance and returns App.Init's result. When that result is false
        /// the new instance stays stored, so GetInstance still returns it.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool Create()
        {
            ourInstance = new EngineWrapper();
            return ourInstance.Init();
        }

        /// <summary>
        /// Accumulates time across calls and passes the total to the App only when no render is
        /// running and no pause is held, then resets it to 0. Each input is divided by 1000 first:
        /// 16 during a render leaves 0.016 stored, and a later 17 when free passes 0.033.
        /// </summary>
        public void Update(float someElapsedTime)
        {
            myElapsedTime = (float)(myElapsedTime + someElapsedTime / 1000.0);
            if (myRenderIsDoneFlag && !myPausedFlag)
            {
                // myUpdateActive makes Pause wait for this App update to end before a command
                // touches the App.
                myUpdateActive = true;
                myApp.Update(myElapsedTime);
                myElapsedTime = 0.0f;
                myUpdateActive = false;
            }
        }

        unsafe public void Render()
        {
            if (!myPausedFlag && myRenderIsDoneFlag)
            {
                // Clearing myRenderIsDoneFlag for the whole render and present keeps Update out
                // and makes Pause wait until the frame has been presented.
                myRenderIsDoneFlag = false;
                myApp.Render();
                Module1.Present(Module1.GetRenderContext());
                myRenderIsDoneFlag = true;
            }
        }

        /// <summary>
        /// Like the other single-call setters below, a command that arrives while a pause is held
        /// is dropped, not queued. Otherwise Pause waits out frame work, the App call runs, and
        /// clearing myPausedFlag releases the pause exactly as UnPause would.
        /// </summary>
        public void SetXRotation(float anXRotation)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.SetXRotation(anXRotation);
            myPausedFlag = false;
        }

        public void SetYRotation(float aYRotation)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.SetYRotation(aYRotation);
            myPausedFlag = false;
        }

        public void SetZRotation(float aZRotation)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.SetZRotation(aZRotation);
            myPausedFlag = false;
        }

        public void SetAutoRotate([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool aRotationFlag)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.SetAutoRotate(aRotationFlag);
            myPausedFlag = false;
        }

        public void PitchCamera(float aPitch)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.Pitch(aPitch);
            myPausedFlag = false;
        }

        public void YawCamera(float aYaw)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.Yaw(aYaw);
            myPausedFlag = false;
        }

        public void ReloadCurrent()
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.ReloadCurrent();
            myPausedFlag = false;
        }

        /// <summary>
        /// Unlike the setters, CallWithNativeString calls Pause unconditionally, so string commands
        /// wait for a held pause instead of being dropped; the returned copy is ignored here.
        /// </summary>
        unsafe public void LoadModel(string aFilePath)
        {
            CallWithNativeString(aFilePath, myApp.LoadModel);
        }

        unsafe public void ActivateCubeMap(string aFilePath)
        {
            CallWithNativeString(aFilePath, myApp.CreateSkyBox);
        }

        unsafe public void CreateALModel(string aSavePath)
        {
            CallWithNativeString(aSavePath, myApp.CreateALModel);
        }

        /// <summary>
        /// Passes an empty native string for the App to fill with the active animation's name; the
        /// string copied back after the call is the return value.
        /// </summary>
        unsafe public string GetActiveAnimationName()
        {
            return CallWithNativeString("", myApp.GetActiveAnimationName);
        }

        unsafe public void SetActiveAnimationName(string aLabel)
        {
            CallWithNativeString(aLabel, myApp.SetActiveAnimationName);
        }

        unsafe public void InitParticleEmittor(string aFilePath)
        {
            CallWithNativeString(aFilePath, myApp.InitParticleEmittor);
        }

        /// <summary>
        /// The lambda captures aDebugFlag so the two-argument App call fits the single-string
        /// delegate.
        /// </summary>
        unsafe public void CompileShader(string aFilePath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool aDebugFlag)
        {
            CallWithNativeString(aFilePath, (std.NativeString* aNativeFilePath) => myApp.CompileShader(aNativeFilePath, aDebugFlag));
        }

        public void DeActivateCubeMap()
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.DeleteSkyBox();
            myPausedFlag = false;
        }

        public void ApplyLightRotation(float anXRotation, float aYRotation, float aZRotation)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.ApplyLightRotation(anXRotation, aYRotation, aZRotation);
            myPausedFlag = false;
        }

        public void ApplyLightColor(float anR, float aG, float aB)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.ApplyLightColor(anR, aG, aB);
            myPausedFlag = false;
        }

        public void ApplyLightIntensity(float anIntensity)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.ApplyLightIntensity(anIntensity);
            myPausedFlag = false;
        }

        public void SetTransparency([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool aFlag)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.SetTransparency(aFlag);
            myPausedFlag = false;
        }

        public void ZoomCamera(float aZoomValue)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.Zoom(aZoomValue);
            myPausedFlag = false;
        }

        public void HeaveCamera(float aHeaveValue)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.Heave(aHeaveValue);
            myPausedFlag = false;
        }

        public void StrafeCamera(float aStrafeValue)
        {
            if (IsPaused())
            {
                return;
            }
            Pause();
            myApp.Strafe(aStrafeValue);
            myPausedFlag = false;
        }

        /// <summary>
        /// Returns -1 without taking the pause when a pause is held or no App exists, so -1 means
        /// no answer was available, not a count.
        /// </summary>
        public int GetNumOfAnimations()
        {
            int result = -1;
            if (IsPaused() == false && myApp != null)
            {
                result = myApp.GetNumOfAnimations();
            }
            return result;
        }

        /// <summary>
        /// Same -1 rule as GetNumOfAnimations; App uses this index for its animation name and
        /// frame-count calls.
        /// </summary>
        public int GetActiveAnimation()
        {
            int result = -1;
            if (IsPaused() == false && myApp != null)
            {
                result = myApp.GetActiveAnimation();
            }
            return result;
        }

        /// <summary>
        /// Calls the App directly without taking the pause, unlike the other animation setters.
        /// </summary>
        public void SetActiveAnimation(int anIndex)
        {
            myApp.SetActiveAnimation(anIndex);
        }

        /// <summary>
        /// Falls back to 1 rather than -1 when paused or without an App.
        /// </summary>
        public int GetActiveAnimationNrOfFrames()
        {
            int result;
            if (!IsPaused() && myApp != null)
            {
                result = myApp.GetActiveAnimationNrOfFrames();
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Skipped silently when a pause is held or no App exists; otherwise the count goes to the
        /// active animation.
        /// </summary>
        public void SetActiveAnimationNrOfFrames(int aFrameCount)
        {
            if (!IsPaused() && myApp != null)
            {
                Pause();
                myApp.SetActiveAnimationNrOfFrames(aFrameCount);
                UnPause();
            }
        }

        /// <summary>
        /// InitBones and the vertex and skinned-offset calls below call Pause directly, so they
        /// block until a held pause is released instead of returning early.
        /// </summary>
        public void InitBones(int aVerticeIndex)
        {
            Pause();
            myApp.InitBones(aVerticeIndex);
            UnPause();
        }

        public int GetNumOfVertices()
        {
            int result = -1;
            Pause();
            result = myApp.GetNumOfVertices();
            UnPause();
            return result;
        }

        /// <summary>
        /// Fills the caller's struct in place. False means the App has no skinned offset and the
        /// arrays are left untouched.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool TryGetSkinnedOffset(SkinnedOffsetStruct aSkinnedOffsetStruct)
        {
            bool result;
            Pause();
            bool worked = myApp.TryGetSkinnedOffset(aSkinnedOffsetStruct);
            UnPause();
            result = worked;
            return result;
        }

        /// <summary>
        /// Forwards the caller's values to the App under the pause; the success flag is the App's
        /// answer.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool TrySetSkinnedOffset(SkinnedOffsetStruct aSkinnedOffsetStruct)
        {
            bool result = false;
            Pause();
            result = myApp.TrySetSkinnedOffset(aSkinnedOffsetStruct);
            UnPause();
            return result;
        }

        /// <summary>
        /// Two-stage wait, polling with Module1.Sleep(1u). It first waits until no other pause is
        /// held and an App exists, then claims the pause. It then waits until the current render
        /// has finished and no update runs. Claiming before the second wait stops Render and Update
        /// from starting new work while it drains.
        /// </summary>
        public void Pause()
        {
            while (IsPaused() || myApp == null)
            {
                Module1.Sleep(1u);
            }
            myPausedFlag = true;
            while (!myRenderIsDoneFlag || myUpdateActive)
            {
                Module1.Sleep(1u);
            }
        }

        /// <summary>
        /// Each Pause must be followed by this or by clearing myPausedFlag; until then Render and
        /// Update skip their work and setters drop their calls.
        /// </summary>
        public void UnPause()
        {
            myPausedFlag = false;
        }

        /// <summary>
        /// Matches App methods that take one native string, so CallWithNativeString can wrap each
        /// of them.
        /// </summary>
        unsafe delegate void NativeStringCall(std.NativeString* aString);

        /// <summary>
        /// Runs the whole round trip under the pause. The UTF-8 buffer from marshal_as belongs to
        /// the context and must outlive ConstructNativeString, so the context is disposed only
        /// after the copy-back and Release. The result is the native string's contents after aCall,
        /// which lets callees that write into it return data.
        /// </summary>
        unsafe string CallWithNativeString(string aText, NativeStringCall aCall)
        {
            Pause();
            msclr.interop.marshal_context context = new msclr.interop.marshal_context();
            std.NativeString nativeString = new std.NativeString();
            Module1.ConstructNativeString(&nativeString, context.marshal_as(aText));
            aCall(&nativeString);
            // Copying into a managed string before Release keeps the result valid after the native
            // storage is freed.
            string result = new string(Module1.GetNativeStringChars(&nativeString));
            std.NativeString.Release(&nativeString);
            context.Dispose();
            UnPause();
            return result;
        }

        /// <summary>
        /// Private, so instances come only from Create; Init sets the remaining state.
        /// </summary>
        private EngineWrapper()
        {
            myUpdateActive = false;
        }

        /// <summary>
        /// The flags are put in their running state before App.Init, so Render and Update can
        /// proceed even when App.Init returns false.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool Init()
        {
            myApp = new App();
            myRenderIsDoneFlag = true;
            myPausedFlag = false;
            myElapsedTime = 0.0f;
            return myApp.Init();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool IsPaused()
        {
            bool result;
            if (myPausedFlag)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        static EngineWrapper()
        {
            ourInstance = null;
        }

        /// <summary>
        /// Set by Create and never cleared, including by ShutDown.
        /// </summary>
        static EngineWrapper ourInstance;
        /// <summary>
        /// True while a command holds the App; Render and Update then skip their work, setters
        /// return early, and Pause callers wait.
        /// </summary>
        bool myPausedFlag;
        /// <summary>
        /// False only while Render is drawing and presenting a frame.
        /// </summary>
        bool myRenderIsDoneFlag;
        App myApp;
        /// <summary>
        /// Time gathered by Update since its last App call, already divided by 1000.
        /// </summary>
        float myElapsedTime;
        bool myUpdateActive;
    }

    public partial class App : System.IDisposable
    {
        /// <summary>
        /// Reached through Dispose(true); it runs Destroy, which EngineWrapper.ShutDown also calls
        /// directly.
        /// </summary>
        void MyDestructor()
        {
            Destroy();
        }

        /// <summary>
        /// Runs App.Init again before adding a particle from the given path.
        /// </summary>
        unsafe public void InitParticleEmittor(std.NativeString* aFilePath)
        {
            Init();
            AddParticle(aFilePath);
        }

        unsafe public void CompileShader(std.NativeString* aFilePath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool aDebugFlag)
        {
            Module1.CompileShader(aFilePath, aDebugFlag);
        }

        /// <summary>
        /// Nulls mySkyBox after deleting it, so a repeated call does nothing.
        /// </summary>
        unsafe public void DeleteSkyBox()
        {
            if (mySkyBox != null)
            {
                Module1.DeleteModel(mySkyBox, 1u);
            }
            mySkyBox = null;
        }

        /// <summary>
        /// Stores the input times 3.14f, e.g. 0.5 becomes 1.57; Y and Z use the same scale.
        /// </summary>
        public void SetXRotation(float anXRotation)
        {
            myXRotation = anXRotation * 3.14f;
        }

        public void SetYRotation(float aYRotation)
        {
            myYRotation = aYRotation * 3.14f;
        }

        public void SetZRotation(float aZRotation)
        {
            myZRotation = aZRotation * 3.14f;
        }

        /// <summary>
        /// With transparency on, the model node gets the alpha-test render state before
        /// Module1.CreateALModel exports it to aSavePath with myFactory.
        /// </summary>
        unsafe public void CreateALModel(std.NativeString* aSavePath)
        {
            if (myTransparencyFlag)
            {
                Module1.SetRenderState(myModelNode, myRenderAlphaTestString);
            }
            Module1.CreateALModel(myFactory, myModelNode, aSavePath);
        }

        public void ApplyLightIntensity(float anIntensity)
        {
            myMainLightIntensity = anIntensity;
        }

        public void Zoom(float aZoomValue)
        {
            myZoomValue = aZoomValue;
        }

        /// <summary>
        /// Heave and Strafe store ten times the input, e.g. 0.3 becomes 3; Zoom, Pitch and Yaw
        /// store the raw value.
        /// </summary>
        public void Heave(float aHeaveValue)
        {
            myHeaveValue = aHeaveValue * 10.0f;
        }

        public void Strafe(float aStrafeValue)
        {
            myStrafeValue = aStrafeValue * 10.0f;
        }

        public void Pitch(float aPitchValue)
        {
            myPitchValue = aPitchValue;
        }

        public void Yaw(float aYawValue)
        {
            myYawValue = aYawValue;
        }

        /// <summary>
        /// Both name calls address the animation at GetActiveAnimation's index on myInstance.
        /// </summary>
        unsafe public void GetActiveAnimationName(std.NativeString* aLabel)
        {
            Module1.GetAnimationName(myInstance, GetActiveAnimation(), aLabel);
        }

        unsafe public void SetActiveAnimationName(std.NativeString* aLabel)
        {
            Module1.SetAnimationName(myInstance, GetActiveAnimation(), aLabel);
        }

        unsafe public void SetActiveAnimationNrOfFrames(int aFrameCount)
        {
            Module1.SetAnimationFrameCount(myInstance, GetActiveAnimation(), aFrameCount);
        }

        /// <summary>
        /// A null mySkinnedOffset gives false. Otherwise each component is read through
        /// Module1.GetPos or GetRot into indices 0 to 2 of the caller's arrays, which must hold at
        /// least three elements.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe public bool TryGetSkinnedOffset(SkinnedOffsetStruct aSkinnedOffsetStruct)
        {
            bool result;
            if (mySkinnedOffset != null)
            {
                aSkinnedOffsetStruct.pos[0] = Module1.GetPos(mySkinnedOffset)[0];
                aSkinnedOffsetStruct.pos[1] = Module1.GetPos(mySkinnedOffset)[1];
                aSkinnedOffsetStruct.pos[2] = Module1.GetPos(mySkinnedOffset)[2];
                aSkinnedOffsetStruct.rot[0] = Module1.GetRot(mySkinnedOffset)[0];
                aSkinnedOffsetStruct.rot[1] = Module1.GetRot(mySkinnedOffset)[1];
                aSkinnedOffsetStruct.rot[2] = Module1.GetRot(mySkinnedOffset)[2];
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// With disposing false nothing is released.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                MyDestructor();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        unsafe N3.ColladaMeshFactory* myFactory;
        unsafe N3.Instance* myInstance;
        unsafe N3.Light* myLight;
        unsafe N3.LightInstance* myLightInstance;
        unsafe N3.ModelNode* myModelNode;
        unsafe N3.Model* mySkyBox;
        unsafe N3.Camera* myCamera;
        unsafe N3.CameraInstance* myCameraInstance;
        unsafe std.NativeString* myCurrentModelFilePath;
        unsafe std.NativeString* myCurrentCubeMapFilePath;
        unsafe std.NativeString* myRenderAlphaTestString;
        unsafe std.NativeString* myDefaultRenderString;
        bool myUpdateRotationFlag;
        bool myAutoRotationFlag;
        bool myTransparencyFlag;
        float myZoomValue;
        float myHeaveValue;
        float myStrafeValue;
        float myPitchValue;
        float myYawValue;
        float myXRotation;
        float myYRotation;
        float myZRotation;
        float myMainLightIntensity;
        unsafe ParticleVector* myParticleRotations;
        unsafe ParticleVector* myParticlePosition;
        unsafe ParticleEmitterVector* myParticleEmittors;
        unsafe ParticleInstanceVector* myParticleInstances;
        unsafe BoneVisualVector* myBoneVisuals;
        unsafe BoneInstanceVector* myBoneInstances;
        unsafe BoneInstanceList* myBoneList;
        /// <summary>
        /// Null while there is no skinned offset; TryGetSkinnedOffset reports false in that state.
        /// </summary>
        unsafe N3.SkinnedOffset* mySkinnedOffset;
        int mySkinnedVerticeIndex;
    }
}

namespace msclr.interop
{
    /// <summary>
    /// Base of the marshaler nodes. NoContextNode declares its own static _Needs_Context set to
    /// false, which hides this one when read through that type.
    /// </summary>
    internal class context_node_base
    {
        public context_node_base()
        {
        }
        public static bool _Needs_Context = true;
    }

    /// <summary>
    /// Owns every native buffer made by marshal_as. They live until Dispose, which disposes each
    /// list entry in insertion order and skips entries that are not IDisposable.
    /// </summary>
    internal class marshal_context : System.IDisposable
    {
        void NativeDestructor()
        {
            object result = null;
            System.Collections.Generic.LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator();
            while (enumerator.MoveNext())
            {
                result = enumerator.Current;
                System.IDisposable cleanee = result as System.IDisposable;
                if (cleanee != null)
                {
                    cleanee.Dispose();
                }
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                NativeDestructor();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The NativeBytePointer writes its buffer address into _to_object while being constructed.
        /// The pointer returned here stays valid only until the context is disposed.
        /// </summary>
        unsafe public sbyte* marshal_as(string _from_object)
        {
            sbyte* _to_object;
            _clean_up_list.AddLast(new NativeBytePointer(&_to_object, _from_object));
            return _to_object;
        }

        internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();
        public class CleanUpMarker
        {
            public CleanUpMarker()
            {
            }
        }
    }

    /// <summary>
    /// Holds one zero-terminated UTF-8 copy of a managed string in native memory.
    /// </summary>
    internal class NativeBytePointer : context_node_base, System.IDisposable
    {
        unsafe public NativeBytePointer(sbyte** _to_object, string _from_object)
        {
            // Allocating one byte past the UTF-8 length, zeroed, keeps the terminator in place:
            // "abc" needs 3 bytes, gets 4, and GetBytes fills only the first 3. An empty string
            // gets a single zero byte.
            int byteCount = System.Text.Encoding.UTF8.GetByteCount(_from_object);
            _ptr = (sbyte*)System.Runtime.InteropServices.NativeMemory.AllocZeroed((nuint)byteCount + 1);
            System.Text.Encoding.UTF8.GetBytes(_from_object, new System.Span<byte>(_ptr, byteCount));
            *_to_object = _ptr;
        }

        void MyDestructor()
        {
            NativeDestructor();
        }

        unsafe private void NativeDestructor()
        {
            if (_ptr != null)
            {
                Module1.free((void*)_ptr);
            }
        }

        /// <summary>
        /// Both branches end in NativeDestructor, which frees _ptr when it is non-null.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.MyDestructor();
            }
            else
            {
                this.NativeDestructor();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        unsafe sbyte* _ptr;
    }

    /// <summary>
    /// Holds a null-terminated UTF-16 copy from Marshal.StringToHGlobalUni. A null string yields
    /// IntPtr.Zero, and the destructor then frees nothing.
    /// </summary>
    internal class UnicodeStringMarshaler : context_node_base, System.IDisposable
    {
        unsafe public UnicodeStringMarshaler(char** _to_object, string _from_object)
        {
            System.IntPtr p = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
            _ip = p;
            *_to_object = (char*)_ip.ToPointer();
        }

        void MyDestructor()
        {
            NativeDestructor();
        }

        void NativeDestructor()
        {
            if (_ip != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.MyDestructor();
            }
            else
            {
                this.NativeDestructor();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        System.IntPtr _ip;
    }

    internal class NoContextNode : context_node_base
    {
        public NoContextNode()
        {
        }
        public static bool _Needs_Context = false;
    }
}
