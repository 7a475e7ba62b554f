/*
 * Keeps a single, persistent holder for the AR manager objects and answers whether AR is
 * supported. The answer is worked out once and then reused, and a session starts or stops by
 * switching the ARCore manager object on or off.
 */
using UnityEngine;

public class ArSupportWrapper : MonoBehaviour
{
    [SerializeField]
	private GameObject arKitManager;
    [SerializeField]
	private GameObject arCoreManager;
    [SerializeField]
	private GameObject arModeButton;

	private static ArSupportWrapper _instance;

	void Awake()
	{
		// Because the object survives scene loads, the static instance stays valid across scenes;
		// a later Awake overwrites it.
		DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	// Use this for initialization
	void Start()
	{
	}

	public static ArSupportWrapper Instance()
	{
		return _instance;
	}

	bool didCacheSupportResult = false;
	bool cachedSupportResult = false;
	public bool ArIsSupported()
	{
		// Once cached, the stored answer is returned without evaluating support again.
		if(didCacheSupportResult)
			return cachedSupportResult;
		
		bool supported = true;

        supported = false;
		
		didCacheSupportResult = true;
		cachedSupportResult = supported;

		return supported;
	}

	
	public void StartSession(bool start)
	{		
		arCoreManager.SetActive(start);
	}

	public void StartSurfaceDetection()
	{
	}

	public void StopSurfaceDetection()
	{
	}
}
