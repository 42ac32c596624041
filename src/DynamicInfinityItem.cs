using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One row of a DynamicInfinityListRenderer: the renderer hands it a data row through SetData, and
/// subclasses draw that row in OnRenderer.
/// </summary>
public class DynamicInfinityItem : MonoBehaviour, IPointerClickHandler
{
    [NonSerialized]
    public object mData;
    /// <summary>
    /// Position of mData in the renderer's data provider.
    /// </summary>
    public int mIndex;

    public Action<DynamicInfinityItem> OnSelect;
    public Action<DynamicInfinityItem> OnUpdate;

    public void SetData(int index, object data)
    {
        mIndex = index;
        mData = data;
        OnRenderer();
        if (OnUpdate != null)
        {
            OnUpdate(this);
        }
    }

    /// <summary>
    /// A row that holds another type, or nothing, answers the type's default.
    /// </summary>
    public T GetData<T>()
    {
        return mData is T ? (T)mData : default(T);
    }

    protected virtual void OnRenderer()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnSelect != null)
        {
            OnSelect(this);
        }
    }
}
