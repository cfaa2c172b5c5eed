/// <summary>
/// Lazily created, plain (non-Unity) singleton: Singleton&lt;T&gt;.Instance makes one T on first use.
/// </summary>
public class Singleton<T> where T : class, new()
{
    static T instance;
    public static T Instance => instance ??= new T();
}

/// <summary>
/// Non-generic companion, named by "using static Singleton;" in some files; it holds nothing.
/// </summary>
public static class Singleton { }
