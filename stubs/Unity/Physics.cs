/*
 * Stand-in for Unity's physics types. Bodies, colliders and materials keep the values set on them
 * and simulate nothing (a force only changes a body's velocity); queries answer as an empty world
 * does (a raycast hits nothing). Collisions
 * and triggers reach the game only when the host delivers them (OnCollisionEnter2D and friends),
 * building the Collision2D or Collision it passes.
 */
using System;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness { get; set; }

        public float friction { get; set; } = 0.4f;
    }

    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;

        public float drag { get; set; }

        public float mass { get; set; } = 1f;

        public Vector2 velocity { get; set; }

        public Vector2 centerOfMass { get; set; }

        public bool isKinematic { get; set; }

        public bool simulated { get; set; } = true;

        public PhysicsMaterial2D sharedMaterial { get; set; }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>Nothing moves the body, but a push changes its velocity: a force over one physics step,
        /// an impulse at once.</summary>
        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic)
                return;
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }

        /// <summary>As AddForce; the body does not turn.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            AddForce(force);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public bool isTrigger { get; set; }
    }

    public class CircleCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public PhysicMaterial material { get; set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    /// <summary>What the host passes with OnCollisionEnter2D: the other object's collider and the speed between the two.</summary>
    public class Collision2D
    {
        public Collision2D(Collider2D collider, Vector2 relativeVelocity)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint2D { point = collider.transform.position } };
        }

        public Collider2D collider { get; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Vector2 relativeVelocity { get; }

        public ContactPoint2D[] contacts { get; }
    }

    /// <summary>What the host passes with OnCollisionEnter: the other object's collider and the speed between the two.</summary>
    public class Collision
    {
        public Collision(Collider collider, Vector3 relativeVelocity)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Vector3 relativeVelocity { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>Nothing is simulated, so a ray hits nothing.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return new RaycastHit2D();
        }
    }
}
