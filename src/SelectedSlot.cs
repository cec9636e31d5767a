using UnityEngine;

/// <summary>
/// Frame drawn over the selected calendar day.
/// </summary>
public class SelectedSlot : MonoBehaviour
{
	public void MoveToPosition(Vector3 position)
	{
		transform.position = position;
	}
}
