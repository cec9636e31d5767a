using UnityEngine;

/// <summary>
/// A touch-scrolled list of items built on demand by the subclass; the item at CurrentItem is the
/// selected one and is reported to the listener.
/// </summary>
public abstract class ScrollViewBehavior : MonoBehaviour {
	public interface Listener {
		void ItemSelected(GameObject item, ScrollViewBehavior sender);
		void Refresh();
	}

	public Listener listener;
	public int itemCount;
	public bool touchEnabled = true;
	public bool inputControlEnabled = true;
	/// <summary>
	/// When false, only a touch that starts on the view scrolls it.
	/// </summary>
	public bool allowTouchFromAnywhere;

	private int _currentItem;

	public int CurrentItem {
		get {
			return _currentItem;
		}
		set {
			_currentItem = value;
			if (listener != null) {
				listener.ItemSelected(ObjectAtIndex(_currentItem, true), this);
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

	public virtual void ScrollUpdate() {
		throw new System.NotImplementedException("Choosing a match");
	}

	public void Refresh() {
		throw new System.NotImplementedException("Choosing a match");
	}

	public void CancelAllTouches() {
		throw new System.NotImplementedException("Choosing a match");
	}
}
