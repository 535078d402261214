using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    private bool isInitInstance;

    public static T Instance
    {
        get
        {
            // A script may ask from its own Awake before the owner woke up: find the owner and set it up now.
            if (instance == null)
            {
                T found = FindObjectOfType<T>();
                if (found != null)
                    (found as Singleton<T>).InitInstance();
            }
            return instance;
        }
    }

    protected void InitInstance()
    {
        instance = this as T;
        if (!isInitInstance)
        {
            isInitInstance = true;
            AfterInitInstance();
        }
    }

    public virtual void AfterInitInstance()
    {
    }
}
