/*
 * Lazily creates one shared T per type argument on first read of Instance, using its parameterless
 * constructor.
 */
using System;
/// <summary>
/// 多线程安全的单例类
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static readonly object syslock = new object();
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (Singleton<T>.syslock)
                {
                    // Rechecked under the lock so that threads which both saw null create only one
                    // instance.
                    if (_instance == null)
                    {
                        _instance = Activator.CreateInstance<T>();
                    }
                }
            }
            return _instance;
        }
    }
}
