/// <summary>
/// Lazily creates one T with new() on the first read of Instance. Assigning Instance replaces it,
/// and assigning null makes the next read build a new one.
/// </summary>
public class Singleton<T> where T : Singleton<T>, new()
{
    static T instance;
    public static T Instance
    {
        get
        {
            //如果instance（实例）为null，则创建一个新的实例
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
        set
        {
            instance = value;
        }
    }

}
