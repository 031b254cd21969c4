using UnityEngine;

// A hidden behaviour, kept across screens, that runs the engine classes' coroutines
public class EngineBehaviour : MonoBehaviour
{
	static EngineBehaviour runner;

	public static EngineBehaviour Runner { get { return runner = Keep(runner); } }

	// the kept instance of T, made again when it was destroyed
	public static T Keep<T>(T current) where T : Component
	{
		if (current)
		{
			return current;
		}
		GameObject go = new GameObject(typeof(T).Name);
		DontDestroyOnLoad(go);
		return go.AddComponent<T>();
	}
}
