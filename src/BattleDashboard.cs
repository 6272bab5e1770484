/*
 * Forwards start-of-battle layout to the right-hand dashboard.
 */
using UnityEngine;
using System.Xml.Serialization;

public class BattleDashboard : MonoBehaviour
{
	public DashboardRight dashboardRight;
	
	public void InitLayout()
	{
		dashboardRight.InitLayout();
	}
}
