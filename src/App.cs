/*
 * Keeps the native scene behind the wrapper: a Collada model and its instance, an optional sky
 * box, a camera, one light and a list of particle emitters, all held as native pointers. Init
 * allocates the shared objects once, guarded by myFactory, and Destroy frees them and clears
 * myFactory so Init can allocate again. The flag and value setters only store values. Update
 * copies those values into the native transforms and render state each frame. Render then hands
 * the sky box, the model and the particles to the render context, in that order. LoadModel and
 * CreateSkyBox keep their own copy of the path, so ReloadCurrent can read the same file again.
 */
namespace My3DGFXEngineWrapper
{
    public partial class App
    {
        /// <summary>
        /// Calling this again after a successful call allocates nothing and only reports the state;
        /// it returns true only when the factory, camera instance and light instance all exist.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe public bool Init()
        {
            if (myFactory == null)
            {
                myFactory = (N3.ColladaMeshFactory*)Module1.@new(sizeof(N3.ColladaMeshFactory));
                myCamera = (N3.Camera*)Module1.@new(sizeof(N3.Camera));
                myCameraInstance = (N3.CameraInstance*)Module1.@new(sizeof(N3.CameraInstance));
                // Links the camera instance to its camera; the light instance gets its light the
                // same way below.
                myCameraInstance->myCamera = myCamera;
                myLight = (N3.Light*)Module1.@new(sizeof(N3.Light));
                myLightInstance = (N3.LightInstance*)Module1.@new(sizeof(N3.LightInstance));
                myLightInstance->myLight = myLight;
                // Must come after myLight is allocated, because it writes straight into that
                // light; it starts the light as white.
                ApplyLightColor(1.0f, 1.0f, 1.0f);
                // The char pointers from marshal_as belong to the context, so the context is
                // disposed only after both native strings are built from them.
                msclr.interop.marshal_context context = new msclr.interop.marshal_context();
                myRenderAlphaTestString = (std.NativeString*)Module1.@new(sizeof(std.NativeString));
                Module1.ConstructNativeString(myRenderAlphaTestString, context.marshal_as("AlphaTest"));
                myDefaultRenderString = (std.NativeString*)Module1.@new(sizeof(std.NativeString));
                Module1.ConstructNativeString(myDefaultRenderString, context.marshal_as("Default"));
                context.Dispose();
                // These four vectors are parallel: AddParticle pushes to all of them together, so
                // index i in each refers to the same particle.
                myParticleRotations = (ParticleVector*)Module1.@new(sizeof(ParticleVector));
                myParticlePosition = (ParticleVector*)Module1.@new(sizeof(ParticleVector));
                myParticleEmittors = (ParticleEmitterVector*)Module1.@new(sizeof(ParticleEmitterVector));
                myParticleInstances = (ParticleInstanceVector*)Module1.@new(sizeof(ParticleInstanceVector));
                // Becomes the camera's z position in Update, so a new scene views the model from
                // 10 units away.
                myZoomValue = 10.0f;
                myMainLightIntensity = 1.0f;
            }
            return myFactory != null && myCameraInstance != null && myLightInstance != null;
        }

        /// <summary>
        /// Does nothing once myFactory is null, so a second Destroy is harmless.
        /// </summary>
        unsafe public void Destroy()
        {
            if (myFactory != null)
            {
                // Sky box and model go first, while the factory they were loaded with still
                // exists.
                DeleteSkyBox();
                DeleteModel();
                // The loop counts the instances but also indexes the emitters, which holds because
                // AddParticle keeps the two lists the same length.
                for (int i = 0; i < Module1.GetSize(myParticleInstances); i++)
                {
                    Module1.delete(*(N3.Instance**)Module1.GetAt(myParticleInstances, i, sizeof(N3.Instance*)));
                    Module1.DeleteModel(*(N3.Model**)Module1.GetAt(myParticleEmittors, i, sizeof(N3.Model*)), 1u);
                }
                // ReleaseVector frees each vector's item buffer; the vector objects themselves are
                // deleted afterwards.
                Module1.ReleaseVector(myParticleInstances);
                Module1.ReleaseVector(myParticleEmittors);
                ParticleVector.Release(myParticlePosition);
                ParticleVector.Release(myParticleRotations);
                Module1.delete(myParticleInstances);
                Module1.delete(myParticleEmittors);
                Module1.delete(myParticlePosition);
                Module1.delete(myParticleRotations);
                // The path strings exist only after a model or sky box was loaded;
                // DeleteNativeString skips them when they are null.
                DeleteNativeString(myCurrentModelFilePath);
                DeleteNativeString(myCurrentCubeMapFilePath);
                DeleteNativeString(myRenderAlphaTestString);
                DeleteNativeString(myDefaultRenderString);
                Module1.delete(myLightInstance);
                Module1.delete(myLight);
                Module1.delete(myCameraInstance);
                Module1.delete(myCamera);
                Module1.delete(myFactory);
                // Clearing the paths makes a later LoadModel or CreateSkyBox allocate new strings
                // after Init runs again.
                myCurrentModelFilePath = null;
                myCurrentCubeMapFilePath = null;
                myFactory = null;
            }
        }

        /// <summary>
        /// Frees the string's character buffer first and then the string object; a null string is
        /// ignored.
        /// </summary>
        unsafe static void DeleteNativeString(std.NativeString* aString)
        {
            if (aString != null)
            {
                std.NativeString.Release(aString);
                Module1.delete(aString);
            }
        }

        /// <summary>
        /// Every value is written in full each frame, so changes made between frames show up at the
        /// next Update.
        /// </summary>
        unsafe public void Update(float anElapsedTime)
        {
            if (myAutoRotationFlag)
            {
                // The elapsed time is added unscaled to the Y angle: a stored 3.14 with 1.0 passed
                // in becomes 4.14.
                myYRotation = myYRotation + anElapsedTime;
            }
            if (myInstance != null)
            {
                // The instance's rotation is overwritten with the stored angles before the
                // instance advances its own time.
                Module1.SetRotation(&myInstance->myTransform, myXRotation, myYRotation, myZRotation);
                Module1.UpdateInstance(myInstance, anElapsedTime);
            }
            // Strafe, heave and zoom become the camera's x, y and z position; pitch and yaw its x
            // and y rotation, with z rotation fixed at 0.
            Module1.SetPosition(&myCameraInstance->myTransform, myStrafeValue, myHeaveValue, myZoomValue);
            Module1.SetRotation(&myCameraInstance->myTransform, myPitchValue, myYawValue, 0.0f);
            Module1.SetLightIntensity(myLight, myMainLightIntensity);
            // The render state is chosen again each frame, so switching transparency takes effect
            // at the next Update.
            if (myTransparencyFlag)
            {
                Module1.SetRenderState(myModelNode, myRenderAlphaTestString);
            }
            else
            {
                Module1.SetRenderState(myModelNode, myDefaultRenderString);
            }
            // Each particle instance advances by the same elapsed time as the model.
            for (int i = 0; i < Module1.GetSize(myParticleInstances); i++)
            {
                Module1.UpdateInstance(*(N3.Instance**)Module1.GetAt(myParticleInstances, i, sizeof(N3.Instance*)), anElapsedTime);
            }
        }

        /// <summary>
        /// BeginFrame must run first so the context holds this frame's camera and light; the draw
        /// order then fixes each drawable's index in the frame: sky box, model, particles.
        /// </summary>
        unsafe public void Render()
        {
            N3.RenderContext* context = Module1.GetRenderContext();
            Module1.BeginFrame(context, myCameraInstance, myLightInstance);
            if (mySkyBox != null)
            {
                Module1.Draw(context, mySkyBox);
            }
            if (myInstance != null)
            {
                Module1.Draw(context, myInstance);
            }
            for (int i = 0; i < Module1.GetSize(myParticleInstances); i++)
            {
                Module1.Draw(context, *(N3.Instance**)Module1.GetAt(myParticleInstances, i, sizeof(N3.Instance*)));
            }
        }

        /// <summary>
        /// The path string is allocated once and reused, and the caller's text is copied into it,
        /// so the caller keeps ownership of aFilePath.
        /// </summary>
        unsafe public void LoadModel(std.NativeString* aFilePath)
        {
            if (myCurrentModelFilePath == null)
            {
                myCurrentModelFilePath = (std.NativeString*)Module1.@new(sizeof(std.NativeString));
            }
            std.NativeString.CopyFrom(myCurrentModelFilePath, aFilePath);
            ReloadCurrent();
        }

        unsafe public void ReloadCurrent()
        {
            // The old model is deleted first, so a load that fails leaves no model and no instance
            // rather than the previous one.
            DeleteModel();
            if (myCurrentModelFilePath != null)
            {
                myModelNode = Module1.LoadCollada(myFactory, myCurrentModelFilePath);
            }
            // DeleteModel has just cleared myModelNode, so this sees only the result of the new
            // load.
            if (myModelNode != null)
            {
                myInstance = Module1.CreateInstance(myModelNode, null);
            }
        }

        unsafe void DeleteModel()
        {
            // mySkinnedOffset was obtained from the model node, so it is cleared with it;
            // TrySetSkinnedOffset then reports false until InitBones runs again.
            Module1.delete(myInstance);
            Module1.DeleteModelNode(myModelNode);
            myInstance = null;
            myModelNode = null;
            mySkinnedOffset = null;
        }

        unsafe public void CreateSkyBox(std.NativeString* aFilePath)
        {
            // Any earlier sky box is freed first; if the new file does not load, mySkyBox stays
            // null and no sky box is drawn.
            DeleteSkyBox();
            if (myCurrentCubeMapFilePath == null)
            {
                myCurrentCubeMapFilePath = (std.NativeString*)Module1.@new(sizeof(std.NativeString));
            }
            std.NativeString.CopyFrom(myCurrentCubeMapFilePath, aFilePath);
            mySkyBox = Module1.LoadModel(myCurrentCubeMapFilePath);
        }

        unsafe public void AddParticle(std.NativeString* aFilePath)
        {
            // Nothing is added when the file does not load, which keeps all four particle vectors
            // the same length.
            N3.Model* emittor = Module1.LoadModel(aFilePath);
            if (emittor != null)
            {
                N3.Instance* instance = Module1.CreateInstance(null, emittor);
                // A zero vector serves as both the starting position and the starting rotation.
                NativeVector4 origin = new NativeVector4();
                // The address of the local pointer is passed, so the pointer value itself is
                // copied into the vector.
                Module1.PushBack(myParticleEmittors, &emittor, sizeof(N3.Model*));
                Module1.PushBack(myParticleInstances, &instance, sizeof(N3.Instance*));
                Module1.PushBack(myParticlePosition, &origin, sizeof(NativeVector4));
                Module1.PushBack(myParticleRotations, &origin, sizeof(NativeVector4));
            }
        }

        public void SetAutoRotate([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool aRotationFlag)
        {
            myAutoRotationFlag = aRotationFlag;
        }

        public void SetTransparency([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool aFlag)
        {
            myTransparencyFlag = aFlag;
        }

        /// <summary>
        /// Written straight into the light's transform, unlike intensity, which Update applies each
        /// frame.
        /// </summary>
        unsafe public void ApplyLightRotation(float anXRotation, float aYRotation, float aZRotation)
        {
            Module1.SetRotation(&myLightInstance->myTransform, anXRotation, aYRotation, aZRotation);
        }

        unsafe public void ApplyLightColor(float anR, float aG, float aB)
        {
            Module1.SetLightColor(myLight, anR, aG, aB);
        }

        unsafe public int GetNumOfAnimations()
        {
            return Module1.GetAnimationCount(myInstance);
        }

        unsafe public int GetActiveAnimation()
        {
            return Module1.GetActiveAnimation(myInstance);
        }

        unsafe public void SetActiveAnimation(int anIndex)
        {
            Module1.SetActiveAnimation(myInstance, anIndex);
        }

        /// <summary>
        /// Looks up the frame count of whichever animation is currently active.
        /// </summary>
        unsafe public int GetActiveAnimationNrOfFrames()
        {
            return Module1.GetAnimationFrameCount(myInstance, GetActiveAnimation());
        }

        /// <summary>
        /// If GetSkinnedOffset finds no offset for this index, mySkinnedOffset becomes null and
        /// TrySetSkinnedOffset reports false.
        /// </summary>
        unsafe public void InitBones(int aVerticeIndex)
        {
            mySkinnedVerticeIndex = aVerticeIndex;
            mySkinnedOffset = Module1.GetSkinnedOffset(myModelNode, aVerticeIndex);
        }

        unsafe public int GetNumOfVertices()
        {
            return Module1.GetVertexCount(myModelNode);
        }

        /// <summary>
        /// Copies the three position and three rotation components into the chosen vertex's native
        /// offset; with rot {0, 0, 0.5} the offset's third rotation becomes 0.5. Returns false,
        /// writing nothing, when no offset is chosen.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe public bool TrySetSkinnedOffset(SkinnedOffsetStruct aSkinnedOffsetStruct)
        {
            bool result;
            if (mySkinnedOffset != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    Module1.GetPos(mySkinnedOffset)[i] = aSkinnedOffsetStruct.pos[i];
                    Module1.GetRot(mySkinnedOffset)[i] = aSkinnedOffsetStruct.rot[i];
                }
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
