using System.Collections;
using System.Collections.Generic;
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
    private float _scrollPosition;
    private bool _touching;
    private Dictionary<int, GameObject> _shownItems = new Dictionary<int, GameObject>();

    public int CurrentItem
    {
        get
        {
            return _currentItem;
        }
        set
        {
            _currentItem = value;
            _scrollPosition = ItemPosition(value);
            LayOutItems();
            if (_currentItem != _previousItem && listener != null)
            {
                _previousItem = _currentItem;
                listener.ItemSelected(ObjectAtIndex(_currentItem, true), this);
            }
        }
    }

    /// <summary>
    /// The list, and with it the listener, exists before the ring is first enabled.
    /// </summary>
    protected virtual void Awake()
    {
        CreateList();
    }

    /// <summary>
    /// Runs once the list exists, when the ring is shown.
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
        StopAllCoroutines();
        StartCoroutine(Turn(index, duration, 0f));
    }

    public void GoToItemAfterTime(int index, float duration, float time)
    {
        StopAllCoroutines();
        StartCoroutine(Turn(index, duration, time));
    }

    /// <summary>
    /// Drops the touch that drags the ring, which then settles back on the current item.
    /// </summary>
    public void CancelAllTouches()
    {
        _touching = false;
        _scrollPosition = ItemPosition(_currentItem);
        LayOutItems();
    }

    /// <summary>
    /// A touch that begins while touches are enabled drags the ring; when it ends, the item
    /// nearest the middle becomes the current item.
    /// </summary>
    protected virtual void Update()
    {
        if (!touchEnabled || Input.touchCount == 0)
        {
            return;
        }
        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            StopAllCoroutines();
            _touching = true;
        }
        else if (_touching && touch.phase == TouchPhase.Moved)
        {
            _scrollPosition = Mathf.Clamp(_scrollPosition - touch.deltaPosition.x, _scrollMinPosition - _springLength, _scrollMaxPosition + _springLength);
            LayOutItems();
        }
        else if (_touching && touch.phase == TouchPhase.Ended)
        {
            _touching = false;
            CurrentItem = Mathf.Clamp(Mathf.RoundToInt((_scrollPosition - _scrollMinPosition) / _distanceBetweenItems), 0, itemCount - 1);
        }
        else if (touch.phase == TouchPhase.Canceled)
        {
            CancelAllTouches();
        }
    }

    private IEnumerator Turn(int index, float duration, float time)
    {
        yield return new WaitForSeconds(time);
        float from = _scrollPosition;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            _scrollPosition = Mathf.Lerp(from, ItemPosition(index), t / duration);
            LayOutItems();
            yield return null;
        }
        CurrentItem = index;
    }

    private float ItemPosition(int index)
    {
        return _scrollMinPosition + index * _distanceBetweenItems;
    }

    /// <summary>
    /// Places the items within sight of the middle under the ring, offset by their distance from
    /// it; the others are hidden and reported.
    /// </summary>
    private void LayOutItems()
    {
        Dictionary<int, GameObject> shown = new Dictionary<int, GameObject>();
        for (int i = 0; i < itemCount; i++)
        {
            float offset = ItemPosition(i) - _scrollPosition;
            if (Mathf.Abs(offset) > _distanceItemVisible)
            {
                continue;
            }
            GameObject item = ObjectAtIndex(i, true);
            item.transform.SetParent(transform, false);
            item.transform.localPosition = new Vector3(offset, 0f, 0f);
            item.SetActive(true);
            shown[i] = item;
        }
        foreach (KeyValuePair<int, GameObject> entry in _shownItems)
        {
            if (!shown.ContainsKey(entry.Key) && entry.Value != null)
            {
                entry.Value.SetActive(false);
                ObjectHidden(entry.Value);
            }
        }
        _shownItems = shown;
    }
}
