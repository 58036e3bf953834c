/// <summary>
/// The singleton of AdmobManager, InputManager and ServiceManager; SingletonMonoBehaviour does the
/// work.
/// </summary>
public class Singleton<T> : SingletonMonoBehaviour<T> where T : UnityEngine.MonoBehaviour
{
}
