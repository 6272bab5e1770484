/*
 * Holds the scene references for the battle subsystems so others reach them through one object.
 * Start points the yellow speech bubble's button at the speech manager, and InitLayout passes
 * layout on to Battle.
 */
using UnityEngine;

public class BattleMgr : MonoBehaviour
{
	public Battle battle;
	public Battlefield battlefield;
	public BonusManager bonusMgr;
	public CalculordRating calculordRatingMgr;
	public CalculatorLogic calcLogic;
	public CardHand cardHand;
	public Dashboard dashboard;
	public DashboardRight dashRight;
	public DashboardTop dashTop;
	public DashboardBottom dashBottom;
	public GameObject CardHandGO;
	public CardHandYellow cardHandYellow;
	public CardPileManager cardPileMgr;
	public Commander CommanderBlue;
	public Commander CommanderYellow;
	public DeploymentManager deploymentMgr;
	public LaneSploder laneSploder;
	public PlayerAI AI;
	public ScoreManager scoreMgr;
	public TurnManager turnMgr;
	public Tutorial tutorialMgr;
	public Tactics tactics;
	public GameObject drawPileBlueGO;
	public GameObject drawPileYellowGO;
	public GameObject discardPileBlueGO;
	public GameObject discardPileYellowGO;
	public GameObject yellowBubbleGO;
	public SpriteText yellowSpriteText;
	
	public void Start()
	{
		// Requires a UIButton on yellowBubbleGO; taps on the bubble invoke their method on
		// The.One.speechMgr.
		yellowBubbleGO.GetComponent<UIButton>().scriptWithMethodToInvoke = The.One.speechMgr;
	}
	
	public void InitLayout()
	{
		battle.InitLayout();
	}
}
