using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Runs the scripted first battle as one coroutine, DoTutorial. Battle events call the public
/// handlers below, and each handler acts only when _step is at the matching number. Fast branches
/// feed the same input through the managers instead of waiting for taps.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public enum TutorialMode
	{
		Normal,
		Fast
	}
	
	/// <summary>
	/// Starts as Normal and is put back to Normal near the end of DoTutorial. Fast branches skip
	/// speech and supply scripted input.
	/// </summary>
	private TutorialMode _mode = TutorialMode.Normal;
	public TutorialMode tutMode
	{
		get { return _mode; }
	}
	
	public PlayerAI gunnyAI;
	
	/// <summary>
	/// Step counter for the script. Every wait below compares against a fixed _step number, so each
	/// branch must advance it the same number of times in both modes. Otherwise the event handlers
	/// act at the wrong step.
	/// </summary>
	private int _step = 1;
	private int _nextStep = 2;
	
	/// <summary>
	/// Counts C taps during step 18. Only the third tap triggers the hint; later taps do not repeat
	/// it.
	/// </summary>
	private int _clearsTappedOnStep18 = 0;
	
	/// <summary>
	/// Counts grunts finished during step 31. Reaching 2 advances the step.
	/// </summary>
	private int _gruntsDeployedOnStep31 = 0;
	
	/// <summary>
	/// Kept as fields so the event handlers and the final restore can toggle taps on these exact
	/// cards.
	/// </summary>
	private GameObject _blueGruntCardGO1;
	private GameObject _blueGruntCardGO2;
	private GameObject _blueGruntCardGO3;
	private GameObject _blueGruntCardGO4;
	private GameObject _blueGruntCardGO5;
	private GameObject _blueGungHoCardGO1;
	
	public void Reset()
	{
		// Also stops any Say and calculator DealCard coroutines started through this component.
		// _mode and the card fields are left as they are.
		StopAllCoroutines();
		_step = 1;
		_nextStep = 2;
		_clearsTappedOnStep18 = 0;
		_gruntsDeployedOnStep31 = 0;
		HideArrows();
	}
	
	// ************************************* TUTORIAL ******************************************** //
	public IEnumerator DoTutorial()
	{
		float xAdjust = 0;
		float yAdjust = 0;
		Vector3 arrowPos = Vector3.zero;
		
		// wait a frame just in case things need to initialize
		yield return null;
		
		// set tutorial complete, just in case they quit
		PlayerPrefs.SetInt("tutorial_complete", 1);
		// Written before any lesson runs, so quitting part-way still counts as completed.
		PlayerPrefs.Save();
		
		// One PRESS pointer, reused for every simulated card press in Fast mode.
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
	
		// Stays false through the scripted part and is set true only once control is handed back.
		The.One.gameMgr.tutorialIsOffTheRails = false;
		
		// set the turnMgr so calcLogic can said the numbers
		The.One.battleMgr.turnMgr.currentTeam = Team.YellowTeam;
		
		// make cosmo dealt his numbers first
		The.One.battleMgr.calcLogic.TurnStartedEventHandler(); 
		
		// Say line 1
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("AFTER HATE BIT'S ATTACK, YOU ARE THE LAST STAR NERD-- THE ONLY ONE LEFT WHO CAN USE CALCULORD CARDS!"));
			yield return StartCoroutine(TapToContinue());	
		}
		
		// Say line 2
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("EARTH IS GONE, THE GALAXY IS BEING EATEN, AND I HAVE FIVE MINUTES TO TURN YOU INTO A KILLIN' MACHINE! READY?"));
			yield return StartCoroutine(TapToContinue());
		}

		// Extra advance with no tap, taken in both modes. Removing it shifts every step number
		// checked below by one.
		ContinueWithoutTapping();
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("DUE TO SPACE TREACHERY, YOUR ENEMY WILL ALWAYS GO FIRST!"));
			yield return StartCoroutine(TapToContinue());
		}
		
		//*********///< STEP 1 -- DEPLOY YELLOW CARD ON YELLOW TURN
		
		// Yellow team draws a unit card
		GameObject gruntCardGO1 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.YellowTeam, "SMC GRUNT");
		CombatCardYellow gruntCombatCard1 = gruntCardGO1.GetComponent<CombatCardYellow>();
		The.One.expandedCard.Show(gruntCombatCard1.card, false, true);
		The.One.expandedCard.tapEnabled = false;
		
		// Lieut. says: WATCH ME DEPLOY A UNIT CARD-- IT PUTS A TROOP INTO THE FIELD TO FIGHT FOR ME!
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("WATCH ME DEPLOY A UNIT CARD-- IT PUTS A TROOP INTO THE FIELD TO FIGHT FOR ME!"));
			yield return StartCoroutine(TapToContinue());
		}
	
		// set phase to deployment
		The.One.battleMgr.turnMgr.phase = TurnManager.Phase.Deployment;
		
		// Deploy the card
		The.One.expandedCard.Hide();
		// DeployTroop is yielded so the troop is fully placed before its sprite taps are disabled.
		yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(gruntCombatCard1.card, LaneID.C));
		DisableAllTroopSpriteTaps();
		ContinueWithoutTapping();

		// Yellow team draws a unit card
		GameObject gruntCardGO2 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.YellowTeam, "SMC GRUNT");
		CombatCardYellow gruntCombatCard2 = gruntCardGO2.GetComponent<CombatCardYellow>();
		The.One.expandedCard.Show(gruntCombatCard2.card, false, true);
		The.One.expandedCard.tapEnabled = false;
		
		//Lieut. says: DEPLOY AS MANY CARDS AS POSSIBLE
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("DURING A TURN, YOU WANT TO DEPLOY AS MANY CARDS AS POSSIBLE. I'M DEPLOYING A SECOND GRUNT!"));
			yield return StartCoroutine(TapToContinue());
		}
		
		// Deploy the card
		The.One.expandedCard.Hide();
		yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(gruntCombatCard2.card, LaneID.C));
		DisableAllTroopSpriteTaps();

		// Lieut. says: WHEN YOU END YOUR TURN, ALL YOUR TROOPS MOVE FORWARD. 
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("WHEN YOU END YOUR TURN, ALL YOUR TROOPS MOVE FORWARD. IF THEY HIT SOMETHING, THEY START SHOOTING!"));
			yield return StartCoroutine(TapToContinue());
		}
		
		//  ..and actually advance them.
		yield return StartCoroutine(The.One.battleMgr.battlefield.AdvanceTroops());
		
		// Lieut. says: YOUR TURN!
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("OKAY, YOUR TURN, RECRUIT! LET'S SEE IF YOU CAN DEPLOY CARDS OF YOUR OWN."));
			yield return StartCoroutine(TapToContinue());
		}
		
		/////// ============================================ //////////			
		/////// ==== BEGIN STUFF NECESSARY ADVANCED TUTORIAL === //////////			
		//*********///< STEP 2 -- TEACH YOU HOW TO DEPLOY UNITS

		// Set turn manager to Blue
		The.One.battleMgr.turnMgr.currentTeam = Team.BlueTeam;
		
		// draw 1 single card....
		_blueGruntCardGO1 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.BlueTeam, "SMC GRUNT");
		
		// ...and 2 cards to deploy next....
		_blueGruntCardGO2 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.BlueTeam, "SMC GRUNT");
		_blueGruntCardGO3 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.BlueTeam, "SMC GRUNT");

		// Now draw the cards into your hand
		The.One.battleMgr.cardHand.DealCard(_blueGruntCardGO1, CardHand.CardSlot.TopLeft, true);
		The.One.battleMgr.cardHand.DealCard(_blueGruntCardGO2, CardHand.CardSlot.TopCenter, true);
		The.One.battleMgr.cardHand.DealCard(_blueGruntCardGO3, CardHand.CardSlot.TopRight, true);

		// no card can be deployed yet
		_blueGruntCardGO1.GetComponent<CombatCard>().tapEnabled = false;
		_blueGruntCardGO2.GetComponent<CombatCard>().tapEnabled = false;
		_blueGruntCardGO3.GetComponent<CombatCard>().tapEnabled = false;

		// don't let the player use expandedCard
		_blueGruntCardGO1.GetComponent<CombatCard>().doubleTapEnabled = false;
		_blueGruntCardGO2.GetComponent<CombatCard>().doubleTapEnabled = false;
		_blueGruntCardGO3.GetComponent<CombatCard>().doubleTapEnabled = false;
		
		// Lieut. says: HOW TO DEPLOY CARDS
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("USE YOUR CALCULATOR TO MAKE CARD COSTS! SMC GRUNTS COST 2-- EASY! HIT THAT 2 AND DEPLOY ONE!"));
		}

		// get the calculord going
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.TopLeft, 10, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.TopCenter, 4, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.TopRight, 3, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.MiddleLeft, 2, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.MiddleCenter, 3, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.MiddleRight, 1, true));	
		
		// wait until the calculord is complete to proceed
		while (The.One.battleMgr.calcLogic.spawningNumerals > 0)
		{
			yield return null;
		}
		
		// tutorial wants you to hit the 2
		xAdjust = 0;
		
		// Places the arrow just below the MiddleLeft numeral, which is the 2 unlocked
		// below. With a height of 40 this gives ceil(-20) − 14 = −34.
		yAdjust =  Mathf.Ceil(-The.One.battleMgr.calcLogic.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.MiddleLeft].height / 2f) - 14;
		arrowPos = The.One.battleMgr.calcLogic.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.MiddleLeft].transform.position + new Vector3(xAdjust, yAdjust, 0f);			
		ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));

		// allow the player to only hit the 2...
		The.One.battleMgr.calcLogic.DisableAllNumerals();
		The.One.battleMgr.calcLogic.EnableTapForNumeral(CalculatorLogic.CardSlot.MiddleLeft);
		
		// and disable all lanes for now
		The.One.battleMgr.deploymentMgr.laneButtonA.tapEnabled = false;
		The.One.battleMgr.deploymentMgr.laneButtonB.tapEnabled = false;
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = false;
			
		yield return null;					
		
		if (_mode == TutorialMode.Fast)
		{
			// Fast mode taps the 2 directly. It then enables and presses the grunt that the
			// step-10 numeral handler would unlock, which sets nextCardToDeploy.
			The.One.battleMgr.calcLogic.NumeralTapped(The.One.battleMgr.calcLogic.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.MiddleLeft]);
			
			_blueGruntCardGO3.GetComponent<CombatCard>().tapEnabled = true;
			_blueGruntCardGO3.GetComponent<CombatCard>().InputDelegate(ref ptr);
		}
		
		// wait until a card has been chosen to deploy
		while (The.One.battleMgr.deploymentMgr.nextCardToDeploy == null)
		{
			yield return null;
		}
	
		// Moves from step 10 to 11, where the lane and deployment handlers take over.
		ContinueWithoutTapping();
		
		// disable taps on all grunt cards
		_blueGruntCardGO1.GetComponent<CombatCard>().tapEnabled = false;
		_blueGruntCardGO2.GetComponent<CombatCard>().tapEnabled = false;
		_blueGruntCardGO3.GetComponent<CombatCard>().tapEnabled = false;

		// Lieut. says: UNITS OCCUPY ONE OF THREE LANES
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("UNITS OCCUPY ONE OF THREE LANES. YOU'VE GOT INCOMING IN LANE C, SO PUT YOUR GRUNT THERE TO DEFEND!"));
		}

		// enable tapping on lane C
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = true;
		
		// Show the arrow pointing at lane C
		xAdjust = The.One.battleMgr.battlefield.battleLanes.laneButtonC.buttonScript.width + 10;
		yAdjust = Mathf.Ceil(The.One.battleMgr.battlefield.battleLanes.laneButtonC.buttonScript.height / 2f);	
		arrowPos = The.One.battleMgr.battlefield.battleLanes.laneButtonC.transform.position + new Vector3(xAdjust, yAdjust, 0f);		
		ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 270f));
		
		if (_mode == TutorialMode.Fast)
		{
			// Finishing this deployment at step 11 makes FinishedDeployingTroopSpriteEventHandler
			// advance to 12. The wait below depends on that.
			The.One.battleMgr.deploymentMgr.LaneButtonTapped(LaneID.C);
		}

		// wait for next step
		while (_step == 11)
		{
			yield return null;
		}

		// Lieut. says: GOOD JOB!	
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("GOOD! NEVER LET ENEMY UNITS GET ALL THE WAY ACROSS THE BATTLEFIELD!"));
			yield return StartCoroutine(TapToContinue());
		}
		
		// Lieut. says: NUMBERS DISAPPEAR
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("NUMBERS DISAPPEAR AFTER YOU USE THEM, BUT YOU HAVE FIVE NUMERALS LEFT IN THAT CALCULATOR. LET'S USE THEM!"));
			yield return StartCoroutine(TapToContinue());
		}
			
		// Lieut. says: OTHER ARITHMETIC
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("IF YOU DON'T ALREADY HAVE A CARD'S COST, YOU CAN CALCULATE IT! TAP 3 MINUS 1 TO DEPLOY ANOTHER GRUNT."));
			yield return StartCoroutine(TapToContinue());
		}
		
		// Lane C was switched off by the step-11 handler and has to be re-enabled for the second
		// grunt. Only the 3 is unlocked; the subtract button and the 1 open up as each one is
		// tapped.
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = true;
		The.One.battleMgr.calcLogic.EnableTapForNumeral(CalculatorLogic.CardSlot.MiddleCenter);
		if (_mode == TutorialMode.Fast)
		{
			// Fast mode computes 3 − 1 = 2 with the MiddleCenter and MiddleRight numerals, then
			// deploys the second grunt to lane C.
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.MiddleCenter);
			The.One.battleMgr.dashboard.subtractButton.Tapped();
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.MiddleRight);
			_blueGruntCardGO2.GetComponent<CombatCard>().tapEnabled = true;
			_blueGruntCardGO2.GetComponent<CombatCard>().InputDelegate(ref ptr);
			The.One.battleMgr.deploymentMgr.LaneButtonTapped(LaneID.C);
		}
		else
		{
			// and point to the 3
			xAdjust = 0f;
			// Same placement as the first arrow, this time under the MiddleCenter numeral, index
			// 4, which holds the 3.
			yAdjust = -Mathf.Ceil(The.One.battleMgr.calcLogic.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.MiddleCenter].height/2f) - 14;	// 14f adjust for arrow width
			arrowPos = The.One.battleMgr.calcLogic.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.MiddleCenter].transform.position + new Vector3(xAdjust, yAdjust, 0f);	
			ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));
		}
		
		// wait til next step
		while (_step < 16)
		{
			yield return null;
		}
		
		// After step 16 the lane is locked again until the free-calculation lesson.
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = false;
		
	/////// ========================================== //////////			
	/////// ==== END STUFF NECESSARY ADVANCED TUTORIAL === //////////			
	/////// ========================================== //////////			
		
		// Lieut. says: LET'S SEE IF YOU REMEMBER 2ND GRADE!
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("WELL, LA DEE DA, BIG BRAIN! YOU REMEMBER 2ND GRADE! NOW LET'S SEE IF YOU CAN CALCULATE ONE LAST 2."));
			yield return StartCoroutine(TapToContinue());
		}
		
		// Lieut. says: - GIVE IT A TRY NOW!
		ContinueWithoutTapping();
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("GIVE IT A TRY NOW! IF YOU MAKE A CLUSTER@#$*, USE C TO RESET THE NUMBERS!"));
		}
	
		// enable all the numerals
		The.One.battleMgr.calcLogic.EnableAllNumerals();
		
		// enable math buttons
		The.One.battleMgr.dashboard.clearButton.controlIsEnabled = true;
		The.One.battleMgr.dashboard.addButton.controlIsEnabled = true;
		The.One.battleMgr.dashboard.subtractButton.controlIsEnabled = true; 
		The.One.battleMgr.dashboard.multiplyButton.controlIsEnabled = true; 
		
		// re-enable tapping on the grunt you really want to deploy
		_blueGruntCardGO1.GetComponent<CombatCard>().tapEnabled = true;
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = true;
		
		yield return null;		
		
		// Fast mode computes 3 × 4 − 10 = 2 from TopRight, TopCenter and TopLeft, the three
		// numerals still unused.
		if (_mode == TutorialMode.Fast)
		{
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.TopRight);
			The.One.battleMgr.dashboard.multiplyButton.Tapped();
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.TopCenter);
			The.One.battleMgr.dashboard.subtractButton.Tapped();
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.TopLeft);
			_blueGruntCardGO1.GetComponent<CombatCard>().InputDelegate(ref ptr);	
			The.One.battleMgr.deploymentMgr.LaneButtonTapped(LaneID.C);	
		}
		
		// wait til next step
		while (_step < 19)
		{
			yield return null;
		}
		
		// Lieut. says: MAYBE THIS GALAXY AIN'T DOOMED!
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("ALRIGHT THEN, STAR NERD! MAYBE THIS GALAXY AIN'T DOOMED AFTER ALL!"));
			yield return StartCoroutine(TapToContinue());
		}
		
		// Lieut. says: THIS IS HOW THEY FIGHT
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("LET'S TEACH YOU TO FIGHT! UNITS HAVE AP-- THIS IS HOW MUCH DAMAGE THEY DO PER TURN!"));
		}
		
		// pull up the grunt card
		_blueGruntCardGO1.GetComponent<CombatCard>().tapEnabled = false;
		The.One.expandedCard.Show(_blueGruntCardGO1.GetComponent<CombatCard>().card, false, true);
		The.One.expandedCard.tapEnabled = false;
		
		// point at AP in expanded card
		yAdjust = -34;
		xAdjust = -4;
		// Relies on a troop occupying the Blue7 zone of lane C. This arrow sits on the field unit
		// and the next one on the expanded card.
		arrowPos = The.One.battleMgr.battlefield.battleLanes.zonesLaneC[(int)ZoneID.Blue7].Occupant.transform.position + new Vector3(xAdjust, yAdjust, 0f);			
		ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));
		
		yAdjust = -97.0f;
		xAdjust = -66.0f;
		arrowPos = The.One.expandedCard.positioner.transform.position + new Vector3(xAdjust, yAdjust, 0f );
		ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));

		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(TapToContinue());
		}
		
		HideArrows();
		
		// Lieut. says: THEY ALSO HAVE HP-- THIS IS HOW MUCH DAMAGE THEY CAN TAKE!
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("THEY ALSO HAVE HP-- THIS IS HOW MUCH DAMAGE THEY CAN TAKE!"));			
		}
			
		// point at HP in expanded card
		xAdjust = 6;
		yAdjust = -34;
		arrowPos = The.One.battleMgr.battlefield.battleLanes.zonesLaneC[(int)ZoneID.Blue7].Occupant.transform.position + new Vector3(xAdjust, yAdjust, 0f);			
		ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));
		
		yAdjust = -97.0f;
		xAdjust = -39;
		arrowPos = The.One.expandedCard.positioner.transform.position + new Vector3(xAdjust, yAdjust, 0f );
		ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));

		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(TapToContinue());
		}
		
		HideArrows();
		
		The.One.expandedCard.Hide();
		
		// allow the user to touch the unit on the battlefield
		_blueGruntCardGO1.GetComponent<CombatCard>().tapEnabled = true;
		
		// Lieut. says: UNITS ATTACK DURING YOUR TURN
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("IT'S YOUR TURN RIGHT NOW, SO ONLY YOUR UNITS GET TO SHOOT!"));
			yield return StartCoroutine(TapToContinue());
		}
		
		// point at the troop on point in lane C
		yAdjust = 43;
		xAdjust = 0;
		arrowPos = The.One.battleMgr.battlefield.battleLanes.zonesLaneC[(int)ZoneID.Blue7].Occupant.transform.position + new Vector3(xAdjust, yAdjust, 0f);			
		ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 0f));
		
		// Lieut. says: POINT UNIT IS IMPORTANT
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("WHO YOU PUT ON POINT IS IMPORTANT-- ATTACKERS ALWAYS AIM FOR THE SUCKER IN FRONT!"));
			yield return StartCoroutine(TapToContinue());
		}
		HideArrows();

		// Lieut. says: ONE TARGET FOR ATTACK
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("ATTACKS ONLY HIT 1 TARGET. NO MATTER HOW HARD YOU OVERKILL A UNIT, IT WON'T SCRATCH THE MAN BEHIND HIM!"));
			yield return StartCoroutine(TapToContinue());
		}
		
		// Lieut. says: HIT FIGHT WHEN DONE
		ContinueWithoutTapping();
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("WHEN YOU CAN'T DEPLOY ANY MORE CARDS, HIT THAT FIGHT BUTTON!"));
		}
	
		The.One.battleMgr.dashboard.fightButton.controlIsEnabled = true;
		xAdjust =  -The.One.battleMgr.dashboard.fightButton.width;
		yAdjust = 0;
		arrowPos = The.One.battleMgr.dashboard.fightButton.transform.position + new Vector3(xAdjust, yAdjust, 0f);			
		ShowArrowStraight(arrowPos, Quaternion.Euler(0f, 0f, 90f));
		
		if (_mode == TutorialMode.Fast)
		{
			The.One.battleMgr.dashboard.FightTapped();
		}
		
		// wait til next step
		while (_step < 27)
		{
			yield return null;
		}
		
		// Fight is enabled only for the step-26 wait, so it is switched off as soon as the
		// advancement has finished.
		The.One.battleMgr.dashboard.fightButton.controlIsEnabled = false;
		
		// Lieut. says: UNITS FIGHT ON THEIR OWN
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("YOUR UNITS ALL KNOW WHAT TO DO-- WHEN COMBAT STARTS YOU AIN'T GOTTA BABYSIT 'EM!"));
			yield return StartCoroutine(TapToContinue());
		}

		// let the battlefield do its thang
		yield return StartCoroutine(The.One.battleMgr.battlefield.DoCombats());
		
		// END YOUR TURN!!
		The.One.battleMgr.turnMgr.currentTeam = Team.YellowTeam;
		The.One.battleMgr.calcLogic.TurnStartedEventHandler();
		
		// Lieut. says: AND ANOTHER ONE! 	
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("IT'S MY TURN AGAIN-- HERE COMES A UNIT WITH A BIT MORE MUSCLE!"));
			yield return StartCoroutine(TapToContinue());					
		}
		
		// Yellow team draws Megatank
		GameObject megatankCardGO1 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.YellowTeam, "SMC P2 MEGATANK");
		CombatCardYellow megatankCombatCard1 = megatankCardGO1.GetComponent<CombatCardYellow>();
		The.One.expandedCard.Show(megatankCombatCard1.card, false, true);
		The.One.expandedCard.tapEnabled = false;
		
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			// Lieut. says: THIS MEGATANK DOESN'T @#*% AROUND, RECRUIT!
			yield return StartCoroutine(Say("THIS MEGATANK DOESN'T @#*% AROUND, RECRUIT! YOUR GRUNT ON POINT IS SPACE MANURE!"));
			yield return StartCoroutine(TapToContinue());		
		}
		
		// Deploy the card
		The.One.expandedCard.Hide();
		// Yellow's full turn is played out here, with deploy, advance and combat, before control
		// returns to Blue.
		yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(megatankCombatCard1.card, LaneID.C));
		DisableAllTroopSpriteTaps();
		yield return StartCoroutine(The.One.battleMgr.battlefield.AdvanceTroops());
		yield return StartCoroutine(The.One.battleMgr.battlefield.DoCombats());
		The.One.battleMgr.turnMgr.currentTeam = Team.BlueTeam;

		ContinueWithoutTapping();
		if (_mode != TutorialMode.Fast)
		{
			// Lieut. says: DEPLOY MORE UNITS
			yield return StartCoroutine(Say("REINFORCE THOSE MEN IN LANE C BEFORE I MULCH 'EM! FIRST, DEPLOY TWO MORE GRUNTS!"));
		}
		/////// ============================================ //////////
		/////// === END ADVANCED TUTORIAL STUFF === //////////			
		/////// ============================================ //////////
				
		// draw 2 single cards ...
		_blueGruntCardGO4 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.BlueTeam, "SMC GRUNT");
		_blueGruntCardGO5 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.BlueTeam, "SMC GRUNT");
		
		// ... and 1 for later
		_blueGungHoCardGO1 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.BlueTeam, "GUNG HO!");
		
		// Now draw the cards into your hand
		The.One.battleMgr.cardHand.DealCard(_blueGungHoCardGO1, CardHand.CardSlot.TopLeft, true);
		The.One.battleMgr.cardHand.DealCard(_blueGruntCardGO5, CardHand.CardSlot.TopCenter, true);
		The.One.battleMgr.cardHand.DealCard(_blueGruntCardGO4, CardHand.CardSlot.TopRight, true);

		// get the calculord going
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.TopLeft, 1, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.TopCenter, 3, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.TopRight, 2, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.MiddleLeft, 2, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.MiddleCenter, 4, true));
		StartCoroutine(The.One.battleMgr.calcLogic.DealCard(CalculatorLogic.CardSlot.MiddleRight, 2, true));	

		_blueGruntCardGO4.GetComponent<CombatCard>().tapEnabled = false;
		_blueGruntCardGO5.GetComponent<CombatCard>().tapEnabled = false;
		_blueGungHoCardGO1.GetComponent<CombatCard>().tapEnabled = false;
		
		_blueGruntCardGO4.GetComponent<CombatCard>().doubleTapEnabled = false;
		_blueGruntCardGO5.GetComponent<CombatCard>().doubleTapEnabled = false;
		_blueGungHoCardGO1.GetComponent<CombatCard>().doubleTapEnabled = false;
		
		// wait til the calcord is done
		while (The.One.battleMgr.calcLogic.spawningNumerals > 0)
		{
			yield return null;
		}

		// enable only the 2s
		The.One.battleMgr.calcLogic.DisableAllNumerals();
		
		// Only the three slots dealt a 2 are unlocked. A 2 is what makes the step-31 handler
		// enable the grunt cards.
		The.One.battleMgr.calcLogic.EnableTapForNumeral(CalculatorLogic.CardSlot.TopRight);
		The.One.battleMgr.calcLogic.EnableTapForNumeral(CalculatorLogic.CardSlot.MiddleLeft);
		The.One.battleMgr.calcLogic.EnableTapForNumeral(CalculatorLogic.CardSlot.MiddleRight);
		
		// force the player to deploy in lane C
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = true;
		
		yield return null;
		
		if (_mode == TutorialMode.Fast)
		{
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.MiddleRight);
			_blueGruntCardGO4.GetComponent<CombatCard>().tapEnabled = true;
			_blueGruntCardGO4.GetComponent<CombatCard>().InputDelegate(ref ptr);
			The.One.battleMgr.deploymentMgr.LaneButtonTapped(LaneID.C);
			
			// The second grunt is picked only after the first one's deployment has cleared
			// nextCardToDeploy.
			while (The.One.battleMgr.deploymentMgr.nextCardToDeploy != null)
			{
				yield return null;	
			}
	
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.TopRight);
			_blueGruntCardGO5.GetComponent<CombatCard>().tapEnabled = true;
			_blueGruntCardGO5.GetComponent<CombatCard>().InputDelegate(ref ptr);
			The.One.battleMgr.deploymentMgr.LaneButtonTapped(LaneID.C);			
		}
		
		// wait until the user deploys
		while (_step < 32)
		{
			yield return null;
		}
		
		// stop calculord
		The.One.battleMgr.calcLogic.DisableAllNumerals();
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = false;

		// Lieut. says: NOT DONE YET!
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("YOU AIN'T DONE YET! MY TANK HAS ARMOR! IT BLOCKS 1 DAMAGE EVERY TIME YOU HIT IT!"));
			
			// pull up megatank card
			The.One.expandedCard.Show(megatankCombatCard1.card, false, true);
			The.One.expandedCard.tapEnabled = false;
			
			// point at armor
			xAdjust = -102;
			yAdjust = -101;
			arrowPos = The.One.expandedCard.positioner.transform.position + new Vector3(xAdjust, yAdjust, 0f );
			ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 90f));	
		
			yield return StartCoroutine(TapToContinue());		
		}
		
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			HideArrows();
			
			// Lieut. says: EVEN 4 CANT TAKE IT OUT
			yield return StartCoroutine(Say("THAT MEANS EVEN ALL FOUR SMC GRUNTS CAN'T TAKE IT OUT! YOU NEED MORE AP!"));
			
			// hide megatank card
			The.One.expandedCard.Hide();
			
			yield return StartCoroutine(TapToContinue());		
		}
		
		// Lieut. says: GUNG HO CARD MAKES YOU STRONGER
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{	
			The.One.expandedCard.Show(_blueGungHoCardGO1.GetComponent<CombatCard>().card, false, true);
			The.One.expandedCard.tapEnabled = false;
			
			yield return StartCoroutine(Say("THAT GUNG HO CARD IS A TACTIC! IT'S NOT LIKE A UNIT-- IT TAKES EFFECT AND THEN DISAPPEARS!"));
			yield return StartCoroutine(TapToContinue());		
		}
		
		// Lieut. says: USE GUNG HO CARD ON LANE C
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{	
			The.One.expandedCard.Hide();		
			yield return StartCoroutine(Say("USE THAT TACTIC ON LANE C TO TOUGHEN UP THOSE GRUNTS!"));
			yield return StartCoroutine(TapToContinue());							
		}
		 
		// Deployment phase is set again before the tactic is played.
		The.One.battleMgr.turnMgr.phase = TurnManager.Phase.Deployment;
	
		// Lieut. says: ANOTHER THING
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("AND ANOTHER THING-- I NEED YOU TO FIND A WAY TO USE -ALL- YOUR NUMBERS TO DO IT!"));
		}
		
		/////// === BEGIN ADVANCED TUTORIAL STUFF === //////////			

		// the new card stays locked until one number is left (NumeralTappedEventHandler)
		_blueGungHoCardGO1.GetComponent<CombatCard>().tapEnabled = false;
		
		// enable the numbers
		The.One.battleMgr.calcLogic.EnableAllNumerals();
		
		// enable math buttons
		The.One.battleMgr.dashboard.clearButton.controlIsEnabled = true;
		The.One.battleMgr.dashboard.addButton.controlIsEnabled = true;
		The.One.battleMgr.dashboard.subtractButton.controlIsEnabled = true; 
		The.One.battleMgr.dashboard.multiplyButton.controlIsEnabled = true; 
		
		// let them deploy into lane C
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = true;

		yield return null;
		
		// Fast mode computes 4 × 2 + 3 + 1 = 12. This leaves one numeral, which is the condition
		// the step-36 handler checks, and then the Gung Ho card is played on lane C.
		if (_mode == TutorialMode.Fast)
		{
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.MiddleCenter);
			The.One.battleMgr.dashboard.multiplyButton.Tapped();
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.MiddleLeft);
			The.One.battleMgr.dashboard.addButton.Tapped();
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.TopCenter);
			The.One.battleMgr.dashboard.addButton.Tapped();
			The.One.battleMgr.calcLogic.TapNumeralButton(CalculatorLogic.CardSlot.TopLeft);
			
			_blueGungHoCardGO1.GetComponent<CombatCard>().InputDelegate(ref ptr);
			The.One.battleMgr.deploymentMgr.LaneButtonTapped(LaneID.C);
		}

		// wait til next step
		while (_step < 37)
		{
			yield return null;
		}
		
		// can't tap C lane
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = false;
		
		// force user to use fight button
		The.One.battleMgr.dashboard.clearButton.controlIsEnabled = false;
		The.One.battleMgr.dashboard.addButton.controlIsEnabled = false;
		The.One.battleMgr.dashboard.subtractButton.controlIsEnabled = false;
		The.One.battleMgr.dashboard.multiplyButton.controlIsEnabled = false;
	
		// Lieut. says: NICELY DONE!
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("NICELY DONE! HERE'S WHY YOU DID THAT: CLEARING YOUR #'S GIVES A CALCULORD BONUS AND ANOTHER SET OF #'S!"));
		}
		
		// show the calculord bonus
		The.One.battleMgr.bonusMgr.calculordBonusButton.gameObject.SetActive(true);
		The.One.battleMgr.calcLogic.isCalculord = true;
		
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(TapToContinue());		
		}

		// hide bonuses
		The.One.battleMgr.bonusMgr.HideAllBonuses();
		
		// Lieut. says: USE BONUSES OR YOU ARE DOOMED!
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("YOU CAN ONLY GET 1 CALCULORD BONUS PER TURN. DO IT EVERY TURN OR YOU MAY NOT DEPLOY ENOUGH CARDS TO WIN!"));
		}

		// deal them all out
		The.One.battleMgr.calcLogic.ResetAllNumerals();
		// Fresh numbers are dealt after the calculator is cleared. The wait below holds until
		// every numeral has spawned, before the numerals are disabled.
		The.One.battleMgr.calcLogic.Deal();
		
		// wait til it's done
		while (The.One.battleMgr.calcLogic.spawningNumerals > 0)
		{
			yield return null;
		}
	
		// turn off the numbers
		The.One.battleMgr.calcLogic.DisableAllNumerals();

		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(TapToContinue());		
		}

		// Lieut. says: NOW THAT ...
		if (_mode != TutorialMode.Fast)
		{
			yield return StartCoroutine(Say("NOW THAT ALL YOUR GRUNTS ARE HIGH-AP KILLING MACHINES, HIT THAT FIGHT BUTTON!"));		
		}
	
		The.One.battleMgr.dashboard.fightButton.controlIsEnabled = true;
		
		if (_mode == TutorialMode.Fast)
		{
			The.One.battleMgr.dashboard.FightTapped();
		}

		// wait til next step
		while (_step < 40)
		{
			yield return null;
		}
		
		// Same as the first fight: the button stays live only until the step-39 advancement
		// finishes.
		The.One.battleMgr.dashboard.fightButton.controlIsEnabled = false;
		
		yield return StartCoroutine(The.One.battleMgr.battlefield.DoCombats());
		
		// END YOUR TURN!!
		The.One.battleMgr.turnMgr.currentTeam = Team.YellowTeam;
		The.One.battleMgr.calcLogic.TurnStartedEventHandler();
		
		// Lieut. says: LOOK AT THOSE BOYS GO!
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("LOOK AT THEM POWERED UP BOYS GO TO WORK! THEY TOOK DOWN A TANK!"));
			yield return StartCoroutine(TapToContinue());		
		}

		// Lieut. says: DEFEND!
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("YOU ARE DOMINATING THAT LANE! IF I DON'T DEFEND THIS TURN, YOU'LL BE BLASTING MY BASE!"));
			yield return StartCoroutine(TapToContinue());		
		}
		
		// Yellow team draws Cosmo Knights
		GameObject cosmoKnightCardGO1 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.YellowTeam, "COSMO KNIGHT");
		GameObject cosmoKnightCardGO2 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.YellowTeam, "COSMO KNIGHT");
		
		CombatCardYellow cosmoKnightCombatCard1 = cosmoKnightCardGO1.GetComponent<CombatCardYellow>();
		CombatCardYellow cosmoKnightCombatCard2 = cosmoKnightCardGO2.GetComponent<CombatCardYellow>();
		
		// Deploy the card
		yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(cosmoKnightCombatCard1.card, LaneID.C));
		DisableAllTroopSpriteTaps();
		yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(cosmoKnightCombatCard2.card, LaneID.C));
		DisableAllTroopSpriteTaps();
		
		// Lieut. says: PUSH UNITS
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("GREEN CARDS ARE PUSH UNITS! NOT SO SCARY IN A GUNFIGHT, BUT THEY SHOVE ENEMIES BACK!"));
			yield return StartCoroutine(TapToContinue());		
		}
		
		// Draw 1 combat medic
		GameObject combatMedicCardGO1 = The.One.battleMgr.cardPileMgr.DrawSpecific(Team.YellowTeam, "COMBAT MEDIC");
		CombatCardYellow combatMedicCombatCard1 = combatMedicCardGO1.GetComponent<CombatCardYellow>();
		
		// Deploy Combat Medic
		yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(combatMedicCombatCard1.card, LaneID.C));
		DisableAllTroopSpriteTaps();
		
		// Lieut. says: COMBAT MEDIC IS BANDAGE
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("AND THIS UNIT HAS THE BANDAGE ABILITY! HE HELPS KEEP HIS FELLOW SOLDIERS ALIVE."));
			yield return StartCoroutine(TapToContinue());		
		}
		
		if (_mode != TutorialMode.Fast)
		{
			// Lieut. says: SHOW INTEL
			yield return StartCoroutine(Say("TRY DOUBLE-TAPPING A UNIT IN THE FIELD TO GET INTEL ABOUT ITS ABILITIES. UNITS DO ALL KINDS OF THINGS!"));
		}
		EnableAllTroopSpriteTaps();
		
		// Lieut. says: BONUS INTEL
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(TapToContinue());		
		}
		
		// Lieut. says: SHOW INTEL
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("YOU CAN ALSO DOUBLE-TAP CARDS IN YOUR HAND TO GET MORE INTEL."));
			yield return StartCoroutine(TapToContinue());		
		}

		// Lieut. says: THAT'S IT!
		if (_mode == TutorialMode.Fast)
		{
			ContinueWithoutTapping();
		}
		else
		{
			yield return StartCoroutine(Say("YOU GOT YOUR HEAD WRAPPED AROUND THIS? GOOD, BECAUSE YOU'RE ON YOUR OWN NOW, RECRUIT!"));
			yield return StartCoroutine(TapToContinue());		
		}
		
		// draw a card for both sides
		yield return StartCoroutine(The.One.battleMgr.cardHand.Deal());
		ContinueWithoutTapping();
		ContinueWithoutTapping();
		
		// switch mode back to normal
		_mode = TutorialMode.Normal;
		// With the two calls above, this third advance leaves _step at 50. The advancement phase
		// below raises it to 51 when it finishes. Because _mode is already
		// Normal, the closing lines always wait for real taps.
		ContinueWithoutTapping();
		
		/////// === END ADVANCED TUTORIAL STUFF === //////////			
		
		// STEP 51 IS THE END OF THE TUT!
		
		The.One.gameMgr.tutorialIsOffTheRails = true;
		
		// everything back to normal
		The.One.battleMgr.deploymentMgr.laneButtonA.tapEnabled = true;
		The.One.battleMgr.deploymentMgr.laneButtonB.tapEnabled = true;
		The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = true;
		
		// Every card field is dereferenced here, so all of them must have been drawn earlier in
		// this run. Reset does not clear them.
		_blueGruntCardGO1.GetComponent<CombatCard>().tapEnabled = true;
		_blueGruntCardGO2.GetComponent<CombatCard>().tapEnabled = true;
		_blueGruntCardGO3.GetComponent<CombatCard>().tapEnabled = true;
		_blueGruntCardGO4.GetComponent<CombatCard>().tapEnabled = true;
		_blueGruntCardGO5.GetComponent<CombatCard>().tapEnabled = true;
		_blueGungHoCardGO1.GetComponent<CombatCard>().tapEnabled = true;
		
		_blueGruntCardGO1.GetComponent<CombatCard>().doubleTapEnabled = true;
		_blueGruntCardGO2.GetComponent<CombatCard>().doubleTapEnabled = true;
		_blueGruntCardGO3.GetComponent<CombatCard>().doubleTapEnabled = true;
		_blueGruntCardGO4.GetComponent<CombatCard>().doubleTapEnabled = true;
		_blueGruntCardGO5.GetComponent<CombatCard>().doubleTapEnabled = true;
		_blueGungHoCardGO1.GetComponent<CombatCard>().doubleTapEnabled = true;
		
		The.One.battleMgr.calcLogic.EnableAllNumerals();
		
		// re-enable the dash
		The.One.battleMgr.dashboard.EnableAll();
		
		yield return null;
		
		// kick off the advancement phase after renabling the dash
		StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());

		// wait until the advancement phase has been completed
		while (_step < 51)
		{
			yield return null;
		}
		
		// kill all calc logic and header buttons
		The.One.battleMgr.calcLogic.DisableAllNumerals();
		The.One.battleMgr.dashboard.DisableAll();
		// After DisableAll, only the option button stays usable during the closing speech.
		The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
		
		yield return StartCoroutine(Say("YOU AIN'T ALL BAD, RECRUIT! LET'S GET YOU OUTFITTED WITH YOUR OWN DECK!"));	// step 51
		yield return StartCoroutine(TapToContinue());
		
		yield return StartCoroutine(Say("NOW HIT THE COSMOS-- BEAT RIVAL STAR NERDS, COLLECT MORE CARDS, AND POWER UP!"));	// step 52
		yield return StartCoroutine(TapToContinue());
		
		// The battle theme fades before the last line, so it has stopped by the time the battle
		// ends.
		The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeBattle);
		yield return StartCoroutine(Say("DISMISSED!"));	// step 53
		yield return StartCoroutine(TapToContinue());		
	
		// end battle
		The.One.battleMgr.dashboard.EnableAll();
		The.One.battleMgr.calcLogic.EnableAllNumerals();
		The.One.battleMgr.battlefield.EndCombatContinueTapped();
		
	} // end tutorial

	/// <summary>
	/// Yielding this waits until the speech manager has finished the line.
	/// </summary>
	private IEnumerator Say(string sayThis)
	{
		yield return StartCoroutine(The.One.speechMgr.SayThisAndWait(Team.YellowTeam, sayThis));
	}
	
	/// <summary>
	/// Blocks until Continue raises _step to _nextStep, then bumps _nextStep. Between taps
	/// _nextStep stays one ahead of _step.
	/// </summary>
	private IEnumerator TapToContinue()
	{
		// Show receives this component. The wait ends only through Continue raising _step.
		The.One.tapToContinue.Show(this, "Continue", The.One.mainCamera.screenHalfHeightMagnified - 60);
		while(_step != _nextStep)
		{
			yield return null;
		}
		
		_nextStep++;
	}
	
	/// <summary>
	/// Only _step moves here. That is what lets the waiting TapToContinue loop see _step ==
	/// _nextStep and finish.
	/// </summary>
	public void Continue()
	{
		The.One.tapToContinue.Hide();
		The.One.speechMgr.HideAllSpeech();
		_step++;
	}

	public void ContinueWithoutTapping()
	{
		The.One.speechMgr.HideAllSpeech();
		_step++;
		_nextStep++;
	}
	
	private void DisableAllTroopSpriteTaps()
	{
		// Entries can be null, for example destroyed sprites, and those are skipped.
		foreach (TroopSprite s in The.One.gameMgr.allTroopSprites)
		{
			if (s!= null)
			{
				s.tapEnabled = false;
				s.doubleTapEnabled = false;
			}
		}
	}
	
	private void EnableAllTroopSpriteTaps()
	{
		foreach (TroopSprite s in The.One.gameMgr.allTroopSprites)
		{
			if (s!= null)
			{
				s.tapEnabled = true;
				s.doubleTapEnabled = true;
			}
		}
	}
	
	/// <summary>
	/// Identity-rotation shortcut for the straight arrow.
	/// </summary>
	private void ShowArrowStraight(Vector2 pos)
	{
		ShowArrowStraight(pos, Quaternion.identity);
	}
	
	/// <summary>
	/// A Vector3 argument loses its z here. The pooled arrow keeps its own z, and UpdateZ then
	/// reapplies its layer.
	/// </summary>
	private void ShowArrowStraight(Vector2 inPos, Quaternion inRot)
	{
		GameObject arrow = The.One.tutorialArrowStraightPool.Pop();
		arrow.transform.position = new Vector3(inPos.x, inPos.y, arrow.transform.position.z);
		arrow.transform.rotation = inRot;
		
		arrow.GetComponent<FixedSpriteLayer>().UpdateZ();
	}
	
	/// <summary>
	/// Identity-rotation shortcut for the angled arrow.
	/// </summary>
	private void ShowArrow45(Vector2 inPos)
	{
		ShowArrow45(inPos, Quaternion.identity);
	}
	
	private void ShowArrow45(Vector2 inPos, Quaternion inRot)
	{
		GameObject arrow = The.One.tutorialArrowAngledPool.Pop();
		arrow.transform.position = new Vector3(inPos.x, inPos.y, arrow.transform.position.z);
		arrow.transform.rotation = inRot;
		
		arrow.GetComponent<FixedSpriteLayer>().UpdateZ();
	}
	
	/// <summary>
	/// Returns every arrow tagged "arrow" to the pool its name matches. Anything matching neither
	/// name is destroyed rather than pooled.
	/// </summary>
	public void HideArrows()
	{
		GameObject[] arrows = GameObject.FindGameObjectsWithTag("arrow");
		
		foreach (GameObject a in arrows)
		{
			if (a.name.Contains("Angled"))
			{
				The.One.tutorialArrowAngledPool.Add(a);
			}
			else if (a.name.Contains("Straight"))
			{
				The.One.tutorialArrowStraightPool.Add(a);
			}
			else
			{
				Debug.LogWarning("unknown arrow type - destroying");
				Destroy(a);
			}
		}
	}
	
	/// <summary>
	/// Each branch fires only at its step and, except at 36, for one numeral value. Step 36 waits
	/// until the calculator holds a single numeral, meaning all numbers have been combined, before
	/// Gung Ho becomes tappable.
	/// </summary>
	public void NumeralTappedEventHandler(Numeral numeral)
	{
		if (_step == 10 && numeral.numeral == 2)
		{
			The.One.battleMgr.calcLogic.DisableTapForNumeral(CalculatorLogic.CardSlot.MiddleLeft);
			HideArrows();
			
			// make sure the grunt card is the one you can deply - since it was disabled for tutorial at start
			_blueGruntCardGO3.GetComponent<CombatCard>().tapEnabled = true;
			
			// and point to it
			float yAdjust = -_blueGruntCardGO3.GetComponent<CombatCard>().button.height - 14; // adjust for size and arrow height
			float xAdjust = Mathf.Ceil(_blueGruntCardGO3.GetComponent<CombatCard>().button.width / 2.0f);
			Vector3 arrowPos = _blueGruntCardGO3.transform.position + new Vector3(xAdjust, yAdjust, 0f);
			ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));
		}
		else if (_step == 15 && numeral.numeral == 3)
		{
			// After the 3, the subtract button is unlocked and gets the angled arrow placed at its
			// upper-left corner.
			HideArrows();
			The.One.battleMgr.calcLogic.DisableTapForNumeral(CalculatorLogic.CardSlot.MiddleCenter);
			
			// enable the subtract button and point at it
			The.One.battleMgr.dashboard.subtractButton.controlIsEnabled = true;
			
			// calculate where the upper left corner of the button is
			float xAdjust = -Mathf.Ceil(The.One.battleMgr.dashboard.subtractButton.width / 2f) - 14;
			float yAdjust = -Mathf.Ceil(The.One.battleMgr.dashboard.subtractButton.height / 2f)  - 14;
			Vector3 arrowPos = The.One.battleMgr.dashboard.subtractButton.transform.position + new Vector3(xAdjust, yAdjust, 0f);
			ShowArrow45(arrowPos, Quaternion.Euler(0f,0f, 90f));
		}
		else if (_step == 15 && numeral.numeral == 1)
		{
			// The 1 completes 3 − 1, so only now is the second grunt unlocked and pointed at.
			HideArrows();
			The.One.battleMgr.calcLogic.DisableTapForNumeral(CalculatorLogic.CardSlot.MiddleRight);
	
			_blueGruntCardGO2.GetComponent<CombatCard>().tapEnabled = true;
				
			float xAdjust = Mathf.Ceil(_blueGruntCardGO2.GetComponent<CombatCard>().button.width / 2.0f);
			float yAdjust = -_blueGruntCardGO2.GetComponent<CombatCard>().button.height - 14;
			Vector3 arrowPos = _blueGruntCardGO2.transform.position + new Vector3(xAdjust, yAdjust, 0f);			
			ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));
		}
		else if (_step == 31)
		{
			// Any 2 enables both grunts. The single-tap handler then locks them again, so one 2
			// pays for one grunt.
			if (numeral.numeral == 2)
			{
				_blueGruntCardGO4.GetComponent<CombatCard>().tapEnabled = true;
				_blueGruntCardGO5.GetComponent<CombatCard>().tapEnabled = true;
			}
		}
		else if (_step == 36 && The.One.battleMgr.calcLogic.NumeralCount() == 1)
		{
			// GIVE GUNG ON
			_blueGungHoCardGO1.GetComponent<CombatCard>().tapEnabled = true;
		}
	}
	
	/// <summary>
	/// At steps 10 and 15 a card tap only clears the arrow. At step 31 it locks both grunts until
	/// the next 2 is tapped.
	/// </summary>
	public void CombatCardSingleTapEventHandler(CombatCard combatCard)
	{
		if (_step == 10)
		{
			HideArrows();
		}
		else if (_step == 15)
		{
			HideArrows();
		}
		else if (_step == 31)
		{
			// disable both grunts
			_blueGruntCardGO4.GetComponent<CombatCard>().tapEnabled = false;
			_blueGruntCardGO5.GetComponent<CombatCard>().tapEnabled = false;
		}
	}
	
	/// <summary>
	/// At step 11 a lane tap only clears the pointing arrow; the step advances when deployment
	/// finishes.
	/// </summary>
	public void LaneButtonTapEventHandler()
	{
		if (_step == 11)
		{
			HideArrows();
		}
	}
	
	/// <summary>
	/// Finished deployments drive the step forward at 11, 15, 18 and 31. The waits in DoTutorial
	/// depend on these calls.
	/// </summary>
	public void FinishedDeployingTroopSpriteEventHandler(TroopSprite troopSprite)
	{
		if (_step == 11)
		{
			// don't allow another deployment this turn
			The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled = false;
			DisableAllTroopSpriteTaps();
		
			ContinueWithoutTapping();
		}
		else if  (_step == 15)
		{
			HideArrows();
			DisableAllTroopSpriteTaps();
			ContinueWithoutTapping();
		}
		else if  (_step == 18)
		{
			// Locks the math buttons again after the free-calculation grunt lands.
			The.One.battleMgr.dashboard.clearButton.controlIsEnabled = false;	// normal when tut first starts
			The.One.battleMgr.dashboard.addButton.controlIsEnabled = false;	// + normal when tut first starts
			The.One.battleMgr.dashboard.subtractButton.controlIsEnabled = false;	// -
			The.One.battleMgr.dashboard.multiplyButton.controlIsEnabled = false;	// * normal when tut first starts
	
			DisableAllTroopSpriteTaps();
			ContinueWithoutTapping();
		}
		else if (_step == 31)
		{
			// make sure they put both cards to deploy down
			DisableAllTroopSpriteTaps();
			// Step 31 advances only on the second finished grunt.
			_gruntsDeployedOnStep31++;
			if (_gruntsDeployedOnStep31 == 2)
				ContinueWithoutTapping();
		}
	}
	
	/// <summary>
	/// At step 15 subtract is single-use. It unlocks the MiddleRight numeral, the 1, and moves the
	/// arrow there.
	/// </summary>
	public void MathButtonTappedEventHandler(DashboardButton button)
	{
		if (_step == 15 && button == The.One.battleMgr.dashboard.subtractButton)
		{
			HideArrows();
			The.One.battleMgr.dashboard.subtractButton.controlIsEnabled = false;
			The.One.battleMgr.calcLogic.EnableTapForNumeral(CalculatorLogic.CardSlot.MiddleRight);

			float xAdjust = 0;
			float yAdjust =  -Mathf.Ceil(The.One.battleMgr.calcLogic.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.MiddleRight].height / 2f) - 14;	// 14f adjust for arrow width
			Vector3 arrowPos = The.One.battleMgr.calcLogic.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.MiddleRight].transform.position + new Vector3(xAdjust, yAdjust, 0f);	
			ShowArrowStraight(arrowPos, Quaternion.Euler(0f,0f, 180f));
		}
	}
	
	/// <summary>
	/// Only C taps made during step 18 count toward the hint.
	/// </summary>
	public void ClearTappedEventHandler()
	{
		if (_step == 18)
		{
			// if C tapped too many times, give the actual answer
			_clearsTappedOnStep18++;
			if (_clearsTappedOnStep18 == 3)
			{
				StartCoroutine(Say("WHAT KIND OF $@*% IS BETWEEN YOUR EARS, RECRUIT!? JUST MULTIPLY 3 X 4 AND SUBTRACT 10!"));
			}
		}
	}
	
	/// <summary>
	/// Steps 26 and 39 are the two fight steps, 50 the hand-back. Finishing advancement is what releases their waits.
	/// </summary>
	public void AdvancementPhaseFinishedEventHandler()
	{
		if (_step == 26)
		{
			ContinueWithoutTapping();
		}		
		else if (_step == 39 || _step == 50)
		{
			ContinueWithoutTapping();
		}
	}
	
	public void CardSuccessfullyUsedEventHandler(Card card)
	{
		if (_step == 36)
		{
			// Must match the name passed to DrawSpecific exactly; any other card used at step 36
			// does not advance.
			if (card.cardName == "GUNG HO!")
			{
				ContinueWithoutTapping();
			}
		}
	}
	
	/// <summary>
	/// Only the first fight, at step 26, has an arrow to clear.
	/// </summary>
	public void FightButtonTappedEventHandler()
	{
		if (_step == 26)
		{
			HideArrows();
		}
	}
}
