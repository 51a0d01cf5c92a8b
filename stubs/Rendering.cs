// Stand-in for the Unity engine (rendering): shaders the host registers, materials, renderers, cameras, sprites, animators.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Add exists only in this stub: a shader must be registered with it before Find returns
        /// it, where Unity finds the shaders included in the build.
        /// </summary>
        public static Shader Add(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            shaders[name] = shader;
            return shader;
        }

        public static Shader Find(string name)
        {
            Shader shader;
            return shaders.TryGetValue(name, out shader) ? shader : null;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
                ids[name] = id = ids.Count + 1;
            return id;
        }

        internal static void Reset()
        {
            shaders.Clear();
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            shader = source.shader;
            floats = new Dictionary<int, float>(source.floats);
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(int nameID)
        {
            float value;
            return floats.TryGetValue(nameID, out value) ? value : 0;
        }

        public float GetFloat(string name)
        {
            return GetFloat(Shader.PropertyToID(name));
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material[] ownMaterials;

        public Material material
        {
            get { return materials[0]; }
            set
            {
                sharedMaterial = value;
                ownMaterials = new[] { value };
            }
        }

        public Material[] materials
        {
            get
            {
                if (ownMaterials == null)
                    ownMaterials = new[] { sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null) };
                return ownMaterials;
            }
            set
            {
                ownMaterials = value;
                sharedMaterial = value.Length > 0 ? value[0] : null;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1;
        [SerializeField] List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                if (value < positions.Count)
                    positions.RemoveRange(value, positions.Count - value);
                while (positions.Count < value)
                    positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class Camera : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        public float stateLength;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The layer index is ignored and the length is whatever stateLength was set to; no
            // state machine runs, and triggers are only recorded, never consumed as in Unity.
            return new AnimatorStateInfo { length = stateLength };
        }
    }

    public class AnimationCurve
    {
    }

    public class ScriptableObject : Object
    {
    }
}
