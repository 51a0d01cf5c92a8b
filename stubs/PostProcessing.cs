// Stand-in for Unity's post-processing package: the camera behaviour, its profile, and GraphicsUtils.Destroy.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
    }

    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            Object.DestroyImmediate(obj);
        }
    }
}
