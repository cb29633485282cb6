/*
 * Same find-or-create accessor for a shared T component, but without DontDestroyOnLoad, so the
 * instance is destroyed with its scene and the next access resolves a fresh one.
 */
using UnityEngine;

public class UnityNormalSingleton<T> : MonoBehaviour where T : MonoBehaviour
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
			}
			return _instance;
		}
	}
}
