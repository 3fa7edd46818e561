// Stand-in for the engine's physics step (not public in the engine): Rigidbody motion and trigger messages after each FixedUpdate, by plain distance tests.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each step (after FixedUpdate, while time runs) moves the Rigidbodies by their velocity, but
    /// not those an enabled NavMeshAgent drives: with no ground here to hold them up, the agent keeps
    /// the place, as it does on the engine's ground. Then it sends the trigger messages. Two colliders
    /// touch when the distance between their world centres is below the sum of their radii (a
    /// sphere's radius, half a box's largest side, scaled by the largest axis of the object's world
    /// scale): plain and rough, with no real shapes. A pair in which at least one collider is a
    /// trigger gets OnTriggerEnter(Collider other) when it starts touching, OnTriggerStay each step
    /// after, and OnTriggerExit when it stops, also when one of the two is disabled or deactivated;
    /// as in the engine, a destroyed one sends and gets none. Each message goes to every component of
    /// both objects (those still active) that has it.
    /// </summary>
    internal static class PhysicsStep
    {
        private sealed class Contact
        {
            public Collider first;
            public Collider second;
        }

        private static bool hooked;

        /// <summary>The pairs touching after the last step, by their two instance ids (lower first).</summary>
        private static Dictionary<(int, int), Contact> touching = new Dictionary<(int, int), Contact>();

        internal static void Hook()
        {
            if (!hooked)
            {
                hooked = true;
                PlayerLoop.AfterFixedUpdate += Step;
            }
        }

        /// <summary>The colliders that take part now, in the order their objects came to be.</summary>
        internal static List<Collider> LiveColliders()
        {
            List<Collider> live = new List<Collider>();
            foreach (Object found in Lifecycle.FindActiveObjects(typeof(Collider)))
            {
                Collider collider = (Collider)found;
                if (collider.IsLive)
                {
                    live.Add(collider);
                }
            }
            return live;
        }

        private static void Step()
        {
            foreach (Object found in Lifecycle.FindActiveObjects(typeof(Rigidbody)))
            {
                Rigidbody body = (Rigidbody)found;
                AI.NavMeshAgent agent = body.GetComponent<AI.NavMeshAgent>();
                body.Step(agent == null || !agent.enabled ? Time.deltaTime : 0f);
            }
            SendTriggers();
        }

        private static void SendTriggers()
        {
            List<Collider> live = LiveColliders();
            Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider a = live[i];
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider b = live[j];
                    if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.gameObject, b.gameObject) && a.Touches(b.WorldCenter, b.WorldRadius))
                    {
                        now[Key(a, b)] = new Contact { first = a, second = b };
                    }
                }
            }

            Dictionary<(int, int), Contact> before = touching;
            touching = now;
            foreach (KeyValuePair<(int, int), Contact> pair in before)
            {
                if (!now.ContainsKey(pair.Key) && !pair.Value.first.isDestroyed && !pair.Value.second.isDestroyed)
                {
                    Send(pair.Value, "OnTriggerExit");
                }
            }
            foreach (KeyValuePair<(int, int), Contact> pair in now)
            {
                Send(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            }
        }

        private static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetHashCode();
            int y = b.GetHashCode();
            return x < y ? (x, y) : (y, x);
        }

        private static void Send(Contact contact, string message)
        {
            SendTo(contact.first, contact.second, message);
            SendTo(contact.second, contact.first, message);
        }

        /// <summary>The message, with the other collider, to the components of the collider's object while it is active and not destroyed.</summary>
        private static void SendTo(Collider self, Collider other, string message)
        {
            GameObject owner = self.gameObject;
            if (owner == null || !owner.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in owner.components.ToArray())
            {
                if (!component.isDestroyed && owner.activeInHierarchy)
                {
                    Lifecycle.Send(component, message, other);
                }
            }
        }
    }
}
