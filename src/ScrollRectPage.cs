/*
 * Snaps a horizontal ScrollRect to pages. UpdatePagePos turns page widths into normalized scroll
 * positions and must run before any drag ends, because OnEndDrag indexes those lists. OnEndDrag
 * amplifies the drag, picks the nearest page and sets a target, and Update eases toward it. PageTo
 * jumps without animation, and onPageChanged fires only when the index changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [SerializeField]
    private float _sensitivity;

    [SerializeField]
    private float _smooting = 4;

    private ScrollRect _scroller;
    private List<float> _posList = new List<float>();
    private List<float> _offsetList = new List<float>();
    /// <summary>
    /// -1 means no page yet, so any first page counts as a change.
    /// </summary>
    private int _currentPageIndex = -1;
    private float _targetHorizontal;
    private bool _isDrag;
    private float _startTime;
    private float _startDragHorizontal;
    private float _deltaHalfScreen;
    private bool _stopMove = true;

    public event Action<int> onPageChanged;

    private void Awake()
    {
        _scroller = transform.GetComponent<ScrollRect>();
    }

    public void UpdatePagePos(float sceneWidth, params float[] size)
    {
        _posList.Clear();
        _offsetList.Clear();
        float offset = 0;
        // Design width is 1080 at a 1920 reference height, widened only when the screen is wider
        // than 9:16; a 1200x1920 screen gives 1200.
        float designScreenWidth = 1080f;
        if (Screen.width * 1920f > Screen.height * 1080)
        {
            designScreenWidth = (Screen.width * 1920f) / Screen.height;
        }
        float halfScreen = designScreenWidth * 0.5f;
        float deltaWidth = sceneWidth - designScreenWidth;
        for (int i = 0; i < size.Length; i++)
        {
            // Example: sceneWidth 3240, design width 1080 and three pages of 1080 give deltaWidth
            // 2160, page centers 0, 0.5 and 1, left-edge offsets -0.25, 0.25 and 0.75, and
            // _deltaHalfScreen 0.25. sceneWidth must exceed the design width, since every ratio
            // divides by the difference.
            _posList.Add((offset + size[i] * 0.5f - halfScreen) / deltaWidth);
            _offsetList.Add((offset - halfScreen) / deltaWidth);
            offset += size[i];
        }
        _deltaHalfScreen = halfScreen / deltaWidth;
    }

    private void Update()
    {
        if (!_isDrag && !_stopMove)
        {
            _startTime += Time.deltaTime;
            float t = _startTime * _smooting;
            _scroller.horizontalNormalizedPosition = Mathf.Lerp(_scroller.horizontalNormalizedPosition, _targetHorizontal, t);
            if (t >= 1)
            {
                _stopMove = true;
            }
        }
    }

    public void PageTo(int index, bool isForce)
    {
        if (index >= 0 && index < _posList.Count)
        {
            // isForce reapplies the current page's position, but the event still fires only on an
            // index change.
            if (isForce || index != _currentPageIndex)
            {
                _scroller.horizontalNormalizedPosition = _posList[index];
                _SetPageIndex(index);
            }
        }
    }

    private void _SetPageIndex(int index)
    {
        if (_currentPageIndex != index)
        {
            _currentPageIndex = index;
            if (null != onPageChanged)
            {
                onPageChanged(index);
            }
        }
    }

    /// <summary>
    /// 拖拽开始
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        _isDrag = true;
        _startDragHorizontal = _scroller.horizontalNormalizedPosition;
    }

    /// <summary>
    /// 拖拽结束
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        float newHorizontal = _scroller.horizontalNormalizedPosition;
        // Example: a drag from 0.5 to 0.6 with sensitivity 1 gives 0.7, clamped to 0..1; with
        // centers 0, 0.5 and 1, the nearest page is 1.
        newHorizontal += (newHorizontal - _startDragHorizontal) * _sensitivity;
        newHorizontal = newHorizontal < 1 ? newHorizontal : 1;
        newHorizontal = newHorizontal > 0 ? newHorizontal : 0;

        int minIndex = 0;
        float minDelta = Mathf.Abs(_posList[minIndex] - newHorizontal);
        for (int i = 1; i < _posList.Count; i++)
        {
            float delta = Mathf.Abs(_posList[i] - newHorizontal);
            if (delta < minDelta)
            {
                minIndex = i;
                minDelta = delta;
            }
        }

        if (minIndex != _currentPageIndex)//方向正确
        {
            if (minIndex > _currentPageIndex)
            {
                // Moving right aligns the page's left edge with the view's left edge. Moving left
                // aligns its right edge with the view's right edge, using the next page's offset,
                // which exists because minIndex is below the current index.
                _targetHorizontal = _offsetList[minIndex] + _deltaHalfScreen;
            }
            else
            {
                _targetHorizontal = _offsetList[minIndex + 1] - _deltaHalfScreen;
            }
            _SetPageIndex(minIndex);

            _isDrag = false;
            _startTime = 0;
            _stopMove = false;//开始移动
        }
        else //方向错误
        {
            // For the same page, the page may rest anywhere between the positions that align its
            // right and left edges, with the scroll ends as limits for the last and first pages;
            // only a position past a bound snaps back.
            float horizontalmax = minIndex < _offsetList.Count - 1 ? _offsetList[minIndex + 1] - _deltaHalfScreen : 1;
            float horizontalmin = minIndex > 0 ? _offsetList[minIndex] + _deltaHalfScreen : 0;

            //拉过界，重新设置正确位置
            if (newHorizontal > horizontalmax)
            {
                _targetHorizontal = horizontalmax;
                _isDrag = false;
                _startTime = 0;
                _stopMove = false;//开始移动。
            }
            else if (newHorizontal < horizontalmin)
            {
                _targetHorizontal = horizontalmin;
                _isDrag = false;
                _startTime = 0;
                _stopMove = false;//开始移动
            }
            else
            {
                _isDrag = false;
            }
        }
    }
}
