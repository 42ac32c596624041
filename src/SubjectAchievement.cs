/*
 * Subject keeps observers in attach order. Notify(index) calls Update on the observer at that list
 * position, so the attach order decides which index reaches which achievement. SubjectAchievement
 * holds the counters that the observers read.
 */
using System.Collections.Generic;

public abstract class Subject
{
    private IList<Observer> observers = new List<Observer>();

    protected Subject()
    {
    }

    public void Attach(Observer achievementObserver)
    {
        observers.Add(achievementObserver);
    }

    public void Detach(Observer achievementObserver)
    {
        observers.Remove(achievementObserver);
    }

    public void DetachAll()
    {
        observers.Clear();
    }

    /// <summary>
    /// index is the list position; an index outside the list throws from the List indexer.
    /// </summary>
    public void Notify(int index)
    {
        observers[index].Update();
    }
}

public class SubjectAchievement : Subject
{
    public int TapBox;
    public int ReachLevel = 1;

    public int BuyCatsTimes;
    public int OpenBoxes;
    public int FuseTimes;
    public int ReachCatLevel = 1;

    public SubjectAchievement()
    {
    }
}
