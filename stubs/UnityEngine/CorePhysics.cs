// Stand-in for the Unity engine: 2D physics — colliders, rigidbodies moved by velocity and stopped by solid colliders, trigger messages, point and circle queries, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = new string[32];

		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[5] = "UI";
			s_Names[8] = "Enemy";
			s_Names[9] = "Bullet";
			s_Names[10] = "EnemyBullet";
		}

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_Names.Length; i++)
			{
				if (s_Names[i] != null && s_Names[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}

	public enum ForceMode2D
	{
		Force = 0,
		Impulse = 1
	}

	public sealed class Rigidbody2D : Component
	{
		internal Vector2 m_Force;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool simulated { get; set; } = true;
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }

		public void AddForce(Vector2 force)
		{
			AddForce(force, ForceMode2D.Force);
		}

		// A force acts over the next fixed step; an impulse changes the velocity at once.
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse)
			{
				velocity += force / Math.Max(mass, 0.0001f);
			}
			else
			{
				m_Force += force;
			}
		}
	}

	// Shapes ignore rotation; scale counts with its absolute value.
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		// The nearest Rigidbody2D on this object or a parent.
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				GameObject go = gameObject;
				return go == null ? null : go.GetComponentInParent<Rigidbody2D>(true);
			}
		}

		public bool OverlapPoint(Vector2 point)
		{
			return Physics2D.Takes(this) && GetShape().Contains(point);
		}

		internal virtual Shape GetShape()
		{
			return Shape.Box(Center(), new Vector2(0.5f, 0.5f), transform.lossyScale);
		}

		internal Vector2 Center()
		{
			Vector3 p = transform.position;
			Vector3 s = transform.lossyScale;
			Vector2 o = offset;
			return new Vector2(p.x + o.x * s.x, p.y + o.y * s.y);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		internal override Shape GetShape()
		{
			return Shape.Box(Center(), size * 0.5f, transform.lossyScale);
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override Shape GetShape()
		{
			Vector3 s = transform.lossyScale;
			return Shape.Circle(Center(), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
		}
	}

	internal struct Shape
	{
		internal bool m_IsCircle;
		internal Vector2 m_Center;
		internal Vector2 m_Half;
		internal float m_Radius;

		internal static Shape Box(Vector2 center, Vector2 half, Vector3 scale)
		{
			Shape s = new Shape();
			s.m_Center = center;
			s.m_Half = new Vector2(Math.Abs(half.x * scale.x), Math.Abs(half.y * scale.y));
			return s;
		}

		internal static Shape Circle(Vector2 center, float radius)
		{
			Shape s = new Shape();
			s.m_IsCircle = true;
			s.m_Center = center;
			s.m_Radius = Math.Abs(radius);
			return s;
		}

		internal bool Contains(Vector2 p)
		{
			if (m_IsCircle)
			{
				float dx = p.x - m_Center.x, dy = p.y - m_Center.y;
				return dx * dx + dy * dy <= m_Radius * m_Radius;
			}
			return Math.Abs(p.x - m_Center.x) <= m_Half.x && Math.Abs(p.y - m_Center.y) <= m_Half.y;
		}

		internal bool Overlaps(Shape o)
		{
			if (m_IsCircle && o.m_IsCircle)
			{
				float dx = o.m_Center.x - m_Center.x, dy = o.m_Center.y - m_Center.y;
				float r = m_Radius + o.m_Radius;
				return dx * dx + dy * dy <= r * r;
			}
			if (!m_IsCircle && !o.m_IsCircle)
			{
				return Math.Abs(o.m_Center.x - m_Center.x) <= m_Half.x + o.m_Half.x
					&& Math.Abs(o.m_Center.y - m_Center.y) <= m_Half.y + o.m_Half.y;
			}
			Shape box = m_IsCircle ? o : this;
			Shape circle = m_IsCircle ? this : o;
			return box.CircleOverlaps(circle.m_Center, circle.m_Radius);
		}

		internal bool CircleOverlaps(Vector2 center, float radius)
		{
			if (m_IsCircle)
			{
				float dx = center.x - m_Center.x, dy = center.y - m_Center.y;
				float r = m_Radius + radius;
				return dx * dx + dy * dy <= r * r;
			}
			float cx = Math.Max(m_Center.x - m_Half.x, Math.Min(center.x, m_Center.x + m_Half.x));
			float cy = Math.Max(m_Center.y - m_Half.y, Math.Min(center.y, m_Center.y + m_Half.y));
			float ex = center.x - cx, ey = center.y - cy;
			return ex * ex + ey * ey <= radius * radius;
		}
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		sealed class Contact
		{
			internal Collider2D m_A;
			internal Collider2D m_B;
		}

		static readonly Dictionary<long, Contact> s_Touching = new Dictionary<long, Contact>();

		// The project's layer collision matrix: bit b of s_Ignored[a] set when layers a and b never meet.
		static readonly int[] s_Ignored = new int[32];

		// A pair that becomes ignored while touching exits at the next step.
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
			{
				throw new ArgumentOutOfRangeException(layer1 < 0 || layer1 > 31 ? "layer1" : "layer2", "Layer numbers must be between 0 and 31.");
			}
			if (ignore)
			{
				s_Ignored[layer1] |= 1 << layer2;
				s_Ignored[layer2] |= 1 << layer1;
			}
			else
			{
				s_Ignored[layer1] &= ~(1 << layer2);
				s_Ignored[layer2] &= ~(1 << layer1);
			}
		}

		// A collider takes part when it is enabled on an active object and its rigidbody, if any, is simulated.
		internal static bool Takes(Collider2D c)
		{
			if (c.m_Destroyed || !c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy)
			{
				return false;
			}
			Rigidbody2D rb = c.attachedRigidbody;
			return rb == null || rb.simulated;
		}

		public static Collider2D OverlapPoint(Vector2 point)
		{
			return OverlapPoint(point, DefaultRaycastLayers);
		}

		// Of several colliders at the point, the one with the lowest z.
		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			Collider2D best = null;
			float bestZ = float.MaxValue;
			foreach (Collider2D c in EngineCore.s_Colliders)
			{
				if (!Takes(c) || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				if (c.GetShape().Contains(point))
				{
					float z = c.transform.position.z;
					if (best == null || z < bestZ)
					{
						best = c;
						bestZ = z;
					}
				}
			}
			return best;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			return OverlapCircleAll(point, radius, DefaultRaycastLayers);
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in EngineCore.s_Colliders)
			{
				if (!Takes(c) || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				if (c.GetShape().CircleOverlaps(point, radius))
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		// One fixed step: bodies move by their velocity (one that would come into a solid collider stays), then trigger pairs that began or ended get their messages.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D rb in EngineCore.s_Bodies.ToArray())
			{
				if (rb.m_Destroyed || !rb.simulated || !rb.gameObject.activeInHierarchy)
				{
					continue;
				}
				// A kinematic body here neither moves nor turns, and its pending force is dropped;
				// in Unity a kinematic Rigidbody2D still moves by its velocity and
				// angularVelocity, ignoring only forces and gravity.
				if (rb.isKinematic)
				{
					rb.m_Force = Vector2.zero;
					continue;
				}
				float mass = Math.Max(rb.mass, 0.0001f);
				Vector2 v = rb.velocity + (gravity * rb.gravityScale + rb.m_Force / mass) * dt;
				if (rb.drag > 0f)
				{
					v = v * (1f / (1f + dt * rb.drag));
				}
				rb.m_Force = Vector2.zero;
				rb.velocity = v;
				Transform t = rb.transform;
				Vector3 p = t.position;
				t.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
				// A move that ends in a solid collider is undone whole and the velocity set to
				// zero, so the body neither slides along nor bounces and never pushes the other
				// body; Unity instead resolves the contact, separating the colliders and letting
				// dynamic bodies push each other.
				if (Blocked(rb))
				{
					t.position = p;
					rb.velocity = Vector2.zero;
				}
				if (rb.angularVelocity != 0f)
				{
					t.Rotate(0f, 0f, rb.angularVelocity * dt, Space.World);
				}
			}
			UpdateTriggers();
		}

		// A solid collider of the body overlaps a solid one of another body or of none: the body stops where it was, resting on it.
		static bool Blocked(Rigidbody2D rb)
		{
			foreach (Collider2D c in EngineCore.s_Colliders)
			{
				if (c.isTrigger || !Takes(c) || (object)c.attachedRigidbody != rb)
				{
					continue;
				}
				foreach (Collider2D o in EngineCore.s_Colliders)
				{
					if (!o.isTrigger && Takes(o) && (object)o.attachedRigidbody != rb && (s_Ignored[c.gameObject.layer] & (1 << o.gameObject.layer)) == 0 && c.GetShape().Overlaps(o.GetShape()))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only OnTriggerEnter2D and OnTriggerExit2D are sent here; Unity also sends
		/// OnTriggerStay2D every step while a trigger pair touches, and OnCollisionEnter2D,
		/// OnCollisionStay2D and OnCollisionExit2D for solid contacts.
		/// </summary>
		static void UpdateTriggers()
		{
			List<Collider2D> live = new List<Collider2D>();
			List<Shape> shapes = new List<Shape>();
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			foreach (Collider2D c in EngineCore.s_Colliders)
			{
				if (Takes(c))
				{
					live.Add(c);
					shapes.Add(c.GetShape());
					bodies.Add(c.attachedRigidbody);
				}
			}
			HashSet<long> now = new HashSet<long>();
			List<Contact> began = new List<Contact>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Rigidbody2D ra = bodies[i], rb = bodies[j];
					if (ra == null && rb == null)
					{
						continue;
					}
					if (ra != null && (object)ra == rb)
					{
						continue;
					}
					if (!live[i].isTrigger && !live[j].isTrigger)
					{
						continue;
					}
					if ((s_Ignored[live[i].gameObject.layer] & (1 << live[j].gameObject.layer)) != 0)
					{
						continue;
					}
					if (!shapes[i].Overlaps(shapes[j]))
					{
						continue;
					}
					long key = Key(live[i], live[j]);
					now.Add(key);
					if (!s_Touching.ContainsKey(key))
					{
						Contact contact = new Contact();
						contact.m_A = live[i];
						contact.m_B = live[j];
						s_Touching[key] = contact;
						began.Add(contact);
					}
				}
			}
			List<Contact> ended = new List<Contact>();
			foreach (KeyValuePair<long, Contact> pair in s_Touching)
			{
				if (!now.Contains(pair.Key))
				{
					ended.Add(pair.Value);
				}
			}
			foreach (Contact contact in ended)
			{
				s_Touching.Remove(Key(contact.m_A, contact.m_B));
				Send("OnTriggerExit2D", contact.m_A, contact.m_B);
				Send("OnTriggerExit2D", contact.m_B, contact.m_A);
			}
			foreach (Contact contact in began)
			{
				Send("OnTriggerEnter2D", contact.m_A, contact.m_B);
				Send("OnTriggerEnter2D", contact.m_B, contact.m_A);
			}
		}

		static long Key(Collider2D a, Collider2D b)
		{
			int x = Math.Min(a.m_InstanceID, b.m_InstanceID);
			int y = Math.Max(a.m_InstanceID, b.m_InstanceID);
			return ((long)x << 32) | (uint)y;
		}

		// To the scripts of the collider's object and of its rigidbody's object, when both are alive and active.
		static void Send(string message, Collider2D self, Collider2D other)
		{
			GameObject go = self.m_GameObject;
			if (go == null || go.m_Destroyed)
			{
				return;
			}
			Rigidbody2D rb = self.m_Destroyed ? null : self.attachedRigidbody;
			if (go.activeInHierarchy)
			{
				Messages.SendToObject(go, message, other, typeof(Collider2D));
			}
			if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
			{
				Messages.SendToObject(rb.gameObject, message, other, typeof(Collider2D));
			}
		}

		internal static void ResetState()
		{
			s_Touching.Clear();
			Array.Clear(s_Ignored, 0, s_Ignored.Length);
			gravity = new Vector2(0f, -9.81f);
		}
	}
}
