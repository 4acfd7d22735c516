// Stand-in for the movement and animation agent the units use (not rebuilt): it keeps its settings and
// plays a clip on the unit's Animation.
using UnityEngine;

public class SteeringAgentComponent : MonoBehaviour
{
	public float m_maxSpeed = 1.0f;
	public bool m_permaDead;

	public void PlayArbitraryAnimation(string animName, bool stopOthers)
	{
		if (animation != null)
		{
			animation.Play(animName);
		}
	}
}
