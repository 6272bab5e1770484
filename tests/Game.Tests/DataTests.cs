/*
 * Checks the card data loaded from CSV files under the persistent data path: the shipped files are
 * present, every starter deck name resolves to a card and ten commanders are read. The second test
 * overwrites cards.csv with two rows and calls Reload, then reads back how each column is parsed,
 * both for good values and for values that do not parse.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests {
	[Fact]
	public void ShippedDataLoadsAndStarterDeckCardsParse() {
		The the = TestGame.Start();

		Assert.True(File.Exists(Application.persistentDataPath + "/csv/cards.csv"));
		List<string> deck = the.csvMgr.GetDeck("STARTER DECK");
		Assert.NotEmpty(deck);
		foreach (string cardName in deck) {
			Card card = the.csvMgr.GetCard(cardName);
			Assert.NotNull(card);
			Assert.Equal(cardName, card.cardName);
		}
		Assert.NotEmpty(the.csvMgr.GetDeck("STARTER NUMERALS"));
		Assert.Equal(10, the.csvMgr.commanderDict.Count);
	}

	[Fact]
	public void GetCardParsesEveryColumnAndBadNumbersKeepDefaults() {
		The the = TestGame.Start();
		// T1 holds good values. Its lane priorities are two sets split by "|", each a comma list
		// of names with an optional "=value", and SPLASH has an empty parameter. T2 holds a bad
		// value in almost every column.
		File.WriteAllText(Application.persistentDataPath + "/csv/cards.csv",
			"code,owner,race,role,type,tactic_targets,name,ap,hp,cost,meta_cost,hand_priority,lane_priorities,size,rarity,ability1,ability1param,ability2,ability2param\n" +
			"T1,FANCYBOT,,P,Vehicle,,TEST TANK,3,7,-12,4,PushArmorHighHP,\"FewestEnemies|EnemyWithRole=Offensive,NotSealed\",2,RR,ARMOR,2,SPLASH,\n" +
			"T2,FANCYBOT,,X,Robot,,TEST BAD,x,7a,1.5,?,Nonsense,,big,Q,SQUAD,two,,\n");
		the.csvMgr.Reload();

		Card tank = the.csvMgr.GetCard("TEST TANK");
		Assert.Equal("T1", tank.code);
		// A negative cost is kept as written, not clamped to zero.
		Assert.Equal(-12, tank.cost);
		Assert.Equal(4, tank.metaCost);
		Assert.Equal(3, tank.attackPoints);
		Assert.Equal(7, tank.healthPoints);
		Assert.Equal(7, tank.maxHealthPoints);
		Assert.Equal(CardRole.Push, tank.role);
		Assert.Equal(Troop.Type.Vehicle, tank.troopType);
		Assert.Equal(CardRarity.SuperRare, tank.rarity);
		Assert.Equal(2, tank.troopSize);
		Assert.Equal(AI.HandPriority.PushArmorHighHP, tank.handPriority);
		Assert.Equal(2, tank.abilityValues["ARMOR"]);
		// An ability given without a parameter is stored with the value -1.
		Assert.Equal(-1, tank.abilityValues["SPLASH"]);
		Assert.Equal("ARMOR", tank.GetAbilityNameAtIndex(0));
		Assert.Equal("SPLASH", tank.GetAbilityNameAtIndex(1));
		Assert.Equal(2, tank.lanePriorities.Count);
		// A lane priority written without "=value" maps to an empty string.
		Assert.Equal(string.Empty, tank.lanePriorities[0][AI.LanePriority.FewestEnemies]);
		Assert.Equal("Offensive", tank.lanePriorities[1][AI.LanePriority.EnemyWithRole]);
		Assert.Equal(string.Empty, tank.lanePriorities[1][AI.LanePriority.NotSealed]);
		// The card can also be looked up by its code.
		Assert.Equal("TEST TANK", the.csvMgr.GetCard("T1").cardName);

		Card bad = the.csvMgr.GetCard("TEST BAD");
		// Values that do not parse as whole numbers, such as "x", "7a" and "1.5", leave the field
		// at 0.
		Assert.Equal(0, bad.cost);
		Assert.Equal(0, bad.metaCost);
		Assert.Equal(0, bad.attackPoints);
		Assert.Equal(0, bad.healthPoints);
		Assert.Equal(0, bad.troopSize);
		Assert.Equal(CardRole.None, bad.role);
		Assert.Equal(Troop.Type.None, bad.troopType);
		Assert.Equal(CardRarity.None, bad.rarity);
		Assert.Equal(AI.HandPriority.None, bad.handPriority);
		Assert.Empty(bad.lanePriorities);
		// An ability whose parameter does not parse also gets -1, and the empty second ability
		// name adds no entry.
		Assert.Equal(-1, bad.abilityValues["SQUAD"]);
		Assert.Single(bad.abilityValues);
	}
}
