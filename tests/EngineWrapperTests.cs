using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace My3DGFXEngineWrapper.Tests
{
    public unsafe class EngineWrapperTests : System.IDisposable
    {
        EngineWrapper myEngine;

        public EngineWrapperTests()
        {
            Assert.True(EngineWrapper.Create());
            myEngine = EngineWrapper.GetInstance();
            myEngine.LoadModel("model.dae");
        }

        public void Dispose()
        {
            EngineWrapper.ShutDown();
        }

        /// <summary>
        /// Update must precede Render so the stored values reach the native objects before the
        /// frame is drawn.
        /// </summary>
        N3.RenderContext* RunFrame(float someMilliseconds)
        {
            myEngine.Update(someMilliseconds);
            myEngine.Render();
            return Module1.GetRenderContext();
        }

        /// <summary>
        /// Reads the pointer at position anIndex in the last presented frame's draw list.
        /// </summary>
        static void* Drawn(N3.RenderContext* aContext, int anIndex)
        {
            return *(void**)Module1.GetAt(&aContext->myLastFrame, anIndex, sizeof(void*));
        }

        static string Text(std.NativeString* aString)
        {
            return new string(Module1.GetNativeStringChars(aString));
        }

        /// <summary>
        /// The file's length becomes the loaded Model's myByteCount: "cube" gives 4 and "sparks"
        /// gives 6.
        /// </summary>
        static string WriteTempFile(string aText)
        {
            string filePath = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(filePath, aText);
            return filePath;
        }

        [Fact]
        public void CreateAfterShutDownStartsAFreshEngine()
        {
            // The first frame after Create counts as 1; after ShutDown and Create the count must
            // start again at 0 with a new instance.
            Assert.Equal(1, RunFrame(16)->myFrameCount);
            EngineWrapper.ShutDown();
            Assert.True(EngineWrapper.Create());
            Assert.NotSame(myEngine, EngineWrapper.GetInstance());
            Assert.Equal(0, Module1.GetRenderContext()->myFrameCount);
        }

        [Fact]
        public void UpdateThenRenderPresentsAFrameOfTheModel()
        {
            N3.RenderContext* context = RunFrame(500);
            Assert.Equal(1, context->myFrameCount);
            Assert.Equal(1, Module1.GetSize(&context->myLastFrame));
            // 500 ms given to the engine must reach the instance as 0.5, so the time is expected
            // in seconds there.
            Assert.Equal(0.5f, ((N3.Instance*)Drawn(context, 0))->myTime, 3);
        }

        [Fact]
        public void RotationReachesTheModelInstance()
        {
            myEngine.SetXRotation(0.5f);
            myEngine.SetYRotation(1.0f);
            myEngine.SetZRotation(-1.0f);
            float* rotation = ((N3.Instance*)Drawn(RunFrame(16), 0))->myTransform.myRotation;
            // The angles are expected scaled by 3.14: 0.5 becomes 1.57 and -1 becomes -3.14.
            Assert.Equal(new float[] { 1.57f, 3.14f, -3.14f }, new float[] { rotation[0], rotation[1], rotation[2] });
            myEngine.SetAutoRotate(true);
            RunFrame(1000);
            // With auto-rotation, 1000 ms adds 1.0 to the Y angle: 3.14 becomes 4.14.
            Assert.Equal(4.14f, rotation[1], 3);
            // Clearing the private flag should make a setter block; the 100 ms wait must time out,
            // and setting the flag again must release it.
            System.Reflection.FieldInfo renderIsDone = typeof(EngineWrapper).GetField("myRenderIsDoneFlag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            renderIsDone.SetValue(myEngine, false);
            System.Threading.Tasks.Task setter = System.Threading.Tasks.Task.Run(() => myEngine.SetXRotation(0.0f));
            Assert.False(setter.Wait(100));
            renderIsDone.SetValue(myEngine, true);
            Assert.True(setter.Wait(1000));
        }

        [Fact]
        public void CameraIsPlacedFromZoomHeaveStrafePitchAndYaw()
        {
            myEngine.PitchCamera(0.25f);
            myEngine.YawCamera(0.5f);
            myEngine.ZoomCamera(7.0f);
            myEngine.HeaveCamera(0.2f);
            myEngine.StrafeCamera(-0.3f);
            N3.Transform* camera = &RunFrame(16)->myCamera->myTransform;
            // Strafe -0.3 and heave 0.2 are expected scaled by 10 to x -3 and y 2; zoom 7 and the
            // angles 0.25 and 0.5 pass through unchanged.
            Assert.Equal(new float[] { -3.0f, 2.0f, 7.0f, 0.25f, 0.5f }, new float[] { camera->myPosition[0], camera->myPosition[1], camera->myPosition[2], camera->myRotation[0], camera->myRotation[1] });
        }

        [Fact]
        public void LightTakesRotationColorAndIntensity()
        {
            myEngine.ApplyLightRotation(0.1f, 0.2f, 0.3f);
            myEngine.ApplyLightColor(1.0f, 0.5f, 0.25f);
            myEngine.ApplyLightIntensity(0.75f);
            N3.LightInstance* light = RunFrame(16)->myLight;
            // Samples one value of each: the light's z rotation, its green component and its
            // intensity.
            Assert.Equal(new float[] { 0.3f, 0.5f, 0.75f }, new float[] { light->myTransform.myRotation[2], light->myLight->myColor[1], light->myLight->myIntensity });
        }

        [Fact]
        public void TransparencySwitchesTheRenderState()
        {
            // The render state is set only by Update, so a frame must run before it reads Default.
            N3.ModelNode* modelNode = ((N3.Instance*)Drawn(RunFrame(16), 0))->myModelNode;
            Assert.Equal("Default", Text(&modelNode->myRenderState));
            myEngine.SetTransparency(true);
            RunFrame(16);
            Assert.Equal("AlphaTest", Text(&modelNode->myRenderState));
        }

        [Fact]
        public void ReloadCurrentLoadsTheFileAgainAndAMissingFileLoadsNothing()
        {
            // Changing the in-memory frame count to 9 must not survive a reload, which reads
            // walk's 4 frames from the file again.
            myEngine.SetActiveAnimationNrOfFrames(9);
            myEngine.ReloadCurrent();
            Assert.Equal(4, myEngine.GetActiveAnimationNrOfFrames());
            // A missing file leaves no instance, so no animations are reported and nothing is
            // drawn.
            myEngine.LoadModel("missing.dae");
            Assert.Equal(0, myEngine.GetNumOfAnimations());
            Assert.Equal(0, Module1.GetSize(&RunFrame(16)->myLastFrame));
        }

        [Fact]
        public void AnimationsComeFromTheFileAndCanBeChosen()
        {
            Assert.Equal(2, myEngine.GetNumOfAnimations());
            Assert.Equal(0, myEngine.GetActiveAnimation());
            myEngine.SetActiveAnimation(1);
            Assert.Equal(2, myEngine.GetActiveAnimationNrOfFrames());
            myEngine.SetActiveAnimationNrOfFrames(12);
            Assert.Equal(12, myEngine.GetActiveAnimationNrOfFrames());
            // Index 5 is out of range for two animations, so the active one must stay 1.
            myEngine.SetActiveAnimation(5);
            Assert.Equal(1, myEngine.GetActiveAnimation());
        }

        [Fact]
        public void SkinnedOffsetOfTheChosenVertex()
        {
            SkinnedOffsetStruct offset = new SkinnedOffsetStruct();
            // Before InitBones no vertex is chosen, so reading fails.
            Assert.False(myEngine.TryGetSkinnedOffset(offset));
            Assert.Equal(3, myEngine.GetNumOfVertices());
            myEngine.InitBones(1);
            Assert.True(myEngine.TryGetSkinnedOffset(offset));
            Assert.Equal(new float[] { 1.0f, 0.0f, 0.0f }, offset.pos);
            offset.rot[2] = 0.5f;
            Assert.True(myEngine.TrySetSkinnedOffset(offset));
            SkinnedOffsetStruct written = new SkinnedOffsetStruct();
            Assert.True(myEngine.TryGetSkinnedOffset(written));
            Assert.Equal(0.5f, written.rot[2]);
            // Index 3 is out of range for three vertices, so reading fails again.
            myEngine.InitBones(3);
            Assert.False(myEngine.TryGetSkinnedOffset(written));
        }

        [Fact]
        public void SettersAndFramesAreIgnoredWhilePaused()
        {
            // While paused, the setter must be ignored and Render must not present a frame.
            myEngine.Pause();
            myEngine.SetXRotation(1.0f);
            myEngine.Render();
            Assert.Equal(0, Module1.GetRenderContext()->myFrameCount);
            myEngine.UnPause();
            Assert.Equal(0.0f, ((N3.Instance*)Drawn(RunFrame(16), 0))->myTransform.myRotation[0]);
        }

        [Fact]
        public void CubeMapIsDrawnUntilDeActivated()
        {
            // Deactivating when no cube map exists must be harmless.
            myEngine.DeActivateCubeMap();
            myEngine.ActivateCubeMap(WriteTempFile("cube"));
            N3.RenderContext* context = RunFrame(16);
            // The sky box is drawn first, so index 0 holds the 4-byte "cube" model; once
            // deactivated, only the model remains.
            Assert.Equal(4, ((N3.Model*)Drawn(context, 0))->myByteCount);
            myEngine.DeActivateCubeMap();
            Assert.Equal(1, Module1.GetSize(&RunFrame(16)->myLastFrame));
        }

        [Fact]
        public void CreateALModelWritesTheModelWithItsRenderState()
        {
            string savePath = System.IO.Path.GetTempFileName();
            // A frame runs first so Update has set the Default render state that the export
            // writes.
            RunFrame(16);
            myEngine.CreateALModel(savePath);
            Assert.Equal("vertices 3\nanimation walk 4\nanimation wave 2\nrenderstate Default\n", System.IO.File.ReadAllText(savePath));
            myEngine.SetTransparency(true);
            myEngine.CreateALModel(savePath);
            Assert.EndsWith("renderstate AlphaTest\n", System.IO.File.ReadAllText(savePath));
        }

        [Fact]
        public void ActiveAnimationNameCanBeRenamed()
        {
            // The first animation, walk, is active after loading.
            Assert.Equal("walk", myEngine.GetActiveAnimationName());
            myEngine.SetActiveAnimationName("stride");
            Assert.Equal("stride", myEngine.GetActiveAnimationName());
        }

        [Fact]
        public void ParticleEmitterInstanceIsUpdatedAndDrawn()
        {
            myEngine.InitParticleEmittor(WriteTempFile("sparks"));
            // The particle instance is drawn after the model, at index 1, and 250 ms must give it
            // a time of 0.25.
            N3.Instance* particles = (N3.Instance*)Drawn(RunFrame(250), 1);
            Assert.Equal(0.25f, particles->myTime, 3);
            Assert.Equal(6, particles->myModel->myByteCount);
        }

        [Fact]
        public void CompileShaderKeepsTheShaderInTheEngine()
        {
            // The shader file's text must end up in the render context's myShader.
            myEngine.CompileShader(WriteTempFile("float4 main() : COLOR { return 1; }"), true);
            Assert.Equal("float4 main() : COLOR { return 1; }", Text(&Module1.GetRenderContext()->myShader));
        }
    }
}
