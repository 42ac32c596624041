/*
 * Keeps the active children of this object ordered by height every frame so lower guests overlap
 * higher ones: Update collects active children, sorts them with TransYComparer, and reassigns
 * sibling indices from 0. Because later siblings draw on top in Unity UI, the child nearest the
 * bottom is drawn last.
 */
using System.Collections.Generic;
using UnityEngine;

public struct TransYComparer : IComparer<Transform>
{
    /// <summary>
    /// Orders by descending local y: heights 100, -20 and 40 sort to 100, 40, -20; equal heights
    /// compare as 0.
    /// </summary>
    public int Compare(Transform x, Transform y)
    {
        if (x.localPosition.y < y.localPosition.y)
        {
            return 1;
        }
        else if(x.localPosition.y > y.localPosition.y)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}

public class ShopGuestUISort : MonoBehaviour {
    private GameObject _myGameObject;
    private Transform _myTrans;
    private RectTransform _myRectTrans;

    private TransYComparer comparer = new TransYComparer();
    private List<Transform> activeChilds = new List<Transform>();

    private GameObject myGameObject
    {
        get
        {
            if(_myGameObject == null)
            {
                _myGameObject = gameObject;
            }
            return _myGameObject;
        }
    }

    private Transform myTrans
    {
        get
        {
            if(_myTrans == null)
            {
                _myTrans = myGameObject.transform;
            }
            return _myTrans;
        }
    }

    private RectTransform myRectTrans
    {
        get
        {
            if(_myRectTrans == null)
            {
                _myRectTrans = myGameObject.GetComponent<RectTransform>();
            }
            return _myRectTrans;
        }
    }

    private void Update()
    {
        int amount = myTrans.childCount;

        // clear & collect
        activeChilds.Clear();
        for (int i = 0; i < amount; ++i)
        {
            var child = myTrans.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                activeChilds.Add(child);
            }
        }

        // sort
        activeChilds.Sort(comparer);

        // update
        for (int i = 0; i < activeChilds.Count; ++i)
        {
            // Active children take indices 0..count-1 in sorted order, which leaves inactive
            // children after them.
            activeChilds[i].SetSiblingIndex(i);
        }
    }
}
