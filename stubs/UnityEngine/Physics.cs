// Stand-in for Unity's colliders, ray casts, layers and the camera (no physics simulation)
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Transform transform;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// World-space bounds (min, max) of the collider's corners
		internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			min = Vector3.one * float.MaxValue;
			max = Vector3.one * float.MinValue;
			for (int corner = 0; corner < 8; corner++)
			{
				Vector3 local = center + Vector3.Scale(size * 0.5f, new Vector3((corner & 1) * 2 - 1, (corner & 2) - 1, (corner & 4) / 2 - 1));
				Vector3 p = transform.TransformPoint(local);
				for (int i = 0; i < 3; i++)
				{
					min[i] = Math.Min(min[i], p[i]);
					max[i] = Math.Max(max[i], p[i]);
				}
			}
		}

		// Distance along a unit ray to the box's surface; false when the ray misses or starts inside
		internal bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(origin) - center;
			Vector3 d = transform.InverseTransformPoint(origin + direction) - transform.InverseTransformPoint(origin);
			Vector3 half = size * 0.5f;
			float near = float.MinValue, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -half[i] || o[i] > half[i])
						return false;
					continue;
				}
				float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
				if (Math.Min(t1, t2) > near)
				{
					near = Math.Min(t1, t2);
					normal = Vector3.zero;
					normal[i] = d[i] > 0 ? -1f / transform.lossyScale[i] : 1f / transform.lossyScale[i];
				}
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || near < 0)
				return false;
			distance = near;
			normal = (transform.rotation * normal).normalized;
			return true;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		// The nearest box on the layer mask along the ray within maxDistance
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			bool found = false;
			foreach (BoxCollider box in Host.Live<BoxCollider>())
			{
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
					continue;
				if (box.Cast(origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance)
				{
					maxDistance = distance;
					hitInfo = new RaycastHit { point = origin + direction * distance, normal = normal, distance = distance, transform = box.transform, collider = box };
					found = true;
				}
			}
			return found;
		}
	}

	public static class LayerMask
	{
		static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Walkable", "Interactable", "Character" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		/// <summary>
		/// The view size is fixed at 800 by 600 pixels in this stub, whereas Unity reports the
		/// camera's actual pixel size.
		/// </summary>
		public int pixelWidth { get { return 800; } }
		public int pixelHeight { get { return 600; } }

		// The enabled camera tagged MainCamera
		public static Camera main { get { return Host.Live<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

		// Half the view's height at the given depth
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float half = HalfHeight(local.z);
			return new Vector3((local.x / half * pixelHeight + pixelWidth) * 0.5f, (local.y / half + 1f) * pixelHeight * 0.5f, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = (position.x * 2f - pixelWidth) / pixelHeight, ny = position.y * 2f / pixelHeight - 1f;
			Quaternion rot = transform.rotation;
			if (orthographic)
				return new Ray(transform.position + rot * new Vector3(nx * orthographicSize, ny * orthographicSize, 0), rot * Vector3.forward);
			float half = HalfHeight(1f);
			return new Ray(transform.position, rot * new Vector3(nx * half, ny * half, 1f));
		}
	}
}
