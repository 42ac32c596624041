/*
 * Tracks which special tutorials are finished and which route was chosen, saved as JSON under
 * PlayerPrefsManager.SpecialTutorial. It also holds a running step in memory and raises a step
 * event for listeners. State loads in the constructor, and each change to completion or route is
 * saved at once; the running step is never saved.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HSpecialTutorialState
{
    public List<HSpecialTutorialType> all;
    public int route;
}

public class HSpecialTutorialManager : Singleton<HSpecialTutorialManager>
{
    public const int TUTORIAL_FURNITURE_ID = 1;

    private HSpecialTutorialState _states;

    private HSpecialTutorialStep _runningType;

    public int route { get { return _states.route; } }

    public HSpecialTutorialState states { get { return _states; } }

    public HSpecialTutorialManager()
    {
        _Init();
    }

    private void _Init()
    {
        string json = PlayerPrefsManager.SpecialTutorial;
        if (!string.IsNullOrEmpty(json))
        {
            _states = JsonUtility.FromJson<HSpecialTutorialState>(json);
        }
        if (_states == null)
        {
            _states = new HSpecialTutorialState() {
                all = new List<HSpecialTutorialType>()
            };
        }

        // A set IsFinishTutorial pref marks Board complete, and Complete saves that to the JSON
        // state.
        if (IsComplete(HSpecialTutorialType.Board) == false && PlayerPrefs.GetInt("IsFinishTutorial") > 0)
        {
            Complete(HSpecialTutorialType.Board);
        }
    }

    public bool IsComplete(HSpecialTutorialType type)
    {
        return _states.all.Contains(type);
    }

    /// <summary>
    /// Idempotent: a type already in the list is neither added again nor saved again.
    /// </summary>
    public void Complete(HSpecialTutorialType type)
    {
        if (IsComplete(type) == false)
        {
            _states.all.Add(type);
            PlayerPrefsManager.SpecialTutorial = JsonUtility.ToJson(_states);
        }
    }

    public bool IsRunning()
    {
        return _runningType != HSpecialTutorialStep.None;
    }

    public bool IsRunning(HSpecialTutorialStep step)
    {
        return _runningType == step;
    }

    public void Run(HSpecialTutorialStep step)
    {
        // Held only in memory; both IsRunning overloads read it.
        this._runningType = step;
    }

    public event System.Action<HSpecialTutorialStep, object> onTutorialStep;

    public void Notify(HSpecialTutorialStep step, object data = null)
    {
        if (onTutorialStep != null)
        {
            onTutorialStep(step, data);
        }
    }

    public void ConfirmRoute(int route)
    {
        _states.route = route;

        PlayerPrefsManager.SpecialTutorial = JsonUtility.ToJson(_states);
    }
}
