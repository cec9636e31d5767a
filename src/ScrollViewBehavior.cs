using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A touch-scrolled list of items built on demand by the subclass; the item at CurrentItem is the
/// selected one and is reported to the listener.
/// </summary>
public abstract class ScrollViewBehavior : TouchArea {
	public interface Listener {
		void ItemSelected(GameObject item, ScrollViewBehavior sender);
	}

	public Listener listener;
	public int itemCount;
	/// <summary>
	/// When false, the arrow buttons do not move the list.
	/// </summary>
	public bool inputControlEnabled = true;
	/// <summary>
	/// The distance between two items; the list runs downwards from the item at index 0.
	/// </summary>
	public float itemSpacing = 100f;

	private int _currentItem;
	private float _scrollPosition;
	private int _touchId;
	private bool _dragging;
	private float _dragStartY;
	private float _dragStartPosition;
	private Dictionary<int, GameObject> _shownItems = new Dictionary<int, GameObject>();

	/// <summary>
	/// Setting it scrolls to the item and reports it to the listener.
	/// </summary>
	public int CurrentItem {
		get {
			return _currentItem;
		}
		set {
			_currentItem = value;
			if (listener != null) {
				GameObject item = ObjectAtIndex(_currentItem, true);
				item.transform.SetParent(transform, false);
				listener.ItemSelected(item, this);
			}
		}
	}

	protected virtual void Start() {
		CreateList();
	}

	public abstract void CreateList();

	public abstract GameObject ObjectAtIndex(int index, bool loadIfNotInCache);

	/// <summary>
	/// Called when an item scrolls out of view.
	/// </summary>
	public abstract void ObjectHidden(GameObject item);

	/// <summary>
	/// Keeps the selection inside the list after itemCount changed.
	/// </summary>
	public void ItemCountChanged() {
		if (_currentItem >= itemCount) {
			_currentItem = Mathf.Max(itemCount - 1, 0);
		}
	}

	/// <summary>
	/// For the arrow buttons.
	/// </summary>
	public void NextItem() {
		if (inputControlEnabled && _currentItem < itemCount - 1) {
			CurrentItem = _currentItem + 1;
		}
	}

	public void PreviousItem() {
		if (inputControlEnabled && _currentItem > 0) {
			CurrentItem = _currentItem - 1;
		}
	}

	public override void TouchBegan(int id, Vector2 position) {
		if (_dragging) {
			return;
		}
		_dragging = true;
		_touchId = id;
		_dragStartY = position.y;
		_dragStartPosition = _scrollPosition;
	}

	public override void TouchMoved(int id, Vector2 position) {
		if (!_dragging || id != _touchId) {
			return;
		}
		_scrollPosition = Mathf.Clamp(_dragStartPosition + position.y - _dragStartY, 0f, Mathf.Max(itemCount - 1, 0) * itemSpacing);

		// The item nearest the middle becomes the current one while dragging.
		int nearest = Mathf.RoundToInt(_scrollPosition / itemSpacing);
		if (nearest != _currentItem) {
			CurrentItem = nearest;
		}
	}

	public override void TouchEnded(int id, Vector2 position) {
		if (id == _touchId) {
			_dragging = false;
		}
	}

	public override void TouchCanceled(int id) {
		TouchEnded(id, Vector2.zero);
	}

	/// <summary>
	/// Places the items in view, and after a drag moves the current item back to the middle.
	/// </summary>
	public override void ScrollUpdate() {
		if (!_dragging) {
			_scrollPosition = Mathf.MoveTowards(_scrollPosition, _currentItem * itemSpacing, itemSpacing * 10f * Time.unscaledDeltaTime);
		}

		float visibleDistance = ((RectTransform)transform).rect.height / 2f + itemSpacing / 2f;
		for (int index = 0; index < itemCount; index++) {
			float y = _scrollPosition - index * itemSpacing;
			if (Mathf.Abs(y) < visibleDistance) {
				GameObject item = ObjectAtIndex(index, true);
				item.transform.SetParent(transform, false);
				item.transform.localPosition = new Vector3(0f, y, 0f);
				item.SetActive(true);
				_shownItems[index] = item;
			} else if (_shownItems.ContainsKey(index)) {
				HideItem(index);
			}
		}
	}

	/// <summary>
	/// Hides the shown items, so that the items of the list are fetched again.
	/// </summary>
	public void Refresh() {
		foreach (int index in new List<int>(_shownItems.Keys)) {
			HideItem(index);
		}
	}

	public void CancelAllTouches() {
		_dragging = false;
	}

	private void HideItem(int index) {
		GameObject item = _shownItems[index];
		_shownItems.Remove(index);
		if (item != null) {
			item.SetActive(false);
			ObjectHidden(item);
		}
	}
}
