/// <summary>
/// A singleton of a plain class, made on the first access.
/// </summary>
public class SingletonTemplate<T> where T : class, new()
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new T();
            }
            return s_instance;
        }
    }

    public static T Inst()
    {
        return Instance;
    }
}
