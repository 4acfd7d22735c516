// Stand-in for the sprite/menu UI library (a small working replacement): sprites, text, buttons, sliders,
// panels, panel managers and scroll lists. Hiding hides the renderer; bringing a panel in activates it.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteBase : MonoBehaviour
{
	public void Hide(bool tf)
	{
		renderer.enabled = !tf;
	}
}

public class PackedSprite : SpriteBase { }

public class SpriteText : SpriteBase
{
	public string text = "";
	public Color color = Color.white;
	public Camera renderCamera;

	public string Text { get { return text; } set { text = value; } }

	/// <summary>Frees the text's mesh: nothing is drawn any more.</summary>
	public void Delete()
	{
		text = "";
		renderer.enabled = false;
	}
}

public class UIButton : SpriteBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public string text = "";
	public Color color = Color.white;

	public string Text { get { return text; } set { text = value; } }
	public Color Color { get { return color; } set { SetColor(value); } }

	public void SetColor(Color c)
	{
		color = c;
		renderer.material.color = c;
	}
}

public class UIListItem : UIButton
{
	public object Data;
}

/// <summary>A button with named states; StateName is the current one.</summary>
public class UIStateToggleBtn : UIButton
{
	public string[] states;
	public int state;

	public string StateName { get { return states[state]; } }
}

public class UIProgressBar : SpriteBase { }

public class UISlider : MonoBehaviour
{
	public float Value;
	public float defaultValue;
}

public class UIPanel : MonoBehaviour
{
	public void BringIn() { gameObject.SetActiveRecursively(true); }
	public void Dismiss() { gameObject.SetActiveRecursively(false); }
}

/// <summary>Shows one panel at a time: bringing one in dismisses the one shown before.</summary>
public class UIPanelManager : MonoBehaviour
{
	protected UIPanel current;

	public void BringIn(UIPanel panel)
	{
		if (current != null && current != panel)
		{
			current.Dismiss();
		}
		current = panel;
		panel.BringIn();
	}

	/// <summary>Brings in the panel of that name among this manager's own, inactive ones too.</summary>
	public void BringIn(string panelName)
	{
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
		{
			if (panel.name == panelName)
			{
				BringIn(panel);
				return;
			}
		}
	}

	public void Dismiss()
	{
		if (current != null)
		{
			current.Dismiss();
		}
		current = null;
	}
}

/// <summary>A tab button: setting its Value brings its panel in.</summary>
public class UIPanelTab : UIButton
{
	public UIPanelManager panelManager;
	public UIPanel panel;

	public bool Value
	{
		set
		{
			if (value)
			{
				panelManager.BringIn(panel);
			}
		}
	}
}

/// <summary>A list of items: its scroll position runs from 0 (first item) to 1 (last).</summary>
public class UIScrollList : MonoBehaviour
{
	public GameObject[] sceneItems;
	public Vector2 viewableArea;
	protected float scrollPosition;
	protected List<UIListItem> items = new List<UIListItem>();
	protected UIListItem selected;

	public float ScrollPosition { get { return scrollPosition; } set { scrollPosition = Mathf.Clamp01(value); } }
	public UIListItem SelectedItem { get { return selected; } }

	public UIListItem CreateItem(GameObject prefab, string itemText)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		go.SetActiveRecursively(true);
		UIListItem item = go.GetComponent<UIListItem>();
		item.Text = itemText;
		items.Add(item);
		return item;
	}

	/// <summary>Selects the item at that place; outside the list nothing is selected.</summary>
	public void SetSelectedItem(int index)
	{
		selected = index >= 0 && index < items.Count ? items[index] : null;
	}

	/// <summary>Lays the items out top to bottom over the viewable height.</summary>
	public void PositionItems()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].transform.localPosition = new Vector3(0f, -i * viewableArea.y / items.Count, 0f);
		}
	}

	public void ClearList(bool destroy)
	{
		foreach (UIListItem item in items)
		{
			if (destroy)
			{
				Destroy(item.gameObject);
			}
			else
			{
				item.transform.parent = null;
			}
		}
		items.Clear();
		selected = null;
	}
}
