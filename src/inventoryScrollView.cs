using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Horizontal scroll view of inventory pages; ScrollTo shows the page with the given index.
/// </summary>
public class inventoryScrollView : MonoBehaviour
{
	public void ScrollTo(int id)
	{
		int pageCount = GetComponentsInChildren<InventoryPage>(true).Length;
		GetComponent<ScrollRect>().horizontalNormalizedPosition = pageCount > 1 ? (float)id / (pageCount - 1) : 0f;
	}
}
