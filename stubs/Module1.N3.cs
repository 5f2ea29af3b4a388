// Stand-in for the native N3 engine and its renderer: in-process, no window, no drawing. The render
// context counts presented frames and keeps what the last frame drew; the ColladaMeshFactory reads
// a .dae file's mesh positions and animations with System.Xml.
using System.Linq;
using System.Xml.Linq;

internal static unsafe partial class Module1
{
    static N3.RenderContext* ourRenderContext;

    public static N3.RenderContext* GetRenderContext()
    {
        if (ourRenderContext == null)
        {
            ourRenderContext = (N3.RenderContext*)@new(sizeof(N3.RenderContext));
        }
        return ourRenderContext;
    }

    public static void BeginFrame(N3.RenderContext* aContext, N3.CameraInstance* aCamera, N3.LightInstance* aLight)
    {
        aContext->myCamera = aCamera;
        aContext->myLight = aLight;
        ReleaseVector(&aContext->myDrawing);
    }

    public static void Draw(N3.RenderContext* aContext, void* aDrawable)
    {
        PushBack(&aContext->myDrawing, &aDrawable, sizeof(void*));
    }

    public static void Present(N3.RenderContext* aContext)
    {
        ReleaseVector(&aContext->myLastFrame);
        aContext->myLastFrame = aContext->myDrawing;
        aContext->myDrawing = default;
        aContext->myFrameCount = aContext->myFrameCount + 1;
    }

    public static void ShutDown()
    {
        if (ourRenderContext != null)
        {
            ReleaseNativeString(&ourRenderContext->myShader);
            ReleaseVector(&ourRenderContext->myDrawing);
            ReleaseVector(&ourRenderContext->myLastFrame);
        }
    }

    public static void DestroyInstance()
    {
        delete(ourRenderContext);
        ourRenderContext = null;
    }

    public static void CompileShader(std.NativeString* aFilePath, bool aDebugFlag)
    {
        string filePath = ReadNativeString(aFilePath);
        if (System.IO.File.Exists(filePath))
        {
            WriteNativeString(&GetRenderContext()->myShader, System.IO.File.ReadAllText(filePath));
        }
    }

    public static N3.Model* LoadModel(std.NativeString* aFilePath)
    {
        N3.Model* model = null;
        string filePath = ReadNativeString(aFilePath);
        if (System.IO.File.Exists(filePath))
        {
            model = (N3.Model*)@new(sizeof(N3.Model));
            model->myByteCount = System.IO.File.ReadAllBytes(filePath).Length;
        }
        return model;
    }

    public static void DeleteModel(N3.Model* aModel, uint someDeleteFlags)
    {
        delete(aModel);
    }

    public static N3.ModelNode* LoadCollada(N3.ColladaMeshFactory* aFactory, std.NativeString* aFilePath)
    {
        XDocument document;
        try
        {
            document = XDocument.Load(ReadNativeString(aFilePath));
        }
        catch (System.Exception anException) when (anException is System.IO.IOException || anException is System.Xml.XmlException)
        {
            return null;
        }
        XNamespace collada = document.Root.Name.Namespace;
        float[] positions = ReadInput(document, document.Descendants(collada + "vertices").FirstOrDefault(), "POSITION");
        XElement[] animations = document.Descendants(collada + "animation").Where(a => a.Element(collada + "sampler") != null).ToArray();
        N3.ModelNode* modelNode = (N3.ModelNode*)@new(sizeof(N3.ModelNode));
        modelNode->myVertexCount = positions.Length / 3;
        modelNode->myOffsets = (N3.SkinnedOffset*)@new((modelNode->myVertexCount * sizeof(N3.SkinnedOffset)));
        for (int i = 0; i < modelNode->myVertexCount * 3; i++)
        {
            modelNode->myOffsets[i / 3].myPos[i % 3] = positions[i];
        }
        modelNode->myAnimationCount = animations.Length;
        modelNode->myAnimations = (N3.Animation*)@new((animations.Length * sizeof(N3.Animation)));
        for (int i = 0; i < animations.Length; i++)
        {
            WriteNativeString(&modelNode->myAnimations[i].myName, (string)animations[i].Attribute("name") ?? (string)animations[i].Attribute("id"));
            modelNode->myAnimations[i].myFrameCount = ReadInput(document, animations[i].Element(collada + "sampler"), "INPUT").Length;
        }
        return modelNode;
    }

    static float[] ReadInput(XDocument aDocument, XElement anElement, string aSemantic)
    {
        XElement input = anElement?.Elements(aDocument.Root.Name.Namespace + "input").FirstOrDefault(i => (string)i.Attribute("semantic") == aSemantic);
        string sourceId = ((string)input?.Attribute("source") ?? "").TrimStart('#');
        XElement source = aDocument.Descendants().FirstOrDefault(s => (string)s.Attribute("id") == sourceId);
        string values = (string)source?.Descendants(aDocument.Root.Name.Namespace + "float_array").FirstOrDefault() ?? "";
        return values.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    public static void DeleteModelNode(N3.ModelNode* aModelNode)
    {
        if (aModelNode != null)
        {
            for (int i = 0; i < aModelNode->myAnimationCount; i++)
            {
                ReleaseNativeString(&aModelNode->myAnimations[i].myName);
            }
            ReleaseNativeString(&aModelNode->myRenderState);
            delete(aModelNode->myAnimations);
            delete(aModelNode->myOffsets);
            delete(aModelNode);
        }
    }

    public static void CreateALModel(N3.ColladaMeshFactory* aFactory, N3.ModelNode* aModelNode, std.NativeString* aSavePath)
    {
        if (aModelNode != null)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.AppendLine("vertices " + aModelNode->myVertexCount);
            for (int i = 0; i < aModelNode->myAnimationCount; i++)
            {
                text.AppendLine("animation " + ReadNativeString(&aModelNode->myAnimations[i].myName) + " " + aModelNode->myAnimations[i].myFrameCount);
            }
            text.AppendLine("renderstate " + ReadNativeString(&aModelNode->myRenderState));
            System.IO.File.WriteAllText(ReadNativeString(aSavePath), text.ToString());
        }
    }

    public static void SetRenderState(N3.ModelNode* aModelNode, std.NativeString* aRenderState)
    {
        if (aModelNode != null)
        {
            CopyNativeString(&aModelNode->myRenderState, aRenderState);
        }
    }

    public static int GetVertexCount(N3.ModelNode* aModelNode)
    {
        return aModelNode == null ? 0 : aModelNode->myVertexCount;
    }

    public static N3.SkinnedOffset* GetSkinnedOffset(N3.ModelNode* aModelNode, int aVerticeIndex)
    {
        N3.SkinnedOffset* offset = null;
        if (aVerticeIndex >= 0 && aVerticeIndex < GetVertexCount(aModelNode))
        {
            offset = aModelNode->myOffsets + aVerticeIndex;
        }
        return offset;
    }

    public static float* GetPos(N3.SkinnedOffset* anOffset)
    {
        return anOffset->myPos;
    }

    public static float* GetRot(N3.SkinnedOffset* anOffset)
    {
        return anOffset->myRot;
    }

    public static N3.Instance* CreateInstance(N3.ModelNode* aModelNode, N3.Model* aModel)
    {
        N3.Instance* instance = (N3.Instance*)@new(sizeof(N3.Instance));
        instance->myModelNode = aModelNode;
        instance->myModel = aModel;
        return instance;
    }

    public static void UpdateInstance(N3.Instance* anInstance, float anElapsedTime)
    {
        anInstance->myTime = anInstance->myTime + anElapsedTime;
    }

    public static void SetPosition(N3.Transform* aTransform, float anX, float aY, float aZ)
    {
        aTransform->myPosition[0] = anX;
        aTransform->myPosition[1] = aY;
        aTransform->myPosition[2] = aZ;
    }

    public static void SetRotation(N3.Transform* aTransform, float anX, float aY, float aZ)
    {
        aTransform->myRotation[0] = anX;
        aTransform->myRotation[1] = aY;
        aTransform->myRotation[2] = aZ;
    }

    public static void SetLightColor(N3.Light* aLight, float anR, float aG, float aB)
    {
        aLight->myColor[0] = anR;
        aLight->myColor[1] = aG;
        aLight->myColor[2] = aB;
    }

    public static void SetLightIntensity(N3.Light* aLight, float anIntensity)
    {
        aLight->myIntensity = anIntensity;
    }

    public static int GetAnimationCount(N3.Instance* anInstance)
    {
        return anInstance == null ? 0 : anInstance->myModelNode->myAnimationCount;
    }

    public static int GetActiveAnimation(N3.Instance* anInstance)
    {
        return anInstance == null ? -1 : anInstance->myActiveAnimation;
    }

    public static void SetActiveAnimation(N3.Instance* anInstance, int anIndex)
    {
        if (FindAnimation(anInstance, anIndex) != null)
        {
            anInstance->myActiveAnimation = anIndex;
            anInstance->myTime = 0.0f;
        }
    }

    static N3.Animation* FindAnimation(N3.Instance* anInstance, int anIndex)
    {
        N3.Animation* animation = null;
        if (anIndex >= 0 && anIndex < GetAnimationCount(anInstance))
        {
            animation = anInstance->myModelNode->myAnimations + anIndex;
        }
        return animation;
    }

    public static int GetAnimationFrameCount(N3.Instance* anInstance, int anIndex)
    {
        N3.Animation* animation = FindAnimation(anInstance, anIndex);
        return animation == null ? 0 : animation->myFrameCount;
    }

    public static void SetAnimationFrameCount(N3.Instance* anInstance, int anIndex, int aFrameCount)
    {
        N3.Animation* animation = FindAnimation(anInstance, anIndex);
        if (animation != null)
        {
            animation->myFrameCount = aFrameCount;
        }
    }

    public static void GetAnimationName(N3.Instance* anInstance, int anIndex, std.NativeString* aLabel)
    {
        N3.Animation* animation = FindAnimation(anInstance, anIndex);
        if (animation != null)
        {
            CopyNativeString(aLabel, &animation->myName);
        }
    }

    public static void SetAnimationName(N3.Instance* anInstance, int anIndex, std.NativeString* aLabel)
    {
        N3.Animation* animation = FindAnimation(anInstance, anIndex);
        if (animation != null)
        {
            CopyNativeString(&animation->myName, aLabel);
        }
    }
}
