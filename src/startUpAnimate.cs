/*
 * Counts down begun frames, then once calls BringIn on each manager with its same-index panel and
 * fires every child's OnMouseUp.
 */
using UnityEngine;

public class startUpAnimate : MonoBehaviour
{
	public UIPanelManager[] bringin;
	public UIPanel[] panels;
	public btnPanelControl[] children;
	public int begun = 100;
	
	void Start()
	{
	}
	
	void Update()
	{
		if (begun == 0)
		{
			for (int i = 0; i < bringin.Length; i++)
			{
				bringin[i].BringIn(panels[i]);
			}
			for (int i = 0; i < children.Length; i++)
				children[i].OnMouseUp();
			// Going to -1 stops both branches, so this runs only once.
			begun--;
		}
		else
			if (begun > 0)
				begun--;
	}
}
