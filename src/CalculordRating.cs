using UnityEngine;

/// <summary>
/// Held by the battle (BattleMgr.calculordRatingMgr); nothing calls it.
/// </summary>
public class CalculordRating : MonoBehaviour {
}
