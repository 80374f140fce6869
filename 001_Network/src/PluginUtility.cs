using UnityEngine;

/// <summary>
/// Creates the one object that holds a manager component. The object lives across scene loads;
/// the component's own Awake sets its instance.
/// </summary>
public static class PluginUtility
{
	public static T CreateSinglton<T>() where T : Component
	{
		T existing = Object.FindObjectOfType<T>();
		if (existing != null)
			return existing;

		GameObject holder = new GameObject(typeof(T).Name);
		Object.DontDestroyOnLoad(holder);
		return holder.AddComponent<T>();
	}
}
