// Stand-in for the Unity engine (UnityEngine): materials, renderers, the camera and the skybox.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        // Stand-in only: a material with no properties set.
        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        internal override Object CloneAsset() { return new Material(this); }

        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public float GetFloat(string name)
        {
            float f;
            return floats.TryGetValue(name, out f) ? f : 0f;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Renderer : Component
    {
        private Material[] store = new Material[0];

        public Material material
        {
            // The stored material itself is returned, while Unity's Renderer.material clones a
            // shared material into a copy for this renderer on first use.
            get { return store.Length > 0 ? store[0] : null; }
            set { store = new Material[] { value }; }
        }

        public Material[] materials
        {
            get { return (Material[])store.Clone(); }
            set { store = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                Scene.Compact();
                foreach (GameObject go in Scene.objects)
                {
                    if (!go.destroyed && !go.isAsset && go.CompareTag("MainCamera") && go.activeInHierarchy)
                    {
                        // The camera's own enabled flag is not checked here, unlike Unity, which
                        // returns only an enabled camera tagged MainCamera.
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }
}
