// Stand-in for the game's reflection quality selector (not rebuilt: nothing is rendered); it keeps the setting.
using UnityEngine;

public class scrStreamSelector : MonoBehaviour
{
	public bool reducedReflections;

	public void ReduceReflections()
	{
		reducedReflections = true;
	}

	public void NormalReflections()
	{
		reducedReflections = false;
	}
}
