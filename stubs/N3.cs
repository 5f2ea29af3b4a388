// Stand-in for the native N3 engine's types: plain unmanaged structs holding just the state that
// the stand-in engine functions in Module1.N3.cs read and write.
namespace N3
{
    internal unsafe struct Transform
    {
        public fixed float myPosition[3];
        public fixed float myRotation[3];
    }

    internal struct ColladaMeshFactory
    {
    }

    internal struct Animation
    {
        public std.NativeString myName;
        public int myFrameCount;
    }

    internal unsafe struct SkinnedOffset
    {
        public fixed float myPos[3];
        public fixed float myRot[3];
    }

    internal unsafe struct ModelNode
    {
        public int myVertexCount;
        public SkinnedOffset* myOffsets;
        public int myAnimationCount;
        public Animation* myAnimations;
        public std.NativeString myRenderState;
    }

    internal struct Model
    {
        public int myByteCount;
    }

    internal unsafe struct Instance
    {
        public Transform myTransform;
        public ModelNode* myModelNode;
        public Model* myModel;
        public int myActiveAnimation;
        public float myTime;
    }

    internal unsafe struct Light
    {
        public fixed float myColor[3];
        public float myIntensity;
    }

    internal unsafe struct LightInstance
    {
        public Transform myTransform;
        public Light* myLight;
    }

    internal struct Camera
    {
    }

    internal unsafe struct CameraInstance
    {
        public Transform myTransform;
        public Camera* myCamera;
    }

    internal unsafe struct RenderContext
    {
        public int myFrameCount;
        public CameraInstance* myCamera;
        public LightInstance* myLight;
        public std.NativeVector myDrawing;
        public std.NativeVector myLastFrame;
        public std.NativeString myShader;
    }
}
