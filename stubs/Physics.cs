// Stand-in for the Unity engine (physics): box raycasts, rigidbodies that move by their velocity, wheel colliders, collisions.
namespace UnityEngine
{
    public enum ForceMode { Acceleration }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude == 0)
                return false;
            Vector3 dir = direction.normalized;
            bool found = false;
            // Only enabled BoxColliders are tested and there is no layer mask or trigger option,
            // whereas Unity's Raycast checks every collider type in the physics scene.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled)
                    continue;
                float t;
                if (HitBox(box, origin, dir, out t) && t <= maxDistance && (!found || t < hitInfo.distance))
                {
                    found = true;
                    hitInfo.collider = box;
                    hitInfo.distance = t;
                    hitInfo.point = origin + dir * t;
                }
            }
            return found;
        }

        // Slab test against the box as an axis-aligned box; a ray starting inside doesn't hit it.
        static bool HitBox(BoxCollider box, Vector3 origin, Vector3 dir, out float t)
        {
            Vector3 centre = box.transform.TransformPoint(box.center);
            Vector3 half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
            float[] o = { origin.x - centre.x, origin.y - centre.y, origin.z - centre.z };
            float[] d = { dir.x, dir.y, dir.z };
            float[] h = { Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z) };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < -h[i] || o[i] > h[i])
                        return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i];
                float t2 = (h[i] - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0)
                return false;
            t = near;
            return true;
        }

        internal static void Simulate(float deltaTime)
        {
            // Each non-kinematic body only drifts by its velocity and turns by its angular
            // velocity; no gravity, drag, forces or collision response act as in Unity's physics
            // step, so velocity changes only when code sets it.
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic)
                    continue;
                Transform t = body.transform;
                t.position += body.velocity * deltaTime;
                float speed = body.angularVelocity.magnitude;
                if (speed > 0)
                    t.rotation = Quaternion.AngleAxis(speed * deltaTime * Mathf.Rad2Deg, body.angularVelocity / speed) * t.rotation;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7;
        public bool isKinematic;
        public Vector3 centerOfMass;

        // ForceMode.Acceleration: the torque changes the angular velocity by torque * deltaTime.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += transform.rotation * torque * Time.deltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity)
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    public struct WheelFrictionCurve
    {
        public float extremumValue;
        public float asymptoteValue;
        public float stiffness;
    }

    public struct WheelHit
    {
        public Vector3 point;
        public float sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumValue = 1, asymptoteValue = 0.5f, stiffness = 1 };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumValue = 1, asymptoteValue = 0.75f, stiffness = 1 };
        public bool isGrounded = true;

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            Rigidbody body = attachedRigidbody;
            hit = new WheelHit();
            // The contact point is fixed one radius below the wheel with no ground cast,
            // sidewaysSlip is the body's velocity along the wheel's right, and the result is just
            // the isGrounded field, where Unity derives all three from a suspension raycast.
            hit.point = transform.position - transform.up * radius;
            hit.sidewaysSlip = body != null ? Vector3.Dot(body.velocity, transform.right) : 0;
            return isGrounded;
        }
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform;

        public Collision(Collider other)
        {
            collider = other;
            transform = other != null ? other.transform : null;
        }
    }
}
