using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ControllerTests : GameTest
{
	/// <summary>
	/// Builds a new game object carrying a T and returns that component. The name matters only
	/// where a test looks the object up by name.
	/// </summary>
	static T Make<T>(string name = "o") where T : Component
	{
		return new GameObject(name, typeof(T)).GetComponent<T>();
	}

	/// <summary>
	/// Returns n separate components, each on its own game object, for the array fields; n of zero
	/// gives an empty array.
	/// </summary>
	static T[] Many<T>(int n) where T : Component
	{
		return Enumerable.Range(0, n).Select(i => Make<T>()).ToArray();
	}

	// One device's "GKController" with its inspector fields, run to its Start.
	static T Device<T>(bool server, Action<T> set) where T : GKController
	{
		T gk = null;
		EngineHost.Build(() =>
		{
			// Named GKController because Deliver finds the device by that name, and the messages
			// the devices send carry that object name.
			gk = Make<T>("GKController");
			gk.iAmServer = server;
			gk.gkm = Make<GKManager>();
			gk.guiTextField = Make<GUIText>();
			gk.guiTextFieldTime = Make<GUIText>();
			// The icon and button arrays have eight entries each, one per slot; the
			// ninth-controller test expects the host to hand out no more than eight slots.
			gk.guiTextFieldControllers = Many<GUIText>(3);
			gk.controlIcons = Many<PackedSprite>(8);
			gk.playerControlIcons = Many<UIButton>(8);
			gk.btnScan = Make<UIButton>();
			gk.ddlControllers = Make<UIScrollList>();
			// The list item template is registered as a prefab rather than left as a plain scene
			// object.
			gk.ddiController = EngineHost.MakePrefab(new GameObject("Item", typeof(UIListItem))).GetComponent<UIListItem>();
			gk.controlColor = Make<PackedSprite>();
			gk.controlIndex = Make<SpriteText>();
			set(gk);
		});
		// One 0.02 s step after the build lets the device run its start-up with every field
		// already assigned.
		EngineHost.Step(0.02f);
		return gk;
	}

	static GKController_MangaMechs Mechs(bool server)
	{
		// Adds the Manga Mechs fields: the device's own nickname and sticks, and for each remote
		// slot a label, two sticks and a mech. Each mech's rocket is a prefab, so rockets that
		// taps spawn can be counted as scrRocket objects.
		return Device<GKController_MangaMechs>(server, gk =>
		{
			gk.profile.nickname = Make<SpriteText>();
			gk.joyLeft = Make<scrJoystick>();
			gk.joyRight = Make<scrJoystick>();
			foreach (Remote_MangaMechs r in gk.remotes)
			{
				r.playerLabel = Make<SpriteText>();
				r.joyLeft = Make<scrJoystick>();
				r.joyRight = Make<scrJoystick>();
				r.mech = Make<scrMangaMechControl>();
				r.mech.target = new GameObject("Target").transform;
				r.mech.rocket = EngineHost.MakePrefab(new GameObject("Rocket", typeof(scrRocket))).GetComponent<scrRocket>();
			}
		});
	}

	static GKController_UnderSiege Siege(bool server)
	{
		// As Mechs, but for Under Siege: a catapult and a crossbow for the device itself and for
		// each remote slot.
		return Device<GKController_UnderSiege>(server, gk =>
		{
			gk.profile.nickname = Make<SpriteText>();
			gk.catapult = Make<scrCatapultBehaviour>();
			gk.crossbow = Make<scrCatapultBehaviour>();
			foreach (Remote_UnderSiege r in gk.remotes)
			{
				r.playerLabel = Make<SpriteText>();
				r.catapult = Make<scrCatapultBehaviour>();
				r.crossbow = Make<scrCatapultBehaviour>();
			}
		});
	}

	/// <summary>
	/// The most recent recorded send. Enumerable.Last throws when nothing was sent, so it is read
	/// only where a send is expected.
	/// </summary>
	static GameKitBinding.Message Last { get { return GameKitBinding.sent.Last(); } }

	// The link delivers a message to this device as the plugin would.
	static void Deliver(string method, string text)
	{
		GameObject.Find("GKController").SendMessage(method, text);
	}

	// The list's item texts, read by selecting each place in turn.
	static string[] Listed(UIScrollList list)
	{
		List<string> texts = new List<string>();
		// Selects index 0, 1, 2 and so on, using texts.Count as the next index, until SelectedItem
		// comes back null. The selection is left past the end, so a test that picks an entry
		// afterwards sets the selection again.
		for (list.SetSelectedItem(0); list.SelectedItem != null; list.SetSelectedItem(texts.Count)) texts.Add(list.SelectedItem.Text);
		return texts.ToArray();
	}

	static void Assign(GKController host, int player)
	{
		// Assigns whatever item the list has selected right after opening, which the tests take to
		// be the first controller offered.
		host.ShowControllerList(player);
		host.SetPlayerController(player);
	}

	[Fact]
	public void HostScanAcceptsAControllerGivesItASlotColourAndItsIdAndADisconnectFreesIt()
	{
		GKController_MangaMechs host = Mechs(true);
		// A request made before scanning starts is not accepted: afterwards accepted holds c1
		// only.
		GameKitManager.RaiseConnectionRequest("c0");
		host.SearchForControllers();
		Assert.Equal("Stop", host.btnScan.Text);
		Assert.Equal("controllers", GameKitBinding.session);
		Assert.True(GameKitBinding.sessionAsServer);
		GameKitManager.RaiseConnectionRequest("c1");
		// Connecting c1 gives it slot 0, turns icon 0 red and sends one message to c1 alone,
		// carrying the host's peer id and the slot: host,0.
		GameKitManager.RaisePeerConnected("c1");
		Assert.Equal(new[] { "c1" }, GameKitBinding.accepted);
		Assert.Equal(Color.red, host.controlIcons[0].renderer.material.color);
		GameKitBinding.Message m = GameKitBinding.sent.Single();
		Assert.Equal(new[] { "c1" }, m.peers);
		Assert.Equal("GKController/recvServerPeerId/host,0", m.objectName + "/" + m.method + "/" + m.text);

		// A second call stops the scan: the button reads Scan again and c2's request is not
		// accepted.
		host.SearchForControllers();
		GameKitManager.RaiseConnectionRequest("c2");
		Assert.Equal("Scan", host.btnScan.Text);
		Assert.Single(GameKitBinding.accepted);

		// Freeing slot 0 greys its icon. Then c3 takes slot 0 and the returning c1 gets slot 1, so
		// a slot goes to whoever connects next.
		GameKitManager.RaisePeerDisconnected("c1");
		Assert.Equal(Color.grey, host.controlIcons[0].renderer.material.color);
		GameKitManager.RaisePeerConnected("c3");
		Assert.Equal("host,0", Last.text);
		GameKitManager.RaisePeerConnected("c1");
		Assert.Equal("host,1", Last.text);
		// Quitting leaves the session up. Only destroying the host stops the replies, so c4 gets
		// nothing and the count stays at three: c1, c3 and c1 again.
		EngineHost.SendToAll("OnApplicationQuit", null);
		Assert.Equal("controllers", GameKitBinding.session);
		UnityEngine.Object.Destroy(host.gameObject);
		EngineHost.Step(0.02f);
		GameKitManager.RaisePeerConnected("c4");
		Assert.Equal(3, GameKitBinding.sent.Count);
	}

	[Fact]
	public void HostListsItsControllersAndAssignsOneToAPlayerAndBack()
	{
		GKController_MangaMechs host = Mechs(true);
		// With uniqueControllers on, the list opened later for player 2 starts at controller 2,
		// not at the one already given to player 1.
		host.uniqueControllers = true;
		GameKitManager.RaisePeerConnected("c1");
		GameKitManager.RaisePeerConnected("c2");
		// Ann,0 comes from the controller in slot 0 before it drives any player; the name appears
		// once that controller is assigned.
		Deliver("recvPlayerDetails", "Ann,0");
		// The list opens with its first entry selected and tinted red, slot 0's colour. Entries
		// show the slot number plus one, so slots 0 and 1 read 1 and 2.
		host.ShowControllerList(1);
		Assert.Equal(Color.red, host.ddlControllers.SelectedItem.renderer.material.color);
		Assert.Equal(new[] { "1", "2" }, Listed(host.ddlControllers));
		host.ddlControllers.SetSelectedItem(0);
		host.SetPlayerController(1);
		Assert.Empty(Listed(host.ddlControllers));
		Assert.Equal("1", host.playerControlIcons[1].Text);
		Assert.Equal(Color.red, host.playerControlIcons[1].color);
		Assert.Equal("Ann", host.remotes[1].playerLabel.Text);
		// A later details message from the same slot renames player 1 at once.
		Deliver("recvPlayerDetails", "Bea,0");
		Assert.Equal("Bea", host.remotes[1].playerLabel.Text);

		host.ShowControllerList(2);
		Assert.Equal("2", host.ddlControllers.SelectedItem.Text);
		host.SetPlayerController(2);
		// Once player 2 holds controller 2 and player 1 holds controller 1, assigning player 1
		// again leaves it with no controller. Its button shows - in grey and its label falls back
		// to Player.
		Assign(host, 1);
		Assert.Equal("-", host.playerControlIcons[1].Text);
		Assert.Equal(Color.grey, host.playerControlIcons[1].color);
		Assert.Equal("Player", host.remotes[1].playerLabel.Text);
		Assert.Equal("2", host.playerControlIcons[2].Text);
	}

	[Fact]
	public void AnUnassignedControllerLeavingTouchesNoPlayerIconAndFreesItsSlot()
	{
		GKController_MangaMechs host = Mechs(true);
		// Only three player buttons exist here, so player 2 has the last one.
		host.playerControlIcons = host.playerControlIcons.Take(3).ToArray();
		// c0 to c3 take slots 0 to 3. List item 1 is slot 1, shown as 2, and it goes to player 2.
		for (int i = 0; i < 4; i++) GameKitManager.RaisePeerConnected("c" + i);
		host.ShowControllerList(2);
		host.ddlControllers.SetSelectedItem(1);
		host.SetPlayerController(2);
		// c2 sits in slot 2 but drives no player, so its leaving leaves player 2's button at 2.
		// Then c3 leaves, c4 refills slot 2 and c5 gets slot 3.
		GameKitManager.RaisePeerDisconnected("c2");
		Assert.Equal("2", host.playerControlIcons[2].Text);
		GameKitManager.RaisePeerDisconnected("c3");
		GameKitManager.RaisePeerConnected("c4");
		GameKitManager.RaisePeerConnected("c5");
		Assert.Equal("host,3", Last.text);
	}

	[Fact]
	public void TheListOffersEveryConnectedControllerWhateverItsSlot()
	{
		GKController_MangaMechs host = Mechs(true);
		host.uniqueControllers = true;
		for (int i = 1; i <= 3; i++) GameKitManager.RaisePeerConnected("c" + i);
		// c1 leaving frees slot 0; the list still offers c2 and c3 as 2 and 3.
		GameKitManager.RaisePeerDisconnected("c1");
		host.ShowControllerList(0);
		Assert.Equal(new[] { "2", "3" }, Listed(host.ddlControllers));
	}

	[Fact]
	public void MechControllerTakesTheHostsIdSendsItsNickAndControlsWhichTheHostApplies()
	{
		// This pad's own peer id. The replayed host below puts c1 in slot 1 as well, so the
		// captured message fits there.
		GameKitBinding.localPeerId = "c1";
		GKController_MangaMechs pad = Mechs(false);
		GameKitManager.RaisePeerConnected("host");
		// Slot 1 shows as 2 in green, and the pad answers the host alone with its nickname and
		// slot. The nickname reads Player until one is entered.
		Deliver("recvServerPeerId", "host,1");
		Assert.Equal("2", pad.controlIndex.Text);
		Assert.Equal(Color.green, pad.controlColor.renderer.material.color);
		Assert.Equal("recvPlayerDetails/Player,1", Last.method + "/" + Last.text);
		Assert.Equal(new[] { "host" }, Last.peers);
		pad.profile.nickname.Text = "Ann";
		pad.PlayerNickEntered();
		Assert.Equal("Ann,1", Last.text);

		pad.joyLeft.SetTarget(new Vector2(0.5f, -0.25f), 1);
		pad.DidTapRockets();
		pad.DidTapRockets();
		// After 0.1 s the pad has sent its control state. Stick values are scaled by 1000 (0.5
		// gives 500, -0.25 gives -250), the 2 counts the two rocket taps and the last field is the
		// slot, 1.
		EngineHost.Run(0.1f);
		GameKitBinding.Message control = Last;
		Assert.Equal("recvControlFromClient/1,500,-250,0,0,0,2,1", control.method + "/" + control.text);
		int sent = GameKitBinding.sent.Count;
		EngineHost.Run(0.2f);
		// After the host leaves, the pad shows - in grey and sends nothing more, even with a tap
		// pending.
		GameKitManager.RaisePeerDisconnected("host");
		Assert.Equal("-", pad.controlIndex.Text);
		Assert.Equal(Color.grey, pad.controlColor.renderer.material.color);
		pad.DidTapRockets();
		EngineHost.Run(0.2f);
		Assert.Equal(sent, GameKitBinding.sent.Count);
		// A pad built afterwards starts with Ann, so the entered nickname outlives the device.
		Assert.Equal("Ann", Mechs(false).profile.nickname.Text);

		EngineHost.Reset();
		// After the reset, c0 and c1 take slots 0 and 1, and controller 2 (c1) is given to player
		// 3. The captured message, routed by its object name, then moves remote 3's left stick and
		// yields two rockets.
		GKController_MangaMechs host = Mechs(true);
		GameKitManager.RaisePeerConnected("c0");
		GameKitManager.RaisePeerConnected("c1");
		host.ShowControllerList(3);
		host.ddlControllers.SetSelectedItem(1);
		host.SetPlayerController(3);
		GameObject.Find(control.objectName).SendMessage(control.method, control.text);
		scrJoystick stick = host.remotes[3].joyLeft;
		// Compared to four decimal places, since 500 and -250 come back as 0.5 and -0.25 only up
		// to float rounding.
		Assert.Equal(0.5, stick.position.x, 4);
		Assert.Equal(-0.25, stick.position.y, 4);
		Assert.Equal(1, stick.didTap);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(scrRocket)).Length);
	}

	[Fact]
	public void SiegeControllerSendsCatapultAndCrossbowWhichTheHostApplies()
	{
		GameKitBinding.localPeerId = "c1";
		GKController_UnderSiege pad = Siege(false);
		GameKitManager.RaisePeerConnected("host");
		Deliver("recvServerPeerId", "host,0");
		// The catapult target goes out scaled by 1000 after a leading catapult flag of 1. The
		// crossbow's four fields and the slot are 0, and the pad clears dirty and didShoot once
		// sent.
		pad.catapult.SetTarget(new Vector3(1f, 2f, -3f), true);
		EngineHost.Run(0.15f);
		GameKitBinding.Message control = Last;
		Assert.Equal("recvControlFromClient/1,1000,2000,-3000,0,0,0,0,0", control.method + "/" + control.text);
		Assert.False(pad.catapult.dirty || pad.catapult.didShoot);

		EngineHost.Reset();
		GKController_UnderSiege host = Siege(true);
		// c1 alone connects, so it takes slot 0 and Assign gives it to player 0.
		GameKitManager.RaisePeerConnected("c1");
		Assign(host, 0);
		GameObject.Find(control.objectName).SendMessage(control.method, control.text);
		Assert.Equal(new Vector3(1f, 2f, -3f), host.remotes[0].catapult.weaponTarget);
		Assert.True(host.remotes[0].catapult.didShoot);
		Assert.False(host.remotes[0].crossbow.didShoot);
		// Only eight fields instead of nine, so the message is dropped and the catapult target
		// stays put.
		Deliver("recvControlFromClient", "1,9000,0,0,0,0,0,0");
		Assert.Equal(new Vector3(1f, 2f, -3f), host.remotes[0].catapult.weaponTarget);
		// Nine fields with the crossbow flag set: 4000,0,5000 aims the crossbow at (4, 0, 5) and
		// fires it.
		Deliver("recvControlFromClient", "0,0,0,0,1,4000,0,5000,0");
		Assert.Equal(new Vector3(4f, 0f, 5f), host.remotes[0].crossbow.weaponTarget);
		Assert.True(host.remotes[0].crossbow.didShoot);
	}

	[Fact]
	public void ConnectButtonJoinsAndLeavesTheSessionAfterItsDebounceAndStartupJoinsAtStart()
	{
		ControllerActivation button = null;
		EngineHost.Build(() =>
		{
			button = Make<ControllerActivation>();
			button.gkm = Make<GKManager>();
			button.ezguiBtn = Make<UIButton>();
		});
		// Pressed by message, as the UI would. The first press joins the controllers session as a
		// client and relabels the button Disconnect.
		button.gameObject.SendMessage("DoBtnPress");
		Assert.Equal("Disconnect", button.ezguiBtn.Text);
		Assert.Equal("controllers", GameKitBinding.session);
		Assert.False(GameKitBinding.sessionAsServer);
		EngineHost.Run(0.5f);
		// A press 0.5 s after the one that took effect is ignored; the next, another 0.5 s on,
		// leaves the session.
		button.gameObject.SendMessage("DoBtnPress");
		Assert.Equal("Disconnect", button.ezguiBtn.Text);
		EngineHost.Run(0.5f);
		button.gameObject.SendMessage("DoBtnPress");
		Assert.Equal("Connect", button.ezguiBtn.Text);
		Assert.Null(GameKitBinding.session);

		// ControllerStartup joins on its first frame, not while it is being built. Quitting
		// afterwards, with a controller device present, leaves no session.
		EngineHost.Build(() => Make<ControllerStartup>().gkm = button.gkm);
		Assert.Null(GameKitBinding.session);
		EngineHost.Step(0.02f);
		Assert.Equal("controllers", GameKitBinding.session);
		Mechs(false);
		EngineHost.SendToAll("OnApplicationQuit", null);
		Assert.Null(GameKitBinding.session);
	}

	[Fact]
	public void HostHasNoSlotForANinthControllerKeepsAReturningOnesAndIgnoresBadIndexesAndMessages()
	{
		GKController_MangaMechs host = Mechs(true);
		// Nine connections give eight messages: slots run 0 to 7 and c8 gets none.
		for (int i = 0; i < 9; i++) GameKitManager.RaisePeerConnected("c" + i);
		Assert.Equal(8, GameKitBinding.sent.Count);
		Assert.DoesNotContain(GameKitBinding.sent, m => m.peers[0] == "c8");
		// c3 connecting again keeps slot 3, and c8 leaving without a slot changes nothing.
		GameKitManager.RaisePeerConnected("c3");
		Assert.Equal("host,3", Last.text);
		GameKitManager.RaisePeerDisconnected("c8");

		// Player 8 is out of range and is skipped; player 1 gets c0, the first controller offered.
		Assign(host, 8);
		Assign(host, 1);
		// These name slot 8 or slot -1, or carry only seven fields, so none reaches player 1: its
		// label stays empty, its stick clean and no rocket appears.
		Deliver("recvPlayerDetails", "Ann,8");
		Deliver("recvControlFromClient", "1,500,500,0,0,0,1,8");
		Deliver("recvControlFromClient", "1,500,500,0,0,0,1,-1");
		Deliver("recvControlFromClient", "1,500,500,0,0,0,0");
		Assert.Equal("", host.remotes[1].playerLabel.Text);
		Assert.False(host.remotes[1].joyLeft.dirty);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(scrRocket)));

		// c0 leaving unassigns player 1, and its label returns to Player.
		GameKitManager.RaisePeerDisconnected("c0");
		Assert.Equal("-", host.playerControlIcons[1].Text);
		Assert.Equal("Player", host.remotes[1].playerLabel.Text);
	}

	[Fact]
	public void ControllerGivenAnIndexOutOfRangeStaysGreyAndSendsNothing()
	{
		GKController_MangaMechs pad = Mechs(false);
		GameKitManager.RaisePeerConnected("host");
		// Slot 8 and slot -1 are both refused. The index text stays empty and the colour grey, and
		// the moved stick sends nothing, not even a nickname reply.
		Deliver("recvServerPeerId", "host,8");
		Deliver("recvServerPeerId", "host,-1");
		pad.joyLeft.SetTarget(new Vector2(1f, 1f), 1);
		EngineHost.Run(0.2f);
		Assert.Equal("", pad.controlIndex.Text);
		Assert.Equal(Color.grey, pad.controlColor.renderer.material.color);
		Assert.Empty(GameKitBinding.sent);
	}
}
