using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's tally of the units and boats still standing. Each counts once, however often its death or
/// removal is reported; a unit that changes into another is replaced by the new one.
/// </summary>
public class scrLevelControlBase : MonoBehaviour {
	public Interaction_Patrol[] units;
	public scrBoatWakeFake[] boats;
	
	protected List<Object> standing = new List<Object>();
	protected int removedWithoutPatrol;
	
	void Awake() {
		foreach (Interaction_Patrol unit in units) {
			unit.m_controlBase = this;
			standing.Add(unit);
		}
		foreach (scrBoatWakeFake boat in boats) {
			boat.m_controlBase = this;
			standing.Add(boat);
		}
	}
	
	public int UnitsLeft() {
		return Mathf.Max(0, standing.Count - removedWithoutPatrol);
	}
	
	public void UnitDied(Interaction_Patrol unit) {
		standing.Remove(unit);
	}
	
	public void BoatDied(scrBoatWakeFake boat) {
		standing.Remove(boat);
	}
	
	public void UnitRemoved(Interaction_Patrol unit) {
		standing.Remove(unit);
	}
	
	/// <summary>
	/// A unit without a patrol left the level.
	/// </summary>
	public void UnitRemoved() {
		removedWithoutPatrol++;
	}
	
	public void UnitChanged(Interaction_Patrol unit) {
		if (!standing.Contains(unit)) {
			standing.Add(unit);
		}
	}
}
