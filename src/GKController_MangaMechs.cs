/*
 * Turns a controller device's two joysticks and its rocket taps into comma-separated text sent to
 * the server, and on the server routes each message to the mech remote of the player that the
 * sending slot drives. The nickname is kept in PlayerPrefs and is sent once the server assigns a
 * slot, or whenever the player edits it. Awake and Start forward to the base _Awake and _Start, so
 * the slot arrays and peer handlers exist before any message arrives.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Remote_MangaMechs
{
	/// <summary>
	/// Server-side objects for one player, which receive the decoded joystick targets, rocket taps
	/// and nickname.
	/// </summary>
	public scrJoystick joyLeft;
	public scrJoystick joyRight;
	public SpriteText playerLabel;
	public scrMangaMechControl mech;
}

[Serializable]
public class PlayerProfile_MangaMechs : PlayerProfile
{
	public string taunt;
}


public class GKController_MangaMechs : GKController
{
	public scrJoystick joyLeft;
	public scrJoystick joyRight;
	/// <summary>
	/// Taps counted by DidTapRockets since the last message; reset to zero after each send.
	/// </summary>
	public int rocketTap = 0;
	public PlayerProfile_MangaMechs profile;
	
	private string ppPrefix;
			
	/// <summary>
	/// Eight entries, indexed by the player index stored in playerControllers.
	/// </summary>
	public Remote_MangaMechs[] remotes = new Remote_MangaMechs[8];
	
	void Awake()
	{
		_Awake();
		// PlayerPrefs key prefix built from the class name plus "_01"; the nickname is stored
		// under the prefix followed by "_nickname".
		ppPrefix = typeof(PlayerProfile_MangaMechs).ToString() + "_01";
		if(!iAmServer)
		{
			// Controller devices fall back to the device name when no nickname has been saved.
			profile.nickname.Text = PlayerPrefs.GetString( ppPrefix + "_nickname", iPhoneSettings.name );
		}
		Debug.Log(ppPrefix);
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
		// A slot without a player has no remote to reset.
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
			// The slot index is the last field and the nickname the first: "Pilot,1" stores Pilot
			// for slot 1 and relabels that slot's player, if it has one.
			int cidx = int.Parse(values[values.Length-1]);
			if(cidx < 0 || cidx >= playerControllers.Length || cidx >= controllerNicks.Length)
				return;
			if(playerControllers[cidx] != -1)
			{
				remotes [playerControllers[cidx]].playerLabel.Text = values[0];
				remotes [playerControllers[cidx]].playerLabel.renderer.material.color = colorTable[cidx];
			}
			// Stored even when the slot has no player, so setPlayerData can show the nickname once
			// a player is assigned.
			controllerNicks[cidx] = values[0];
		}
	}
	
	//-------------
	public override IEnumerator sendControlToServer()
	{
		Debug.Log("starting to send touches");
		
		// Runs while the session is connected. Each pass waits 0.05 seconds, so at most twenty
		// messages go out per second, and a message is sent only when a stick changed or the
		// rockets were tapped.
		while(GameKitManager.isConnected())
		{
			if (!iAmServer && serverPeerId != null)
			{
					if(joyLeft.dirty || joyRight.dirty || rocketTap > 0)
					{
							string controlData = string.Empty;
					
							Vector2 v2 = joyLeft.position;
							if(joyLeft.dirty)
							{
								// Positions go out as rounded thousandths: an x of 0.4567 becomes
								// 457 and is read back as 0.457. A stick that has not changed
								// sends 0,0,0.
								controlData += joyLeft.didTap + "," + Mathf.RoundToInt(v2.x*1000) + "," + Mathf.RoundToInt(v2.y*1000);
							}else{
								controlData +="0,0,0";
							}
							joyLeft.didTap = 0;
							joyLeft.dirty = false;
					
							v2 = joyRight.position;
							if(joyRight.dirty)
							{
								controlData += "," + joyRight.didTap + "," + Mathf.RoundToInt(v2.x*1000) + "," + Mathf.RoundToInt(v2.y*1000);
							}else{
								controlData +=",0,0,0";
							}
							joyRight.didTap = 0;
							joyRight.dirty = false;
							// Eight fields in all: left tap, x, y, right tap, x, y, rocket taps,
							// slot index.
							controlData += "," + rocketTap + "," + myIndex;
							rocketTap = 0;
							GameKitBinding.sendMessageToPeers(serverPeerId, "GKController","recvControlFromClient", controlData, false);
					}
			}
			yield return new WaitForSeconds(0.05f);
			
		}
		Debug.Log("done sending touches due to lack of peers");
	}

	
	public override void recvControlFromClient(string param)
	{
		string[] values = param.Split(',');
		// Messages with any other field count are dropped; the slot index is the eighth field.
		if(values.Length==8)
		{
			int idx = int.Parse(values[values.Length-1]);
			if(idx < 0 || idx >= playerControllers.Length)
				return;
			if(controllerActive < 0 || idx == controllerActive)
			{
				
				if(idx < guiTextFieldControllers.Length)
					guiTextFieldControllers[idx].text = param;
				guiTextFieldControllers[2].text = playerControllers[idx] + "";
				if(playerControllers[idx] != -1)
				{
					// The thousandths are scaled back by 0.001 before being handed to the
					// joysticks of the player this slot drives.
					Vector2 v2 = new Vector2(float.Parse(values[1])*0.001f, float.Parse(values[2])*0.001f);
					remotes[playerControllers[idx]].joyLeft.SetTarget(v2, int.Parse(values[0]));
					
					v2 = new Vector2(float.Parse(values[4])*0.001f, float.Parse(values[5])*0.001f);
					remotes[playerControllers[idx]].joyRight.SetTarget(v2, int.Parse(values[3]));
					
					remotes[playerControllers[idx]].mech.SetRocketTaps( int.Parse(values[6]) );
				}
			}
		}
	}
	
	public void DidTapRockets()
	{
		rocketTap++;
	}
	
}
