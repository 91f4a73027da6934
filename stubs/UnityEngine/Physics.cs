// Stand-in for the Unity engine's physics: each Collider is a flat surface, endless in X and Z, at
// its object's height; a ray goes straight down.
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public static class Physics
	{
		/// <summary>
		/// Hits the highest surface below origin within maxDistance; direction is taken as down and
		/// every layer as in the mask.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Collider hit = Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>()
				.Where(x => x.transform.position.y <= origin.y && origin.y - x.transform.position.y <= maxDistance)
				.OrderByDescending(x => x.transform.position.y).FirstOrDefault();
			if (hit == null)
			{
				return false;
			}
			hitInfo.collider = hit;
			hitInfo.point = new Vector3(origin.x, hit.transform.position.y, origin.z);
			return true;
		}
	}
}
