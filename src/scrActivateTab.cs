using UnityEngine;
using System.Xml.Xsl;
using System.Xml.XPath;

public class scrActivateTab : MonoBehaviour
{
	public UIPanelTab tabButton;

	void OnEnable()
	{
		tabButton.Value=true;
	}
}
