/*
 * Checks tactic cards and troop abilities in a battle against Fancybot. Place puts troops directly
 * on the field. Cast runs a tactic for a chosen team and hands the turn back to blue. Run runs a
 * coroutine through gameMgr and waits up to 30 seconds for it to end. Alive tells whether a troop
 * is still listed in gameMgr, and the assertions then read HP, attack and field state.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class TacticsTests {
	private static The Battle() {
		The the = TestGame.StartAtMainMenu();
		TestGame.IntoBattle(the, "Fancybot");
		return the;
	}

	/// <summary>
	/// Then sets the flag only after the routine ends. If it has not ended within 30 seconds, the
	/// Assert fails the test.
	/// </summary>
	private static void Run(IEnumerator routine) {
		bool done = false;
		The.One.gameMgr.StartCoroutine(Then(routine, () => done = true));
		Engine.RunUntil(() => done, 30f);
		Assert.True(done);
	}

	private static IEnumerator Then(IEnumerator routine, System.Action done) {
		// Yielding a started coroutine waits until it finishes, nested coroutines included.
		yield return The.One.gameMgr.StartCoroutine(routine);
		done();
	}

	private static TroopSprite Place(Team team, string cardName, LaneID lane, ZoneID zone) {
		TroopSprite troop = The.One.battleMgr.battlefield.PlaceTroop(team, The.One.csvMgr.GetCard(cardName), lane, zone);
		// One frame lets the new troop settle before it is used.
		Engine.Frame();
		return troop;
	}

	/// <summary>
	/// Casts that need no lane pass the default LaneID.LENGTH.
	/// </summary>
	private static void Cast(Team team, string cardName, LaneID lane = LaneID.LENGTH) {
		// Execute acts for the current team. The team is set back to blue afterwards, not to
		// whatever it was before.
		The.One.battleMgr.turnMgr.currentTeam = team;
		Run(The.One.battleMgr.tactics.Execute(The.One.csvMgr.GetCard(cardName), lane));
		The.One.battleMgr.turnMgr.currentTeam = Team.BlueTeam;
	}

	/// <summary>
	/// A troop counts as dead once it is gone from allTroopSprites.
	/// </summary>
	private static bool Alive(TroopSprite troop) {
		return The.One.gameMgr.allTroopSprites.Contains(troop);
	}

	[Fact]
	public void LaneDamageTacticsHitTheChosenLaneForEitherSide() {
		The the = Battle();
		BattleMgr battle = the.battleMgr;
		TroopSprite grunt = Place(Team.YellowTeam, "SMC GRUNT", LaneID.B, ZoneID.Yellow5);
		TroopSprite drone = Place(Team.YellowTeam, "FANCY DRONE", LaneID.B, ZoneID.Yellow6);
		// Two enemy troops in lane B and one in lane C, to see which lane is hit.
		TroopSprite other = Place(Team.YellowTeam, "SMC GRUNT", LaneID.C, ZoneID.Yellow5);

		// The player pays with a number, taps the card, then lane B.
		the.persistenceMgr.payAnyNumeral = true;
		battle.cardHand.DiscardAll();
		GameObject cardGO = battle.cardPileMgr.DrawSpecific(Team.BlueTeam, "ARTILLERY BARRAGE!");
		// The hand is emptied, and the barrage is drawn from the player's pile into the top-left
		// slot.
		battle.cardHand.DealCard(cardGO, CardHand.CardSlot.TopLeft, false);
		battle.cardHand.EnableAllCards();
		TestGame.Tap(TestGame.Tile(0));
		TestGame.Tap(TestGame.Card(CardHand.CardSlot.TopLeft));
		TestGame.Tap("laneButtonB/buttonScript");
		Engine.RunUntil(() => battle.deploymentMgr.nextCardToDeploy == null, 30f);

		// 3 to the ground troop in lane B only; the bomb waves over its 21 zones are done.
		Assert.False(Alive(grunt));
		// The flyer in lane B and the troop in lane C both keep 2 HP.
		Assert.Equal(2, drone.troop.healthPoints);
		Assert.Equal(2, other.troop.healthPoints);
		Assert.False(battle.laneSploder.isAnimating);
		// The played card ends in the player's discard pile.
		Assert.Contains(cardGO, battle.cardPileMgr.discardPiles[Team.BlueTeam]);

		// All lanes at once: the bomb pool hands out 32 effects in the first wave.
		Cast(Team.YellowTeam, "BIOAGENT HX");
		// The remaining enemy troops in lanes B and C both die.
		Assert.False(Alive(drone) || Alive(other));
		Assert.Equal(32, the.bombEffectPool.transform.childCount);

		// The enemy's AI casts its lane tactic on the lane with the player's troop.
		TroopSprite bulwark = Place(Team.BlueTeam, "SMC BULWARK", LaneID.C, ZoneID.Blue4);
		// The enemy's hand holds only the strafing run, so the AI can only cast that.
		battle.cardHandYellow.DiscardAll();
		battle.cardHandYellow.DealCard("STRAFING RUN!", true);
		battle.turnMgr.currentTeam = Team.YellowTeam;
		Run(battle.AI.TakeTurn());
		// The bulwark in lane C drops to 3 HP.
		Assert.Equal(3, bulwark.troop.healthPoints);
		Zone blueTube = battle.battlefield.battleLanes.zoneDict[LaneID.C][ZoneID.BlueTube];
		// The runner comes to rest over lane C's blue tube, with x compared to one decimal place.
		Assert.Equal(blueTube.transform.position.x, battle.tactics.strafingRunLaneRunner.transform.position.x, 1);
		Assert.False(battle.tactics.strafingRunLaneRunner.isAnimating);
	}

	[Fact]
	public void EntrenchBuffsOnlyFriendlyPushTroopsAndHealsTheHurtWithoutRaisingMax() {
		The the = Battle();
		TroopSprite bulwark = Place(Team.BlueTeam, "SMC BULWARK", LaneID.A, ZoneID.Blue4);
		TroopSprite trooper = Place(Team.BlueTeam, "SMC TROOPER", LaneID.B, ZoneID.Blue4);
		TroopSprite enemy = Place(Team.YellowTeam, "TIN SOLDIER", LaneID.C, ZoneID.Yellow4);
		// The bulwark is hurt to 3 HP first, so the heal can be seen.
		bulwark.troop.healthPoints = 3;

		Cast(Team.BlueTeam, "ENTRENCH!");
		Assert.Equal(2, bulwark.troop.attackPoints);
		Assert.Equal(5, bulwark.troop.healthPoints);
		// The heal brings HP up to 5 and the maximum stays 5.
		Assert.Equal(5, bulwark.card.maxHealthPoints);
		Assert.Equal(2, trooper.troop.attackPoints);
		// The enemy troop keeps attack 1.
		Assert.Equal(1, enemy.troop.attackPoints);
	}

	[Fact]
	public void MutateBioweaponPutsTheTrapIntoTheEnemyHand() {
		The the = Battle();
		Cast(Team.BlueTeam, "MUTATE BIOWEAPON");
		// Searches every bucket of the enemy's hand.
		Assert.Contains(the.battleMgr.cardHandYellow.cardHandBuckets.Values.SelectMany(b => b),
			c => c.card.cardName == "MUTATE INTRUDER!");
	}

	[Fact]
	public void TransportSealClosesTheLaneToTheEnemyUntilTheCastersNextTurn() {
		The the = Battle();
		Battlefield battlefield = the.battleMgr.battlefield;
		Cast(Team.BlueTeam, "TRANSPORT SEAL", LaneID.B);
		Assert.True(battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B));
		Assert.False(battlefield.IsLaneSealed(Team.BlueTeam, LaneID.B));
		// The enemy can still use lanes A and C, in that order.
		Assert.Equal(new[] { LaneID.A, LaneID.C }, battlefield.GetUnsealedLanes(Team.YellowTeam));
		Assert.True(battlefield.tubeSealYellowLaneB.activeSelf);

		// The enemy's turn finds it closed; the caster's next turn opens it.
		TestGame.Tap("fightButton");
		Assert.True(Engine.RunUntil(() => the.battleMgr.turnMgr.currentTeam == Team.YellowTeam, 30f));
		Assert.True(battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B));
		// Runs through the enemy's turn to the caster's next turn, when the seal lifts and its
		// tube is hidden.
		TestGame.RunToNextTurn(the, () => false);
		Assert.False(battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B));
		Assert.False(battlefield.tubeSealYellowLaneB.activeSelf);
	}

	[Fact]
	public void SquadDeploysItsTroopsAndAMineLayerMinesTheZoneItLeaves() {
		The the = Battle();
		Run(the.battleMgr.battlefield.DeployTroop(the.csvMgr.GetCard("PACK LEADER"), LaneID.A));
		// One PACK LEADER card puts three troops in lane A.
		Assert.Equal(3, the.battleMgr.battlefield.GetTroopsInLane(LaneID.A).Count);

		Run(the.battleMgr.battlefield.DeployTroop(the.csvMgr.GetCard("MINE CRAWLER"), LaneID.B));
		// The crawler is the last troop added.
		TroopSprite crawler = the.gameMgr.allTroopSprites.Last();
		// The zone is kept before the advance, because the mine is laid on the zone it leaves.
		Zone left = crawler.zone;
		crawler.Advance();
		Engine.Run(2f);
		Assert.True(left.hasLandMine[Team.BlueTeam]);
		// The crawler's mine has damage 2.
		Assert.Equal(2, left.mineDamage);
	}

	[Fact]
	public void SplashHitsTheTroopBehindTheTarget() {
		The the = Battle();
		Place(Team.BlueTeam, "MORTAR TEAM", LaneID.A, ZoneID.Blue1);
		TroopSprite front = Place(Team.YellowTeam, "SHIELD WALL", LaneID.A, ZoneID.Midway);
		TroopSprite back = Place(Team.YellowTeam, "SMC BULWARK", LaneID.A, ZoneID.Yellow1);
		Run(the.battleMgr.battlefield.DoCombats());
		Assert.Equal(4, front.troop.healthPoints);
		// The troop in front and the one behind it both end at 4 HP.
		Assert.Equal(4, back.troop.healthPoints);
	}

	[Fact]
	public void SelfDestructBlastsGroundTroopsWithinThreeZones() {
		The the = Battle();
		TroopSprite bug = Place(Team.BlueTeam, "BOMB BUG", LaneID.A, ZoneID.Blue4);
		TroopSprite near = Place(Team.YellowTeam, "SMC BULWARK", LaneID.A, ZoneID.Blue3);
		TroopSprite flyer = Place(Team.YellowTeam, "FANCY DRONE", LaneID.A, ZoneID.Blue1);
		TroopSprite far = Place(Team.YellowTeam, "SMC BULWARK", LaneID.A, ZoneID.Yellow1);
		// With 0 HP, CheckForDeath treats the bug as dead and sets off its blast.
		bug.troop.healthPoints = 0;
		// Death recycles the bug, which ends the routines running on it, so nothing waits on it.
		bug.StartCoroutine(bug.CheckForDeath());
		Engine.Run(2f);
		Assert.False(Alive(bug));
		Assert.Equal(3, near.troop.healthPoints);
		Assert.Equal(2, flyer.troop.healthPoints);
		// The troop in the enemy's zone 1 keeps 5 HP, the flyer keeps 2, and the bulwark next to
		// the bug drops to 3.
		Assert.Equal(5, far.troop.healthPoints);
	}
}
