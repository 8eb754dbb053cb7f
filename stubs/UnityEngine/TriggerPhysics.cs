// Stands in for the Unity engine: the physics step, reduced to FixedUpdate and the trigger messages
// (OnTriggerEnter, OnTriggerStay, OnTriggerExit). Every collider counts as a trigger; nothing is moved.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class TriggerPhysics
	{
		sealed class Contact
		{
			internal Collider m_a;
			internal Collider m_b;
			internal bool m_seen;
		}

		static readonly List<Contact> s_contacts = new List<Contact>();

		// Once a frame, where the engine's fixed step would run: FixedUpdate, then the contacts' messages.
		internal static void Step()
		{
			SceneState.Broadcast("FixedUpdate");
			List<Collider> colliders = new List<Collider>();
			foreach (Component c in SceneState.ComponentsSnapshot())
			{
				Collider coCollider = c as Collider;
				if (coCollider != null && Takes(coCollider))
				{
					colliders.Add(coCollider);
				}
			}
			foreach (Contact k in s_contacts)
			{
				k.m_seen = false;
			}
			List<KeyValuePair<Contact, string>> messages = new List<KeyValuePair<Contact, string>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					Rigidbody coBodyA = a.attachedRigidbody;
					Rigidbody coBodyB = b.attachedRigidbody;
					if ((coBodyA == null && coBodyB == null) || ReferenceEquals(coBodyA, coBodyB) || !Overlap(a, b))
					{
						continue;
					}
					Contact k = s_contacts.Find(x => (ReferenceEquals(x.m_a, a) && ReferenceEquals(x.m_b, b)) || (ReferenceEquals(x.m_a, b) && ReferenceEquals(x.m_b, a)));
					string message = "OnTriggerStay";
					if (k == null)
					{
						k = new Contact { m_a = a, m_b = b };
						s_contacts.Add(k);
						message = "OnTriggerEnter";
					}
					k.m_seen = true;
					messages.Add(new KeyValuePair<Contact, string>(k, message));
				}
			}
			foreach (Contact k in s_contacts.ToArray())
			{
				if (!k.m_seen)
				{
					s_contacts.Remove(k);
					// A collider destroyed, deactivated or disabled while inside the other leaves without an exit message, as on the engine.
					if (Takes(k.m_a) && Takes(k.m_b))
					{
						messages.Add(new KeyValuePair<Contact, string>(k, "OnTriggerExit"));
					}
				}
			}
			foreach (KeyValuePair<Contact, string> m in messages)
			{
				Send(m.Key.m_a, m.Key.m_b, m.Value);
				Send(m.Key.m_b, m.Key.m_a, m.Value);
			}
		}

		internal static void Reset()
		{
			s_contacts.Clear();
		}

		// An enabled collider of an active object, whose body (if any) detects collisions.
		static bool Takes(Collider c)
		{
			if (c.m_destroyed || !c.enabled || !c.gameObject.activeInHierarchy)
			{
				return false;
			}
			Rigidbody coBody = c.attachedRigidbody;
			return coBody == null || coBody.detectCollisions;
		}

		// The message goes to the scripts of the collider's object (enabled or not, as the engine does), and to those
		// of its Rigidbody's object when the body sits on a parent.
		static void Send(Collider self, Collider other, string message)
		{
			if (self.m_destroyed)
			{
				return;
			}
			GameObject go = self.gameObject;
			Messages.SendToObject(go, message, other);
			Rigidbody coBody = self.attachedRigidbody;
			if (coBody != null && !ReferenceEquals(coBody.gameObject, go))
			{
				Messages.SendToObject(coBody.gameObject, message, other);
			}
		}

		// Spheres exactly, a sphere against a box as the turned box, two boxes by their world boxes.
		static bool Overlap(Collider a, Collider b)
		{
			Bounds ba = a.bounds;
			Bounds bb = b.bounds;
			Vector3 vMinA = ba.min, vMaxA = ba.max, vMinB = bb.min, vMaxB = bb.max;
			if (vMinA.x > vMaxB.x || vMinB.x > vMaxA.x || vMinA.y > vMaxB.y || vMinB.y > vMaxA.y || vMinA.z > vMaxB.z || vMinB.z > vMaxA.z)
			{
				return false;
			}
			SphereCollider sa = a as SphereCollider;
			SphereCollider sb = b as SphereCollider;
			if (sa != null && sb != null)
			{
				float fRadii = ba.extents.x + bb.extents.x;
				return (ba.center - bb.center).sqrMagnitude <= fRadii * fRadii;
			}
			if (sa != null && b is BoxCollider)
			{
				return SphereInBox(ba, (BoxCollider)b);
			}
			if (sb != null && a is BoxCollider)
			{
				return SphereInBox(bb, (BoxCollider)a);
			}
			return true;
		}

		// The box's point nearest to the sphere's center, found along the box's own (turned, scaled) axes.
		static bool SphereInBox(Bounds sphere, BoxCollider box)
		{
			Matrix4x4 mLocalToWorld = box.transform.localToWorldMatrix;
			Vector3 vBoxCenter = mLocalToWorld.MultiplyPoint3x4(box.center);
			Vector3 vToSphere = sphere.center - vBoxCenter;
			Vector3 vNearest = vBoxCenter;
			for (int i = 0; i < 3; i++)
			{
				Vector3 vAxis = Vector3.zero;
				vAxis[i] = Math.Abs(box.size[i]) * 0.5f;
				vAxis = mLocalToWorld.MultiplyVector(vAxis);
				float fHalf = vAxis.magnitude;
				if (fHalf > 1e-12f)
				{
					Vector3 vUnit = vAxis / fHalf;
					vNearest += vUnit * Mathf.Clamp(Vector3.Dot(vToSphere, vUnit), -fHalf, fHalf);
				}
			}
			float fRadius = sphere.extents.x;
			return (sphere.center - vNearest).sqrMagnitude <= fRadius * fRadius;
		}
	}
}
