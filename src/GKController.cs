/*
 * Keeps the shared connection state for a game where one device acts as server and the others act
 * as its controllers, driven by peer events raised by GameKitManager. Subclasses call _Awake from
 * Awake and _Start from Start: _Awake allocates the per-slot arrays and clears every slot, and
 * _Start subscribes the peer handlers that OnDestroy removes. On the server, a connecting peer
 * takes the first free slot, is recorded in peerControllerMap and is sent the server's id and its
 * slot by sendServerPeerId; on the controller, recvServerPeerId stores these and starts the
 * subclass control stream. The server binds slots to players through the list built by
 * ShowControllerList and SetPlayerController, and the virtual hooks at the end carry the
 * game-specific data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Base player data for the subclass profiles; the nickname label's text is what gets saved and
/// sent to the server.
/// </summary>
[Serializable]
public class PlayerProfile
{
		public SpriteText nickname;
}

public class GKController : MonoBehaviour
{
		//--Public--
		public GKManager gkm;
		public GUIText guiTextField, guiTextFieldTime;
		public GUIText[] guiTextFieldControllers;
		/// <summary>
		/// Chooses the role for every handler below: true on the device that accepts controllers,
		/// false on a controller device.
		/// </summary>
		public bool iAmServer;	
		/// <summary>
		/// Replaced in _Awake by eight colours indexed by controller slot, so any slot index used
		/// with it must stay below eight.
		/// </summary>
		public Color[] colorTable;
		/// <summary>
		/// Sizes playerControllers, activeControllers and controllerNicks in _Awake; changing it
		/// later leaves those arrays at their old size.
		/// </summary>
		public int numControllers = 8;
	
		//--Protected--
		protected string myPeerId;
		/// <summary>
		/// One-element recipient list holding the server's id on a controller device; null until
		/// recvServerPeerId runs and again after a disconnect.
		/// </summary>
		protected string[] serverPeerId;
		protected Color myColor;
		/// <summary>
		/// Slot that the server assigned to this controller device, or -1 when there is none.
		/// </summary>
		protected int myIndex;
		protected bool allowNewControllers;
		protected string[] controllerPeerIds;
		protected string[] controllerNicks;
		/// <summary>
		/// Player index driven by each controller slot, or -1 when the slot drives no player.
		/// </summary>
		protected int[] playerControllers;
		/// <summary>
		/// State of each slot: -1 free, 0 connected but on no player, 1 assigned to a player.
		/// </summary>
		protected int[] activeControllers;
		/// <summary>
		/// Server-side map from peer id to slot index; its Count is the number of connected
		/// controllers.
		/// </summary>
		protected Hashtable peerControllerMap;
				
		/// <summary>
		/// When negative, control messages from every slot are accepted; otherwise only messages
		/// from this slot are.
		/// </summary>
		protected int controllerActive;
		
		// Game OBJs
		public PackedSprite controlColor;	
		public SpriteText controlIndex;		
		public PackedSprite[] controlIcons;
		public UIButton[] playerControlIcons;
		
		public UIButton btnScan;
		/// <summary>
		/// When true, ShowControllerList offers only slots that are on no player or already on the
		/// chosen player.
		/// </summary>
		public bool uniqueControllers;
		public bool isGamePlaying;
		
		public UIScrollList ddlControllers;
		public UIListItem ddiController;
	
		public int GetNumControllers ()
		{
				return controllerPeerIds.Length;
		}
	
		/// <summary>
		/// Toggles the controller selected in ddlControllers on the given player. If the controller
		/// already drives this player, the player is released; otherwise the controller's earlier
		/// player is greyed first, and then this player is coloured and numbered. Example: slot 2
		/// on player 0 is then chosen for player 1, so player 0 shows grey and "-", and player 1
		/// shows colorTable[2] (blue) and "3". The list is emptied afterwards, including after an
		/// out-of-range index.
		/// </summary>
		public void SetPlayerController (int playerIndex)
		{
				UIListItem selectedItem = ddlControllers.SelectedItem as UIListItem;
				int controllerIndex = (int)selectedItem.Data;
				Debug.Log("controller index: " + controllerIndex);
			
				if (controllerIndex < playerControllers.Length) {
				
						if (playerIndex < playerControlIcons.Length) {
					
								if (playerControllers[controllerIndex] == playerIndex) {
										// Deselect icon
										clearPlayerData (controllerIndex);
										playerControllers [controllerIndex] = -1;
										activeControllers [controllerIndex] = 0;
										playerControlIcons [playerIndex].SetColor (Color.grey);
										playerControlIcons [playerIndex].Text = "-";
								} else {
										// Add icon
										if (playerControllers [controllerIndex] != -1) {
												// Releases the controller's previous player while
												// playerControllers still names it.
												clearPlayerData (controllerIndex);
												playerControlIcons [playerControllers [controllerIndex]].SetColor (Color.grey);
												playerControlIcons [playerControllers [controllerIndex]].Text = "-";
										}
										playerControllers [controllerIndex] = playerIndex;
										activeControllers [controllerIndex] = 1;
										playerControlIcons [playerIndex].SetColor (colorTable [controllerIndex]);
										playerControlIcons [playerIndex].Text = controllerIndex + 1 + "";
										// Runs after the assignment, because the hook reads the
										// new playerControllers entry.
										setPlayerData (controllerIndex);
								}
						} else {
								Debug.Log ("Player index out of bounds");
						}
				} else {
						Debug.Log ("Controller index out of bounds");
				}
		
				ddlControllers.ClearList (true);
		}
	
		/// <summary>
		/// Returns the first slot marked free (-1), or -1 when every slot is taken.
		/// </summary>
		protected int SpareController ()
		{
				for (int i = 0; i < activeControllers.Length; i++) {
						if (activeControllers [i] == -1) {
								return i;
						}
				}
		
				return -1;
		}
	
		/// <summary>
		/// Frees one slot. On the server, the icon of the player it drove (if any) and the slot's
		/// own icon turn grey; on both roles the slot is unassigned, marked free and its nick is
		/// emptied.
		/// </summary>
		protected void ClearController (int idx)
		{
				if (iAmServer) {
						if(playerControllers [idx] != -1)
						{
						playerControlIcons [playerControllers [idx]].SetColor (Color.grey);
						playerControlIcons [playerControllers [idx]].Text = "-";
						}
						controlIcons [idx].renderer.material.color = Color.grey;
				}
				playerControllers [idx] = -1;
				activeControllers [idx] = -1;
				controllerNicks [idx] = string.Empty;
		}
	
		protected void ClearAllControllers ()
		{
				// Needs the arrays sized in _Awake, since it walks every slot from 0 to
				// numControllers-1.
				for (int i = 0; i < numControllers; i++) {
						ClearController (i);
				}
		}
	
		
		/// <summary>
		/// Server-only toggle. The first call relabels the button Stop, allows new controllers and
		/// asks gkm for them; the next call relabels it Scan, after which connection requests are
		/// no longer accepted.
		/// </summary>
		public void SearchForControllers ()
		{
				if (iAmServer) {
						if (!allowNewControllers) {
								btnScan.Text = "Stop";
								allowNewControllers = true;				
								gkm.GetNewControllers ();
						} else {
								btnScan.Text = "Scan";
								allowNewControllers = false;
						}
				}
		}
		
		/// <summary>
		/// Fills ddlControllers with one item per connected slot that may go to player idx. Each
		/// item is labelled with the slot number plus one, tinted with the slot colour, and carries
		/// the slot index as Data for SetPlayerController to read.
		/// </summary>
		public void ShowControllerList (int idx)
		{
				int connectedCount = peerControllerMap.Count;
				for(int i=0;i<numControllers;i++)
				{	
						// Free slots are never offered.
						if (activeControllers [i] == -1) continue;
						if (uniqueControllers) {
								if ((activeControllers [i] == 0) || (idx == playerControllers [i])) {
										// if the controller is not active or active on the player
										UIListItem item = ddlControllers.CreateItem (ddiController.gameObject, "" + (i + 1)) as UIListItem;
										item.gameObject.layer = ddiController.gameObject.layer;
										item.renderer.material.color = colorTable [i];
										item.Data = i;
								}
						} else {
								UIListItem item = ddlControllers.CreateItem (ddiController.gameObject, "" + (i + 1)) as UIListItem;
								item.gameObject.layer = ddiController.gameObject.layer;
								item.renderer.material.color = colorTable [i];
								item.Data = i;
						}
				}
				// Height follows the connected count at 1.7 per controller: three connected give
				// 5.1, even when uniqueControllers lists fewer items.
				ddlControllers.viewableArea.y = (connectedCount) * 1.7f;
				ddlControllers.SetSelectedItem (0);

				ddlControllers.PositionItems();
		}
		
		//------------
		public void _Awake ()
		{
				myIndex = -1;
				myColor = Color.grey;
				myPeerId = string.Empty;
				serverPeerId = null;
				allowNewControllers = false;
				peerControllerMap = new Hashtable ();		
				controllerActive = -1;

				colorTable = new Color[] {
			Color.red, 
			Color.green, 
			Color.blue, 
			Color.black, 
			Color.yellow,
			Color.cyan,
			Color.magenta,
			Color.grey
		};
		
				if (iAmServer) {
						foreach (PackedSprite icon in controlIcons) {
								icon.renderer.material.color = Color.grey;
						}	
				} else {
						controlColor.renderer.material.color = Color.grey;
				}
		
				playerControllers = new int[numControllers];	
				activeControllers = new int[numControllers];			
				controllerNicks = new string[numControllers];
				// Marks every slot free, so that SpareController can hand out slots from 0 upward.
				ClearAllControllers ();
		}
		
		/// <summary>
		/// Subscribes to GameKitManager's static events; each subscription is removed in OnDestroy,
		/// so the events stop calling this component once it is destroyed.
		/// </summary>
		public void _Start ()
		{
				GameKitManager.peerConnected += onPeerConnected;
				GameKitManager.peerDisconnected += onPeerDisconnect;
				GameKitManager.peerPickerCancelled += onPeerPickerCanceled;
				GameKitManager.peerBecameAvailable += peerBecameAvailable;
				GameKitManager.peerBecameUnavailable += peerBecameUnavailable;
				GameKitManager.receivedConnectionRequestFromPeer += receivedConnectionRequestFromPeer;
				GameKitManager.peerConnectedForVoiceChat += onPeerConnectedForVoiceChat;
				GameKitManager.peerDisconnectedFromVoiceChat += onPeerDisconnectedFromVoiceChat;
		}
		
		void OnDestroy ()
		{
				GameKitManager.peerConnected -= onPeerConnected;
				GameKitManager.peerDisconnected -= onPeerDisconnect;
				GameKitManager.peerPickerCancelled -= onPeerPickerCanceled;
				GameKitManager.peerBecameAvailable -= peerBecameAvailable;
				GameKitManager.peerBecameUnavailable -= peerBecameUnavailable;
				GameKitManager.receivedConnectionRequestFromPeer -= receivedConnectionRequestFromPeer;
				GameKitManager.peerConnectedForVoiceChat -= onPeerConnectedForVoiceChat;
				GameKitManager.peerDisconnectedFromVoiceChat -= onPeerDisconnectedFromVoiceChat;
		}
		
		//------------
		void receivedConnectionRequestFromPeer (string peerId)
		{
				// Requests are accepted only on the server and only while scanning; otherwise they
				// are just logged.
				if (iAmServer && allowNewControllers) {
						GameKitBinding.acceptConnectionFromPeer (peerId);
				}
				Debug.Log ("receivedConnectionRequestFromPeer: " + peerId);
		}
	
		void peerBecameAvailable (string peerId)
		{
				Debug.Log ("peerBecameAvailable: " + peerId);
		}
	
		void peerBecameUnavailable (string peerId)
		{
				Debug.Log ("peerBecameUnavailable: " + peerId);
		}
	
		/// <summary>
		/// On the server, a new peer takes the first free slot, which is marked connected but
		/// unassigned and has its icon set to the slot colour; a peer already in the map keeps its
		/// slot. Either way, the peer is then told the server's id and its slot. When no slot is
		/// free, the peer stays unmapped and is sent nothing.
		/// </summary>
		public void onPeerConnected (string peerId)
		{		
				guiTextField.text = "Peer connected: " + peerId;
				Debug.Log (("PeerConnected event fired with peerId: " + peerId));
		
				myPeerId = GameKitBinding.getPeerId ();
		
				if (iAmServer) {
						int pidx = -1;
						//Register player
						Debug.Log ("Registering controller...");
						if (!peerControllerMap.ContainsKey (peerId)) {
								pidx = SpareController ();
								if (pidx < 0) {
										Debug.Log ("No spare controller slots");
								} else {
										//Register controller
										Debug.Log ("New controller - " + peerId + " [" + pidx + "]");
										peerControllerMap.Add (peerId, pidx);			
										activeControllers [pidx] = 0;
										controlIcons [pidx].renderer.material.color = colorTable [pidx];
								}
						} else {
								pidx = (int)peerControllerMap [peerId];
								if (pidx < 0) {
										Debug.Log ("Peer connected, but we thought it already was connected but no colour, how??");
								} else {
										controlIcons [pidx].renderer.material.color = colorTable [pidx];
										Debug.Log ("Controller being reused");
								}
						}
				
						if (pidx >= 0) {
								sendServerPeerId (peerId, pidx);
						}
				}
		}
	
		/// <summary>
		/// A controller device drops its server, slot and colour, and StopAllCoroutines ends its
		/// control stream. The server clears the player data, frees the slot and forgets the peer.
		/// </summary>
		public void onPeerDisconnect (string peerId)
		{						
				guiTextField.text = "Peer disconnected: " + peerId;
				Debug.Log (("PeerDisconnected event fired with peerId: " + peerId));
		
				if (!iAmServer) {
						// Set our status to no controller - try to find a new server?
						serverPeerId = null;
						myIndex = -1;
						myColor = Color.grey;
						controlIndex.Text = "-";
						controlColor.renderer.material.color = myColor;
			
						// stop communication
						StopAllCoroutines ();
				} else if (peerControllerMap.ContainsKey (peerId)) {			
						// Unregister controller
						Debug.Log ("Unregistering controller - " + peerId + " [" + (int)peerControllerMap [peerId] + "]");
				
						// Must come before ClearController, which resets playerControllers to -1
						// and would make the hook return early.
						clearPlayerData ((int)peerControllerMap [peerId]);
						ClearController ((int)peerControllerMap [peerId]);
			
			
						// Removed last so that the lookups above still find the slot; on
						// reconnecting, the peer takes a free slot again.
						peerControllerMap.Remove (peerId);
			
				} else {
						Debug.Log ("We got a disconnect, but it isnt recorded as connected??");
				}
		}
	
		public void onPeerPickerCanceled ()
		{
				guiTextField.text = "PeerPicker cancelled";
				Debug.Log ("PeerPickerCancelled event fired ");
		}
	
		public void onPeerConnectedForVoiceChat (string peerId)
		{
				Debug.Log ("Peer connected for voice chat: " + peerId);
		}
	
		public void onPeerDisconnectedFromVoiceChat (string peerId)
		{
				Debug.Log ("Peer disconnected from voice chat: " + peerId);
		}
	
		//-------------
		void OnApplicationQuit ()
		{
				// Kill session if client
				if (!iAmServer) {
						// Only controller devices end the session when the application quits.
						gkm.InvalidateSession ();
				}
		}
	
		//--------
		public void sendServerPeerId (string toId, int idx)
		{
				// Inform controller of server's peer id
				string[] to = {toId};		
		
				// Sends "serverId,slot" to the one peer, where recvServerPeerId splits it at the
				// comma; slot 3, for example, is sent as "serverId,3".
				GameKitBinding.sendMessageToPeers (to, "GKController", "recvServerPeerId", GameKitBinding.getPeerId () + "," + idx, true);			
				// Writes to the third debug text, so guiTextFieldControllers needs at least three
				// entries.
				guiTextFieldControllers [2].text = GameKitBinding.getPeerId () + "," + idx;
		}
	
		//---
		public void recvServerPeerId (string param)
		{
				// Exactly two fields are handled and any other count is ignored. Example:
				// "serverId,2" sets myIndex to 2, shows "3", takes colorTable[2] (blue), starts
				// sendControlToServer and sends the profile to the server. An index outside
				// colorTable updates only the debug texts, and a non-numeric index makes int.Parse
				// throw.
				string[] values = param.Split (',');
				if (values.Length == 2) {
						serverPeerId = new string[]{values [0]};
						myIndex = int.Parse (values [1]);
						if (myIndex >= 0 && myIndex < colorTable.Length) {
								myColor = colorTable [myIndex];
								controlIndex.Text = (myIndex + 1) + "";
								controlColor.renderer.material.color = myColor;
								StartCoroutine (sendControlToServer ());
								sendPlayerDetails (serverPeerId);
						}			
			
						guiTextFieldControllers [1].text = values [0];
						guiTextFieldControllers [2].text = values [1];
				}	
		}
	
		/// <summary>
		/// Called while playerControllers[idx] still names the player being released; the base does
		/// nothing.
		/// </summary>
		public virtual void clearPlayerData (int idx)
		{
				// Subclass implementation
		}
	
		/// <summary>
		/// Called once playerControllers[idx] holds the newly assigned player.
		/// </summary>
		public virtual void setPlayerData (int idx)
		{
				// Subclass implementation
		}
	
		/// <summary>
		/// Called by recvServerPeerId with the server as the recipient; the base sends nothing.
		/// </summary>
		public virtual void sendPlayerDetails (string[] to)
		{
				// Subclass implementation
		}
	
		public virtual void recvPlayerDetails (string param)
		{
				// Subclass implementation
		}
	
		/// <summary>
		/// Started by recvServerPeerId on a controller device; the base waits one second and ends.
		/// </summary>
		public virtual IEnumerator sendControlToServer ()
		{
				// Subclass implementation
				yield return new WaitForSeconds (1f);
		}
	
		/// <summary>
		/// Server-side handler for incoming control messages; the base ignores them.
		/// </summary>
		public virtual void recvControlFromClient (string param)
		{
				// Subclass implementation
		}
}
