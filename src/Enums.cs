/*
 * General enumerations for teams, card rarity, sort order, sprite layers on the battle and
 * deck-editor screens, and enemy commanders.
 */
using UnityEngine;
using System;

public enum Team { None, BlueTeam, YellowTeam}
public enum CardRarity { None, Common, Rare, SuperRare, Numeral }
public enum CardSortOrder { Role, Type, Alpha, Cost , LENGTH }

public enum SpriteLayer {ScreenBackground, Terrain, Commanders, TroopSpritesA, APHPTextA, TroopSpritesB, APHPTextB, TroopSpritesC, APHPTextC, BattlefieldEffects, Dashboard, DashboardButtons, CalcButtonBackgrounds, CardHandBackgrounds, CommanderSpeechBubble, CalcButtonNumerals, DialogWhite1, DialogBlack1, FontPixelBold7a, FontPixel5a, ExpandedCardOverlay, ExpandedCardSideBackgrounds, ExpandedCardBackground, DialogBlack2, DialogWhite2, FontPixelBold7b, FontPixel5b, TapToContinue, GUI, VS}
public enum DeckEditorSpriteLayer {Starfield, DeckBackgrounds, CardScrollLists, DeckHeaders, DashPanelPixels, DashPanelSprites, FontPixel5, FontDialog}
/// <summary>
/// The VS screen indexes its yellowNameSprites and yellowAvatarSprites arrays by this value, so
/// their order must match it, with None at index 0.
/// </summary>
public enum EnemyCommander {None, SgtSlam, Fancybot, Stardog, CplKrak, Cytosinor, SgtBlok, Cosblast, Uracillon, HateBit, ShadowNerd}
