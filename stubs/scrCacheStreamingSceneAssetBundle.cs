// Stand-in for the game's asset streaming (not rebuilt): there is nothing to cache, so the assets count
// as cached once it starts.
using UnityEngine;

public class scrCacheStreamingSceneAssetBundle : MonoBehaviour
{
	public static bool areAssetsCached;

	void Awake()
	{
		areAssetsCached = false;
	}

	void Start()
	{
		areAssetsCached = true;
	}
}
