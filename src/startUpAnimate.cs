using UnityEngine;
using System;
[System.Serializable]
public class startUpAnimate : MonoBehaviour
{
	public UIPanelManager[] bringin;
	public UIPanel[] panels;
	public btnPanelControl[] children;
	public System.Int32 begun;
	
	public startUpAnimate()
	{
		// Frames to wait before the intro.
		this.begun = 100;
	}
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
		System.Int32 i;

		if (this.begun == 0)
		{
			i = 0;
			System.Int32 j  = 0;
			UIPanelManager[] managers  = this.bringin;
			for (System.Int32 managerCount  = ((System.Array)managers).Length; j < managerCount; j = checked(j + 1))
			{
				// panels pairs by index with bringin, so it needs at least as many entries.
				managers[j].BringIn(this.panels[i]);
				i = checked(i + 1);
			}
			System.Int32 m  = 0;
			btnPanelControl[] childControls  = this.children;
			for (System.Int32 childCount  = ((System.Array)childControls).Length; m < childCount; m = checked(m + 1))
				childControls[m].OnMouseUp();
			// Dropping to -1 leaves both branches false, so the intro runs only once.
			this.begun = checked(this.begun - 1);
		}
		else
			if (this.begun > 0)
				this.begun = checked(this.begun - 1);
	}
	
	public virtual void Main()
	{
	}
}
