// Stand-in for Unity's built-in components that src/ uses: audio, renderers, the camera and 2D/3D
// physics. Not Unity: physics is not simulated. Contacts come from the host, which sends the
// Enter/Stay/Exit messages; forces only change a body's velocity; a ray hits the 3D collider box
// under a screen point of the orthographic camera.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float widthMultiplier = 1f;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 c = transform.position;
            var origin = new Vector3(c.x + (pos.x - Screen.width / 2f) * UnitsPerPixel, c.y + (pos.y - Screen.height / 2f) * UnitsPerPixel, c.z);
            return new Ray(origin, new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (p.x - c.x) / UnitsPerPixel, Screen.height / 2f + (p.y - c.y) / UnitsPerPixel, p.z - c.z);
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float mass = 1f;
        public Vector2 velocity;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            velocity += force * ((mode == ForceMode2D.Impulse ? 1f : Engine.FrameTime) / mass);
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) { AddForce(force, mode); }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
        public float maxMotorTorque;
    }

    public class WheelJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public JointMotor2D motor;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (a == null || b == null) return;
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        public static bool GetIgnoreCollision(Collider2D a, Collider2D b) { return ignored.Contains((a, b)); }
    }

    /// <summary>A 3D box collider: size is the box's extent in x and y around the object.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 size = Vector3.one;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>The nearest active, enabled box that the ray along z passes through.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            Collider best = null;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled) continue;
                Vector3 p = c.transform.position;
                Vector3 half = Vector3.Scale(c.size, c.transform.lossyScale) / 2f;
                if (System.Math.Abs(ray.origin.x - p.x) > System.Math.Abs(half.x) || System.Math.Abs(ray.origin.y - p.y) > System.Math.Abs(half.y)) continue;
                if (p.z < ray.origin.z) continue;
                if (best == null || p.z < best.transform.position.z) best = c;
            }
            if (best == null) return false;
            hitInfo = new RaycastHit { collider = best, point = new Vector3(ray.origin.x, ray.origin.y, best.transform.position.z) };
            return true;
        }
    }
}
