using UnityEngine;

namespace Assets.Resources.Singleton
{
}

/// <summary>
/// The one live object of type T in the scene; a destroyed one from an earlier scene counts as
/// gone, so the next scene's object is found.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
