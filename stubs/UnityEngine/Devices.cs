// Stand-in for Unity's devices and scene components: Input with touches, an orthographic Camera,
// Light, ParticleSystem (plays 1 s), AudioSource and Animator (one log line a call) and a
// MeshRenderer whose bounds are a unit mesh scaled by the object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        internal static Vector2[] touchPositions = new Vector2[0];

        public static int touchCount { get { return touchPositions.Length; } }

        public static Touch[] touches
        {
            get { return Array.ConvertAll(touchPositions, p => new Touch { position = p }); }
        }

        /// <summary>One touch counts as mouse button 0 at its position, as on a phone.</summary>
        public static bool GetMouseButton(int button) { return button == 0 && touchPositions.Length > 0; }

        public static Vector3 mousePosition { get { return touchPositions.Length > 0 ? (Vector3)touchPositions[0] : Vector3.zero; } }

        public static bool GetButton(string buttonName) { return buttonName == "Fire1" && GetMouseButton(0); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;

        /// <summary>
        /// Falls back to any active camera when no object is tagged MainCamera. Unity's Camera.main
        /// returns null in that case.
        /// </summary>
        public static Camera main
        {
            get
            {
                GameObject tagged = GameObject.FindWithTag("MainCamera");
                if (tagged != null) return tagged.GetComponent<Camera>();
                foreach (GameObject go in Scene.AllObjects())
                {
                    Camera camera = go.components.Find(c => c is Camera) as Camera;
                    if (camera != null && go.activeInHierarchy) return camera;
                }
                return null;
            }
        }

        /// <summary>
        /// Every camera here acts as orthographic and unrotated, unlike Unity, whose cameras
        /// default to perspective. The screen height spans 2 × orthographicSize units, so with a
        /// size of 5 and a 1000-pixel height, 100 pixels make one unit.
        /// </summary>
        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(Screen.width / 2f + offset.x * PixelsPerUnit, Screen.height / 2f + offset.y * PixelsPerUnit, offset.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - Screen.width / 2f) / PixelsPerUnit, eye.y + (position.y - Screen.height / 2f) / PixelsPerUnit, eye.z + position.z);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class ParticleSystem : Component
    {
        float playStart;

        internal override void Attached() { playStart = Time.time; }

        public void Play() { playStart = Time.time; }

        public void Clear() { }

        /// <summary>Each play lasts one second.</summary>
        public bool isStopped { get { return Time.time - playStart >= 1f; } }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// This logs the source's name, ignores the clip and plays no sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { Debug.Log("AudioSource.PlayOneShot " + name); }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { Debug.Log("Animator.Play " + name + " " + stateName); }
    }

    public class Renderer : Component
    {
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public enum ForceMode2D { Force, Impulse }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public PhysicsMaterial2D sharedMaterial;

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        /// <summary>
        /// Velocity changes at once, not at the next physics step as in Unity. A mass of zero or
        /// less counts as 1.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            float m = mass > 0 ? mass : 1;
            velocity += mode == ForceMode2D.Impulse ? force / m : force / m * Time.fixedDeltaTime;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float normalImpulse;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Transform transform;
        public ContactPoint2D[] contacts;
        public Vector2 relativeVelocity;

        public ContactPoint2D GetContact(int index) { return contacts[index]; }
    }

    /// <summary>A plain stand-in, not an engine: damped motion and bouncing circles.</summary>
    internal static class Physics2D
    {
        internal static readonly HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (GameObject go in new List<GameObject>(Scene.AllObjects()))
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T t && !c.destroyed && !(c is Behaviour b && !b.enabled)) yield return t;
                }
            }
        }

        static Rigidbody2D BodyOf(Component c) { return c.gameObject.components.Find(x => x is Rigidbody2D && !x.destroyed) as Rigidbody2D; }

        /// <summary>
        /// No gravity is applied, and only circle colliders meet. Unity's default 2D gravity pulls
        /// bodies down at 9.81 units per second squared.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Live<Rigidbody2D>())
            {
                body.velocity = body.velocity * (1f / (1f + body.drag * dt));
                Vector3 p = body.transform.position;
                body.transform.position = new Vector3(p.x + body.velocity.x * dt, p.y + body.velocity.y * dt, p.z);
            }

            List<CircleCollider2D> circles = new List<CircleCollider2D>(Live<CircleCollider2D>());
            for (int i = 0; i < circles.Count; i++)
            {
                for (int j = i + 1; j < circles.Count; j++) Collide(circles[i], circles[j]);
            }
        }

        static float Radius(CircleCollider2D c)
        {
            Vector3 s = c.transform.lossyScale;
            return c.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }

        static void Collide(CircleCollider2D a, CircleCollider2D b)
        {
            if (a.destroyed || b.destroyed) return;
            Rigidbody2D bodyA = BodyOf(a), bodyB = BodyOf(b);
            if (bodyA == null && bodyB == null) return;
            Vector2 posA = a.transform.position, posB = b.transform.position;
            float distance = Vector2.Distance(posA, posB);
            float overlap = Radius(a) + Radius(b) - distance;
            var key = (a, b);
            if (overlap <= 0) { contacts.Remove(key); return; }
            // Only the first step of an overlap sends a message. Unlike Unity, no Stay or Exit
            // messages are sent.
            bool first = contacts.Add(key);

            if (a.isTrigger || b.isTrigger)
            {
                if (!first) return;
                Scene.SendMessage(a.gameObject, "OnTriggerEnter2D", new object[] { b }, false);
                Scene.SendMessage(b.gameObject, "OnTriggerEnter2D", new object[] { a }, false);
                return;
            }

            Vector2 normal = distance > 1e-5f ? (posB - posA) / distance : new Vector2(1, 0);
            Vector2 velA = bodyA != null ? bodyA.velocity : Vector2.zero;
            Vector2 velB = bodyB != null ? bodyB.velocity : Vector2.zero;
            float invA = bodyA != null && bodyA.mass > 0 ? 1f / bodyA.mass : 0;
            float invB = bodyB != null && bodyB.mass > 0 ? 1f / bodyB.mass : 0;
            float approach = Dot(velB - velA, normal);
            float impulse = 0;
            if (approach < 0)
            {
                float restitution = Math.Max(Bounciness(bodyA), Bounciness(bodyB));
                impulse = -(1 + restitution) * approach / (invA + invB);
                if (bodyA != null) bodyA.velocity = velA - normal * (impulse * invA);
                if (bodyB != null) bodyB.velocity = velB + normal * (impulse * invB);
            }
            // Pushed apart in proportion to the inverse masses.
            Vector2 correction = normal * (overlap / (invA + invB));
            if (bodyA != null) Move(a.transform, correction * -invA);
            if (bodyB != null) Move(b.transform, correction * invB);

            if (!first) return;
            Vector2 point = posA + normal * Radius(a);
            Send(a.gameObject, b.gameObject, velB - velA, normal, point, impulse);
            Send(b.gameObject, a.gameObject, velA - velB, -normal, point, impulse);
        }

        static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

        static float Bounciness(Rigidbody2D body) { return body != null && body.sharedMaterial != null ? body.sharedMaterial.bounciness : 0; }

        static void Move(Transform t, Vector2 by)
        {
            Vector3 p = t.position;
            t.position = new Vector3(p.x + by.x, p.y + by.y, p.z);
        }

        static void Send(GameObject self, GameObject other, Vector2 relative, Vector2 normal, Vector2 point, float impulse)
        {
            if (self.destroyed || other.destroyed) return;
            Collision2D collision = new Collision2D
            {
                gameObject = other,
                transform = other.transform,
                relativeVelocity = relative,
                contacts = new[] { new ContactPoint2D { point = point, normal = normal, normalImpulse = impulse } }
            };
            Scene.SendMessage(self, "OnCollisionEnter2D", new object[] { collision }, false);
        }
    }
}
