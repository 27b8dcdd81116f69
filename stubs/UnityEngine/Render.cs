// A plain stand-in for the Unity engine: materials, renderers, physics and audio. It draws nothing
// and plays no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        public int width, height;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depth)
        {
            return new RenderTexture(width, height, depth);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        // Nothing is drawn, so the shader is not kept.
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            properties = new Dictionary<string, object>(source.properties);
        }

        T Get<T>(string name)
        {
            return properties.TryGetValue(name, out object value) ? (T)value : default(T);
        }

        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetVector(string name, Vector3 value) { properties[name] = value; }
        public Vector3 GetVector(string name) { return Get<Vector3>(name); }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material(Shader.Find("Standard"));

        // Each renderer has a material of its own.
        internal override Component CloneTo(GameObject clone)
        {
            Renderer copy = (Renderer)base.CloneTo(clone);
            copy.material = new Material(material);
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing here; Unity renders source into dest, through mat when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat = null)
        {
        }
    }

    [Flags]
    public enum RigidbodyConstraints { FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32 }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
    }

    public struct RaycastHit
    {
        public Vector2 textureCoord;
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Background" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layers, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames) { mask |= 1 << NameToLayer(layerName); }
            return mask;
        }
    }

    public static class Physics
    {
        // Each collider is the box of its transform's position and scale. A MeshCollider's hit gives
        // the hit point's place across the box in x and y, 0 to 1.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            bool found = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) { continue; }
                Vector3 size = collider.transform.localScale;
                Vector3 min = collider.transform.position - size / 2f;
                // near starts at 0, so a ray that starts inside a box hits it at distance 0, while
                // Unity's raycast does not detect colliders that contain the origin.
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    if (direction[i] == 0f)
                    {
                        if (origin[i] < min[i] || origin[i] > min[i] + size[i]) { far = -1f; }
                        continue;
                    }
                    float a = (min[i] - origin[i]) / direction[i], b = (min[i] + size[i] - origin[i]) / direction[i];
                    near = Mathf.Max(near, Mathf.Min(a, b));
                    far = Mathf.Min(far, Mathf.Max(a, b));
                }
                if (near > far) { continue; }
                maxDistance = near;
                found = true;
                Vector3 point = origin + direction * near;
                hitInfo.textureCoord = collider is MeshCollider ? new Vector2((point.x - min.x) / size.x, (point.y - min.y) / size.y) : new Vector2(0f, 0f);
            }
            return found;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
