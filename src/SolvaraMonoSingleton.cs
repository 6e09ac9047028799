using UnityEngine;

/// <summary>
/// One live instance of T, reached through Instance. Instance finds the instance in the scene (an
/// inactive one too) or makes one on demand; Reference only finds. Awake registers the instance, so
/// a subclass whose Awake skips base.Awake is still found by the lookup. A second copy, e.g. from
/// loading again a scene that holds a service kept across loads, removes itself and the first stays.
/// </summary>
public class SolvaraMonoSingleton<T> : SolvaraMonoBehaviour where T : SolvaraMonoSingleton<T>
{
	#region Variables

	private static T _instance;

	#endregion

	#region Properties

	public static T Instance
	{
		get
		{
			T instance = Reference;
			if (instance == null)
			{
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
				_instance = instance;
			}
			return instance;
		}
	}

	/// <summary>
	/// The live instance, or null; never makes one, so it is safe while a scene is torn down.
	/// </summary>
	public static T Reference
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>(true);
			}
			return _instance;
		}
	}

	#endregion

	#region Methods

	protected virtual void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}
		_instance = (T)this;
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	#endregion
}
