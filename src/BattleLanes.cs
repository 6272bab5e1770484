/*
 * Manages three lanes of zones. Awake indexes each lane's serialized zone list by lane and ZoneID.
 * InitLayout scales margins and zone height from the screen height left above the bottom
 * dashboard, places the lanes and their container, and sizes each zone through LayoutLane. It then
 * puts each lane button on its lane's BlueTube zone. Reset resets every non-null zone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleLanes : MonoBehaviour
{
	/// <summary>
	/// Lane, then zone id, to Zone; built in Awake from the three zone lists.
	/// </summary>
	public Dictionary<LaneID, Dictionary<ZoneID, Zone>> zoneDict { get; set; }
	public GameObject laneAGO;
	public GameObject laneBGO;
	public GameObject laneCGO;
	public List<Zone> zonesLaneA;
	public List<Zone> zonesLaneB;
	public List<Zone> zonesLaneC;
	public PackedSprite selectLaneSprite;
	public UIButton cancelButton;
	public LaneButton laneButtonA;
	public LaneButton laneButtonB;
	public LaneButton laneButtonC;
	public PackedSprite dashboardRightSprite;
	public PackedSprite dashboardBottomSprite;
	public float zoneButtonWidth { get; set; }
	public float zoneSpacing { get; set; }
	
	public void Awake()
	{
		zoneDict = new Dictionary<LaneID, Dictionary<ZoneID, Zone>>();

		zoneDict[LaneID.A] = new Dictionary<ZoneID, Zone>();
		zoneDict[LaneID.B] = new Dictionary<ZoneID, Zone>();
		zoneDict[LaneID.C] = new Dictionary<ZoneID, Zone>();
		
		// Each list must be ordered by ZoneID value and reach at least YellowBase.
		for (int i = (int)ZoneID.BlueBase; i <= (int)ZoneID.YellowBase; i++)
		{
			zoneDict[LaneID.A][(ZoneID)i] = zonesLaneA[i];
			zoneDict[LaneID.B][(ZoneID)i] = zonesLaneB[i];
			zoneDict[LaneID.C][(ZoneID)i] = zonesLaneC[i];
		}
	}
	
	public void InitLayout()
	{
		float borderWidth = 1.0f;
		float marginVertical = 24.0f;
		zoneSpacing = 1.0f;		
		
		float marginHoriz = 10.0f;
		float fixedLaneHeight = 106; // units
		float originalMarginVerticalUnits = 8f; // to make sure the old heights give consistent results
		float fixedZoneHeightUnits = 13;
		float fixedZoneMaxHeight = 19;
		
		float totalAvailableHeight = The.One.mainCamera.screenHeightMagnified
			- The.One.battleMgr.dashBottom.packedSprite.height
			- The.One.battleMgr.dashBottom.borderSprite.height;
		// Values are proportions of a 106-unit reference height. With 212 available units: margin
		// round(212*8/106)=16, zone height round(26)=26 capped to 19, vertical margin 48, so the
		// lanes sit at y 96, 48 and 0.
		originalMarginVerticalUnits = Mathf.Round(totalAvailableHeight * (originalMarginVerticalUnits / fixedLaneHeight));
		// Zone height is capped at fixedZoneMaxHeight (19).
		fixedZoneHeightUnits = Mathf.Min(fixedZoneMaxHeight, Mathf.Round(totalAvailableHeight * (fixedZoneHeightUnits / fixedLaneHeight)));
		marginVertical = Mathf.Round(totalAvailableHeight * (marginVertical / fixedLaneHeight));

		// position the lane game objects
		laneAGO.transform.localPosition = new Vector3(0, marginVertical * 2, 0);
		laneBGO.transform.localPosition = new Vector3(0, marginVertical * 1, 0);
		laneCGO.transform.localPosition = new Vector3(0, marginVertical * 0, 0);
		
		// position the tile container
		zoneButtonWidth = Mathf.Floor((The.One.mainCamera.screenWidthMagnified - dashboardRightSprite.width - borderWidth - (marginHoriz * 2f) - (zoneSpacing * 18f)) / 19.0f);
		// These two screen widths replace the computed width with fixed values.
		if (Screen.width == 1024) zoneButtonWidth = 21;
		if (Screen.width == 1136) zoneButtonWidth = 23;
		// x centres the container in the space left of the right dashboard; y sets its bottom just
		// above the bottom dashboard plus the scaled margin.
		transform.localPosition = new Vector3(
			(The.One.mainCamera.screenHalfWidthMagnified - Mathf.Round((The.One.mainCamera.screenWidthMagnified - dashboardRightSprite.width + borderWidth) / 2))  * -1
				, dashboardBottomSprite.height + borderWidth - The.One.mainCamera.screenHalfHeightMagnified + originalMarginVerticalUnits, -10);
				
		// position the individual tiles
		LayoutLane(LaneID.A, zonesLaneA, fixedZoneHeightUnits, zoneButtonWidth, zoneSpacing);
		LayoutLane(LaneID.B, zonesLaneB, fixedZoneHeightUnits, zoneButtonWidth, zoneSpacing);
		LayoutLane(LaneID.C, zonesLaneC, fixedZoneHeightUnits, zoneButtonWidth, zoneSpacing);
		
		// position the lane-selection buttons
		laneButtonA.transform.position = new Vector3(zonesLaneA[(int)ZoneID.BlueTube].transform.position.x, zonesLaneA[(int)ZoneID.BlueTube].transform.position.y, laneButtonA.transform.position.z);
		laneButtonB.transform.position = new Vector3(zonesLaneB[(int)ZoneID.BlueTube].transform.position.x, zonesLaneB[(int)ZoneID.BlueTube].transform.position.y, laneButtonB.transform.position.z);
		laneButtonC.transform.position = new Vector3(zonesLaneC[(int)ZoneID.BlueTube].transform.position.x, zonesLaneC[(int)ZoneID.BlueTube].transform.position.y, laneButtonC.transform.position.z);
		// The cancel button sits one vertical margin above lane A's button.
		cancelButton.transform.position = new Vector3(laneButtonA.transform.position.x, laneButtonA.transform.position.y + marginVertical, cancelButton.transform.position.z);
	}
	
	protected void LayoutLane(LaneID laneID, List<Zone> zones, float height, float width, float spacing)
	{
		for (int i = (int)ZoneID.BlueBase; i <= (int)ZoneID.YellowBase; i++)
		{
			Zone zone = zones[i];
			// Zones are placed relative to Midway, which lands at x 0; with width 21 and spacing
			// 1, the zone after it sits at 22.
			zone.transform.localPosition = new Vector3((i - (int)ZoneID.Midway) * (width + spacing), 0, 0);
			zone.LaneID = laneID;
			zone.ZoneID = (ZoneID)i;
			
			BTButton btButton = zone.GetComponent<BTButton>();
			if (btButton != null)
			{
				btButton.width = width;
				// An odd width shifts the button by half a unit in x, and an odd height sets y to
				// half a unit while keeping that x.
				if (width % 2 != 0) btButton.offset = new Vector3(0.5f, 0, 0);
				btButton.height = height;
				if( height % 2 != 0) btButton.offset = new Vector3( btButton.offset.x, 0.5f, 0);
				btButton.UpdateCamera();
			}
		}
	}
	
	public IEnumerator AnimateLanesAppearing()
	{
		// Yields one frame, then ends.
		yield return null;
	}
	
	public void Reset()
	{
		ResetZones(zonesLaneA);
		ResetZones(zonesLaneB);
		ResetZones(zonesLaneC);
	}
	
	public void ResetZones(List<Zone> zones)
	{
		// Null entries are skipped.
		for(int i = zones.Count - 1; i >= 0; i--)
		{
			if (zones[i] != null)
			{
				zones[i].Reset();
			}
		}
	}
}
