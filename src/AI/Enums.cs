/*
 * Enumerations shared by cards and the AI: card roles, tactic targets and buff kinds, plus, in the
 * AI namespace, a hand-ranking order and the lane criteria that lane selection checks against
 * per-lane statistics.
 */
using UnityEngine;

public enum CardRole {None, Offensive, Push, Tactic, Structure}
public enum TacticTargetType {None, Friendlies, Enemies, Mutates, NonFlying, Flying, All}
public enum BuffDebuffType { None, HP, AP }

namespace AI {
public enum HandPriority {None, Gimmick, HurtfulTactic, Scrounger, DoubleTimer, PushArmorHighHP, NonBuffOffensiveOrTactic, BuffUnit, BuffTactic, LENGTH}
public enum LanePriority {
	None,
	AnyTroop,
	Enemy,
	Friendly,
	EnemyWithRole,
	FriendlyWithRole,
	EnemyWithType,
	FriendlyWithType,
	EnemyWithAbility,
	FriendlyWithAbility,
	EnemyWithoutAbility,
	FriendlyWithoutAbility,
	FewestEnemies,
	FewestFriendlies,
	MostEnemies,
	MostFriendlies,
	StrongestEnemy,
	HealthiestEnemy,
	FewerUnitsThanCurrentHealth,
	MoreEnemyThanFriendly,
	NotSealed
}}
