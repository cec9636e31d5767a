using UnityEngine;

/// <summary>
/// A touch-scrolled ring of cards built on demand by the subclass; the card at CurrentItem is the
/// selected one and is reported to the listener.
/// </summary>
public abstract class RingViewBehavior : MonoBehaviour
{
    public interface Listener
    {
        void ItemSelected(GameObject item, RingViewBehavior sender);
    }

    public Listener listener;
    public int itemCount;
    public int visibleItemCount;
    public int ringWidth;
    public bool touchEnabled = true;

    protected float _distanceBetweenItems;
    protected float _distanceItemVisible;
    protected float _springLength;
    protected float _fullScrollingLength;
    protected float _scrollMinPosition;
    protected float _scrollMaxPosition;
    /// <summary>
    /// The item last reported to the listener; -1 makes the next CurrentItem report again.
    /// </summary>
    protected int _previousItem = -1;

    private int _currentItem;

    public int CurrentItem
    {
        get
        {
            return _currentItem;
        }
        set
        {
            _currentItem = value;
            if (_currentItem != _previousItem && listener != null)
            {
                _previousItem = _currentItem;
                listener.ItemSelected(ObjectAtIndex(_currentItem, true), this);
            }
        }
    }

    protected virtual void Start()
    {
        CreateList();
        AfterStart();
    }

    /// <summary>
    /// Runs at the end of Start, once the list exists.
    /// </summary>
    public virtual void AfterStart()
    {
    }

    public abstract void CreateList();

    public abstract GameObject ObjectAtIndex(int index, bool loadIfNotInCache);

    /// <summary>
    /// Called when a card turns out of view.
    /// </summary>
    public abstract void ObjectHidden(GameObject item);

    /// <summary>
    /// Turns the ring to the item over duration seconds.
    /// </summary>
    public void GoToItem(int index, float duration)
    {
        throw new System.NotImplementedException("Missions");
    }

    public void GoToItemAfterTime(int index, float duration, float time)
    {
        throw new System.NotImplementedException("Missions");
    }

    public void CancelAllTouches()
    {
        throw new System.NotImplementedException("Missions");
    }
}
