using UnityEngine;

/// <summary>
/// One live T, made on first use and kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	protected Singleton()
	{
		// Registered before the derived constructor body runs, so a constructor that reads
		// Instance gets this one and no second one is made.
		if (instance == null) {
			instance = (T)(object)this;
		}
	}

	public static T Instance
	{
		get {
			if (instance == null) {
				GameObject obj = new GameObject(typeof(T).Name);
				obj.AddComponent<T>();
				DontDestroyOnLoad(obj);
			}
			return instance;
		}
	}
}
