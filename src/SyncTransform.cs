using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Carries a networked object's position and rotation from the server to the clients.
/// </summary>
public class SyncTransform : NetworkBehaviour
{
	[SyncVar]
	public Vector3 syncPosition;

	[SyncVar]
	public float syncRotation;

	void FixedUpdate()
	{
		if (isServer)
		{
			syncPosition = transform.position;
			syncRotation = transform.rotation.eulerAngles.z;
		}
		else if (isClient)
		{
			transform.position = syncPosition;
			transform.rotation = Quaternion.Euler(0f, 0f, syncRotation);
		}
	}
}
