using UnityEngine;

/// <summary>
/// Camera of the prize machine. It is switched on while the prize machine menu shows; the
/// machine is placed at the camera's resting height.
/// </summary>
public class CameraMover : MonoBehaviour
{
	public float originalCameraHeight;

	public void showCamera()
	{
		GetComponent<Camera>().enabled = true;
	}

	public void hideCamera()
	{
		GetComponent<Camera>().enabled = false;
	}
}
