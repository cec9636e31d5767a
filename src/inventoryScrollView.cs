using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Horizontal scroll view of inventory pages; ScrollTo shows the page with the given index.
/// </summary>
public class inventoryScrollView : MonoBehaviour
{
	// The cars, then the helmets, then the arenas fill the slots page after page; unreleased
	// content is never listed.
	void Start()
	{
		ResourceManager resources = GameManager.Instance.resourceManager;
		List<ContentInfo> content = new List<ContentInfo>(resources.carContentArray);
		content.AddRange(resources.helmetContentArray);
		content.AddRange(resources.levelContentArray);
		content.RemoveAll(info => info.unlockedBy == Utils.UnlockedBy.Unreleased);
		foreach (InventoryPage page in GetComponentsInChildren<InventoryPage>(true))
		{
			int count = Mathf.Min(page.GetComponentsInChildren<InventoryPageSlot>().Length, content.Count);
			page.InitInventoryPage(content.GetRange(0, count));
			content.RemoveRange(0, count);
		}
	}

	public void ScrollTo(int id)
	{
		int pageCount = GetComponentsInChildren<InventoryPage>(true).Length;
		GetComponent<ScrollRect>().horizontalNormalizedPosition = pageCount > 1 ? (float)id / (pageCount - 1) : 0f;
	}
}
