/*
 * Static helpers that park objects below the view, center them, and flip a team.
 */
using UnityEngine;

public class Util {
	public static void MoveOffScreen( MonoBehaviour monoBehaviour ) {
		MoveOffScreen( monoBehaviour.gameObject );
	}

	public static void MoveOffScreen( MonoBehaviour monoBehaviour, float distance ) {
		MoveOffScreen( monoBehaviour.gameObject, distance );
	}

	public static void MoveOffScreen( GameObject go ) {
		MoveOffScreen( go, Screen.height );
	}

	/// <summary>
	/// Sets x to 0 and y to minus distance while keeping z, so depth ordering is unchanged; the
	/// overloads without a distance use Screen.height.
	/// </summary>
	public static void MoveOffScreen( GameObject go, float distance ) {
		go.transform.position = new Vector3( 0,
		                                     -distance,
		                                     go.transform.position.z );
	}

	public static void MoveOffParent( GameObject go ) {
		MoveOffParent( go, Screen.height );
	}

	/// <summary>
	/// Unlike MoveOffScreen, this works in parent space and keeps the local x.
	/// </summary>
	public static void MoveOffParent( GameObject go, float distance ) {
		go.transform.localPosition = new Vector3( go.transform.localPosition.x,
		                                          -distance,
		                                          go.transform.localPosition.z );
	}

	public static void CenterOnScreen( MonoBehaviour monoBehaviour ) {
		CenterOnScreen( monoBehaviour.gameObject );
	}

	public static void CenterOnScreen( GameObject go ) {
		go.transform.position = new Vector3( 0, 0, go.transform.position.z );
	}

	public static void CenterOnParent( MonoBehaviour monoBehaviour ) {
		CenterOnParent( monoBehaviour.gameObject );
	}
	
	public static void CenterOnParent( GameObject go ) {
		go.transform.localPosition = new Vector3( 0, 0, go.transform.localPosition.z );
	}

	/// <summary>
	/// Any value other than BlueTeam, including Team.None, yields BlueTeam.
	/// </summary>
	public static Team GetOtherTeam( Team team ) {
		if( team == Team.BlueTeam ) {
			return Team.YellowTeam;
		}
		else {
			return Team.BlueTeam;
		}
	}
}
