/*
 * Sets up the battle's opening layout. It lays out the dashboard, then builds the opposing
 * commander's prefab from its name and moves that prefab's avatar into the yellow avatar frame.
 * Outside the tutorial it also moves the prefab's background under this object. It then passes the
 * commander avatar to the yellow commander.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Battle : MonoBehaviour
{
	public BattleMgr battleMgr;
	public BattleDashboard dashboard;
	public GameObject avatarFrameYellow;
	
	// Positions children of Battle for start of battle.
	public void InitLayout()
	{
		dashboard.InitLayout();
		GameObject commanderGOYellow = (GameObject)Instantiate(Resources.Load("Prefabs/Commanders/" + The.One.gameMgr.opposingCommanderPrefabName));
		CommanderAssets commanderAssets = commanderGOYellow.GetComponent<CommanderAssets>();	
		
		commanderAssets.avatar.transform.parent = avatarFrameYellow.transform;
		commanderAssets.avatar.transform.localPosition = new Vector3(-40.0f, -41.0f, -10.0f);
		if (!The.One.gameMgr.isTutorial)
		{
			commanderAssets.background.transform.parent = transform;
			commanderAssets.background.transform.position = new Vector3(dashboard.dashboardRight.borderSprite.transform.position.x - 1.0f, dashboard.dashboardRight.dashboardBottom.borderSprite.transform.position.y + 1.0f, 0);
		}
		// The avatar was re-parented out of the prefab root above, so destroying the root leaves
		// it in place; in the tutorial the background stays a child and goes with the root.
		Destroy(commanderGOYellow);
		
		battleMgr.CommanderYellow.avatar = commanderAssets.commanderAvatar;
	}
}
