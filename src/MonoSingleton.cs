/*
 * Lazily resolves one shared component of type T: an existing scene instance if one is found,
 * otherwise a new GameObject named after T, then keeps it across scene loads.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if ((UnityEngine.Object)_instance == (UnityEngine.Object)null)
			{
				T val = UnityEngine.Object.FindObjectOfType<T>();
				_instance = val;
				if ((UnityEngine.Object)val == (UnityEngine.Object)null)
				{
					_instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
				}
				UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
}
