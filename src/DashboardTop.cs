using UnityEngine;

/// <summary>
/// The top strip of the battle dashboard. Nothing reaches into it.
/// </summary>
public class DashboardTop : MonoBehaviour {
}
