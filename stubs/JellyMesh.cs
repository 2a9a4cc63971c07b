// Stand-in for the soft-body jelly plug-in: no soft body, the avatar's own object and Rigidbody are
// its only point, and its collisions are passed on as OnJellyCollision messages.
using UnityEngine;

public class JellyMesh : MonoBehaviour
{
	public class JellyCollision
	{
		public Collision Collision;
	}

	public class ReferencePoint
	{
		GameObject go;

		public ReferencePoint(GameObject go)
		{
			this.go = go;
		}

		public GameObject GameObject
		{
			get { return go; }
		}

		public Rigidbody Body3D
		{
			get { return go.GetComponent<Rigidbody>(); }
		}
	}

	// Properties, not fields: Avatar.OnEnable may read them first, and Instantiate copies fields.
	public ReferencePoint CentralPoint
	{
		get { return new ReferencePoint(gameObject); }
	}

	public ReferencePoint[] ReferencePoints
	{
		get { return new ReferencePoint[] { CentralPoint }; }
	}

	public void AddForce(Vector3 force, bool ignored, ForceMode mode)
	{
		foreach (ReferencePoint p in ReferencePoints)
		{
			p.Body3D.AddForce(force, mode);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		Pass("OnJellyCollisionEnter", collision);
	}

	void OnCollisionStay(Collision collision)
	{
		Pass("OnJellyCollisionStay", collision);
	}

	void OnCollisionExit(Collision collision)
	{
		Pass("OnJellyCollisionExit", collision);
	}

	void Pass(string message, Collision collision)
	{
		JellyCollision c = new JellyCollision();
		c.Collision = collision;
		gameObject.SendMessage(message, c);
	}
}
