/*
 * Turns a controller device's catapult and crossbow aim and shots into comma-separated text sent
 * to the server ten times a second at most, and on the server applies each message to the weapons
 * of the player that the sending slot drives. The nickname is kept in PlayerPrefs and is sent to
 * the server once it is known or whenever it is edited. Awake and Start forward to the base _Awake
 * and _Start, so the slot arrays and peer handlers exist before any message arrives.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Remote_UnderSiege
{
	/// <summary>
	/// Server-side weapons and label for one player, which receive the decoded targets, shots and
	/// nickname.
	/// </summary>
	public scrCatapultBehaviour crossbow;
	public scrCatapultBehaviour catapult;
	public SpriteText playerLabel;
}

[Serializable]
public class PlayerProfile_UnderSiege : PlayerProfile
{
	public string taunt;
}


public class GKController_UnderSiege : GKController
{
	public scrCatapultBehaviour crossbow;
	public scrCatapultBehaviour catapult;
	public PlayerProfile_UnderSiege profile = new PlayerProfile_UnderSiege();	
	/// <summary>
	/// Eight entries, indexed by the player index stored in playerControllers.
	/// </summary>
	public Remote_UnderSiege[] remotes = new Remote_UnderSiege[8];
	
	
	public int score;
	public UIButton.CONTROL_STATE btnState;	
	
	private string ppPrefix;
	
	void Awake()
	{
		_Awake();
		// PlayerPrefs key prefix made from the class name plus "_01", shared by the nickname load
		// here and the save in PlayerNickEntered.
		ppPrefix = typeof(PlayerProfile_UnderSiege).ToString() + "_01";
		if(!iAmServer)
		{
			profile.nickname.Text = PlayerPrefs.GetString( ppPrefix + "_nickname", iPhoneSettings.name );
		}
	}
	
	void Start()
	{
		_Start();
	}
	
	public void PlayerNickEntered()
	{
		PlayerPrefs.SetString( ppPrefix + "_nickname", profile.nickname.Text );
		sendPlayerDetails (serverPeerId);
	}
	
	public override void clearPlayerData(int controllerIndex)
	{
		// Nothing is reset when the slot drives no player.
		if(playerControllers[controllerIndex] == -1)
			return;
		remotes [playerControllers[controllerIndex]].playerLabel.Text = "Player";
		remotes [playerControllers[controllerIndex]].playerLabel.renderer.material.color = Color.grey;
	}
	
	public override void setPlayerData(int controllerIndex)
	{
		remotes [playerControllers[controllerIndex]].playerLabel.Text = controllerNicks [controllerIndex];
		remotes [playerControllers[controllerIndex]].playerLabel.renderer.material.color = colorTable[controllerIndex];
	}
	
	public override void sendPlayerDetails(string[] to)
	{
		string nick = profile.nickname.Text;
		nick = nick + "," + myIndex;
		GameKitBinding.sendMessageToPeers (to, "GKController", "recvPlayerDetails", nick, true);		
	}
	
	public override void recvPlayerDetails(string param)
	{
		string[] values = param.Split(',');
		if(values.Length>0)
		{	
			// The nickname is the first field and the slot the last, matching what
			// sendPlayerDetails builds.
			int cidx = int.Parse(values[values.Length-1]);
			if(cidx < 0 || cidx >= playerControllers.Length || cidx >= controllerNicks.Length)
				return;
			if(playerControllers[cidx] != -1)
			{
				remotes [playerControllers[cidx]].playerLabel.Text = values[0];
				remotes [playerControllers[cidx]].playerLabel.renderer.material.color = colorTable[cidx];
			}
			// Kept even without a player, so setPlayerData can label the player when one is
			// assigned.
			controllerNicks[cidx] = values[0];
		}
	}
	
	//-------------
	public override IEnumerator sendControlToServer()
	{
		Debug.Log("starting to send touches");
		
		// Loops while connected with a 0.1 second wait per pass, and sends only when a weapon
		// changed since the last message.
		while(GameKitManager.isConnected())
		{
			if (!iAmServer && serverPeerId != null)
			{
				if(catapult.dirty || crossbow.dirty)
				{
					string controlData = string.Empty;
					
					Vector3 v3 = catapult.weaponTarget;
					// The shot flag becomes 1 or 0, followed by the target's x, y and z in rounded
					// thousandths; a weapon that has not changed sends 0,0,0,0.
					if(catapult.dirty)
						controlData += (catapult.didShoot?1:0) + "," + Mathf.RoundToInt(v3.x*1000) + "," + Mathf.RoundToInt(v3.y*1000) + "," + Mathf.RoundToInt(v3.z*1000);						
					else
						controlData +="0,0,0,0";
					
					// Clearing the flags after each send means that each shot and aim change is
					// sent once.
					catapult.didShoot = false;
					catapult.dirty = false;
					
					v3 = crossbow.weaponTarget;
					if(crossbow.dirty)
						controlData += "," +(crossbow.didShoot?1:0) + "," + Mathf.RoundToInt(v3.x*1000) + "," + Mathf.RoundToInt(v3.y*1000) + "," + Mathf.RoundToInt(v3.z*1000);					
					else
						controlData +=",0,0,0,0";

					crossbow.didShoot = false;
					crossbow.dirty = false;
					
					// Nine fields in all: catapult shot, x, y, z, crossbow shot, x, y, z, slot
					// index.
					controlData += "," + myIndex;
					GameKitBinding.sendMessageToPeers(serverPeerId, "GKController","recvControlFromClient", controlData, false);
					guiTextFieldTime.text = "Sent data: " + controlData;
				}
			}
			yield return new WaitForSeconds( 0.1f );
			
		}
		Debug.Log("done sending touches due to lack of peers");
	}

	//--------
	public override void recvControlFromClient(string param)
	{
		string[] values = param.Split(',');
		// Only messages with nine fields are handled, and the slot index is read from the last of
		// them.
		if(values.Length==9)
		{
			int idx = int.Parse(values[8]);
			if(idx < 0 || idx >= playerControllers.Length)
				return;
			if(controllerActive < 0 || idx == controllerActive)
			{
				if(idx < guiTextFieldControllers.Length)
					guiTextFieldControllers[idx].text = param;
				guiTextFieldControllers[2].text = playerControllers[idx] + "";
				if(playerControllers[idx] != -1)
				{
					// Dividing by 1000 restores the target: a sent 1250 becomes 1.25.
					Vector3 v3 = new Vector3(float.Parse(values[1])*0.001f, float.Parse(values[2])*0.001f, float.Parse(values[3])*0.001f);
					// Only the exact text "1" counts as a shot.
					remotes[playerControllers[idx]].catapult.SetTarget(v3, values[0]=="1");
								
					v3 = new Vector3(float.Parse(values[5])*0.001f, float.Parse(values[6])*0.001f, float.Parse(values[7])*0.001f);
					remotes[playerControllers[idx]].crossbow.SetTarget(v3, values[4]=="1");
				}
			}
		}
	}
}
