using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Renders a data list into a ScrollRect: one item cloned from the render template per data row,
/// in row order. The caller keeps the list it passed in and calls RefreshDataProvider after
/// changing it.
/// </summary>
public class DynamicInfinityListRenderer : MonoBehaviour
{
    /// <summary>
    /// Template of one row; it carries a DynamicInfinityItem subclass.
    /// </summary>
    [SerializeField]
    private GameObject m_RenderGO;
    [SerializeField]
    private ScrollRect m_ScrollRect;

    private IList mDataProviders;
    private List<DynamicInfinityItem> _items = new List<DynamicInfinityItem>();
    private Action<DynamicInfinityItem> _onSelect;
    private Action<DynamicInfinityItem> _onUpdate;

    /// <summary>
    /// Keeps the data already set, so a list cleared on close is refilled by the next Show.
    /// </summary>
    public void InitRendererList(Action<DynamicInfinityItem> onSelect = null, Action<DynamicInfinityItem> onUpdate = null)
    {
        _onSelect = onSelect;
        _onUpdate = onUpdate;
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].OnSelect = _onSelect;
            _items[i].OnUpdate = _onUpdate;
        }
    }

    public void SetDataProvider(IList datas)
    {
        mDataProviders = datas;
        RefreshDataProvider();
    }

    public IList GetDataProvider()
    {
        return mDataProviders;
    }

    /// <summary>
    /// Items beyond the row count are hidden and kept for later rows.
    /// </summary>
    public void RefreshDataProvider()
    {
        int count = mDataProviders == null ? 0 : mDataProviders.Count;
        for (int i = 0; i < count; i++)
        {
            if (i >= _items.Count)
            {
                _items.Add(_CreateItem());
            }
            _items[i].gameObject.SetActive(true);
            _items[i].SetData(i, mDataProviders[i]);
        }
        for (int i = count; i < _items.Count; i++)
        {
            _items[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Scrolls so that the row holding target is in view, after delay seconds when given.
    /// </summary>
    public void LocateRenderItemAtTarget(object target, float delay = 0f)
    {
        int index = mDataProviders == null ? -1 : mDataProviders.IndexOf(target);
        if (index < 0 || m_ScrollRect == null)
        {
            return;
        }
        if (delay > 0f && gameObject.activeInHierarchy)
        {
            StartCoroutine(_LocateLater(index, delay));
        }
        else
        {
            _Locate(index);
        }
    }

    /// <summary>
    /// True when the view rests at the last row: the bottom of a vertical list, the right end of a
    /// horizontal one.
    /// </summary>
    public bool IsEndPosition()
    {
        if (m_ScrollRect == null)
        {
            return true;
        }
        if (m_ScrollRect.vertical)
        {
            return m_ScrollRect.verticalNormalizedPosition <= 0.001f;
        }
        return m_ScrollRect.horizontalNormalizedPosition >= 0.999f;
    }

    private DynamicInfinityItem _CreateItem()
    {
        Transform content = m_ScrollRect != null && m_ScrollRect.content != null ? m_ScrollRect.content : transform;
        GameObject go = Instantiate(m_RenderGO, content);
        go.SetActive(true);
        DynamicInfinityItem item = go.GetComponent<DynamicInfinityItem>();
        item.OnSelect = _onSelect;
        item.OnUpdate = _onUpdate;
        return item;
    }

    private IEnumerator _LocateLater(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        _Locate(index);
    }

    /// <summary>
    /// The first row sits at the top (vertical 1) or the left (horizontal 0).
    /// </summary>
    private void _Locate(int index)
    {
        if (mDataProviders == null)
        {
            return;
        }
        int count = mDataProviders.Count;
        float ratio = count > 1 ? Mathf.Clamp01((float)index / (count - 1)) : 0f;
        if (m_ScrollRect.vertical)
        {
            m_ScrollRect.verticalNormalizedPosition = 1f - ratio;
        }
        else
        {
            m_ScrollRect.horizontalNormalizedPosition = ratio;
        }
    }
}
