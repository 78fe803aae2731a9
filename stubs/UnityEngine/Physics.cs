// A stand-in for the Unity engine, not the engine: a simple rigidbody, box colliders, rays, an
// orthographic camera and the mouse, with only the members that the game calls. Contacts are
// not found here: the host delivers them as Collision messages.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 4,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1, drag, maxAngularVelocity = 7;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;

        // Pushes away from a point upwardsModifier below the explosion, weaker with distance,
        // nothing beyond the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            float distance = (transform.position - explosionPosition).magnitude;
            if (distance > explosionRadius) return;
            Vector3 d = transform.position - explosionPosition + new Vector3(0, upwardsModifier, 0);
            AddForce(d / d.magnitude * explosionForce * (1 - distance / explosionRadius), mode);
        }

        // One frame of motion: frozen position axes stay, drag slows it.
        internal void Move(float dt)
        {
            int c = (int)constraints;
            velocity = new Vector3((c & 2) != 0 ? 0 : velocity.x, (c & 4) != 0 ? 0 : velocity.y, (c & 8) != 0 ? 0 : velocity.z);
            transform.position += velocity * dt;
            velocity *= MathF.Max(0, 1 - drag * dt);
        }
    }

    /// <summary>An axis-aligned box of the given size around its transform.</summary>
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;

        // Hits the box only within maxDistance along the ray.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            float near = 0, far = maxDistance;
            Vector3 low = transform.position - size / 2, high = transform.position + size / 2;
            for (int i = 0; i < 3; i++)
            {
                float t1 = (low[i] - ray.origin[i]) / ray.direction[i], t2 = (high[i] - ray.origin[i]) / ray.direction[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            hitInfo = new RaycastHit { point = ray.origin + ray.direction * near };
            return near <= far;
        }

        internal float Distance(Vector3 p)
        {
            Vector3 low = transform.position - size / 2, high = transform.position + size / 2;
            return (p - new Vector3(Math.Clamp(p.x, low.x, high.x), Math.Clamp(p.y, low.y, high.y), Math.Clamp(p.z, low.z, high.z))).magnitude;
        }
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Distance(position) <= radius).ToArray();
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        readonly ContactPoint contact;
        public Transform transform { get; }

        // Built by the host, which stands for the engine's physics, to deliver one contact.
        public Collision(Transform other, Vector3 point, Vector3 normal)
        {
            transform = other;
            contact = new ContactPoint { point = point, normal = normal };
        }

        public ContactPoint GetContact(int index) => contact;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    /// <summary>An orthographic camera looking along its forward.</summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1920, pixelHeight = 1080;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float unit = orthographicSize * 2 / pixelHeight;
            var offset = new Vector3((pos.x - pixelWidth / 2f) * unit, (pos.y - pixelHeight / 2f) * unit, 0);
            return new Ray(transform.position + transform.rotation * offset, transform.forward);
        }
    }

    public static class Input
    {
        // Set by the host, as the player moves the mouse.
        public static Vector3 mousePosition;
    }
}
