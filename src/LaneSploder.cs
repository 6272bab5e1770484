/*
 * Plays explosion effects over battlefield zones in two waves, alternating zones by the parity of
 * their ZoneID so the waves form a checkerboard across lanes A, B and C, or cover one lane when a
 * lane is given. SplodeLoop starts one Splode coroutine per chosen zone; each Splode takes an
 * effect object from the bomb effect pool, records it in animatingBombs, plays a randomly picked
 * animation and hands the object back to the pool. The loop waits for animatingBombs to empty
 * between waves and after the second, so isAnimating stays true until every effect has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaneSploder : MonoBehaviour {

    public enum Style { Generic, Bomb }
    public Style style { get; set; }
    /// <summary>
    /// Shared by Splode, which adds an effect before its animation starts and removes it once done,
    /// and SplodeLoop, which treats an empty list as no effect still running.
    /// </summary>
    private List<GameObject> animatingBombs = new List<GameObject>();
    /// <summary>
    /// Set true when SplodeLoop begins and false only after the second wave's effects have all been
    /// removed, so other code can poll it to wait out the whole sequence.
    /// </summary>
    public bool isAnimating { get; set; }

    public void Awake() {
        this.style = Style.Generic;
        this.isAnimating = false;
    }

    /// <summary>
    /// The default LaneID.None takes the three-lane branch of SplodeLoop; any other lane explodes
    /// that lane alone.
    /// </summary>
    public void StartSplode(LaneID laneID = LaneID.None) {
        StartCoroutine(SplodeLoop(laneID));
    }

    public IEnumerator SplodeLoop(LaneID laneID = LaneID.None) {

        this.isAnimating = true;

        // First wave takes even-keyed zones in A and C and odd-keyed zones in B; the second wave
        // takes the rest. For example, a zone whose ZoneID casts to 2 fires in lane A's first wave
        // but in lane B's second.
        if (laneID == LaneID.None) {

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);

            foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.A]) {
                if ((int)kvp.Key % 2 == 0) {
                    StartCoroutine(
                        Splode(this.style, kvp.Value.transform.position)
                            );
                }
            }
            foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.B]) {
                if ((int)kvp.Key % 2 != 0) {
                    StartCoroutine(
                        Splode(this.style, kvp.Value.transform.position)
                            );
                }
            }
            foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.C]) {
                if ((int)kvp.Key % 2 == 0) {
                    StartCoroutine(
                        Splode(this.style, kvp.Value.transform.position)
                            );
                }
            }

            // One frame passes, then the loop polls once per frame until every first-wave effect
            // has removed itself, so the second wave and its sound only start after the first has
            // finished.
            yield return null;

            while (animatingBombs.Count > 0) {
                yield return null;
            }

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);

            foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.A]) {
                if ((int)kvp.Key % 2 != 0) {
                    StartCoroutine(
                        Splode(this.style, kvp.Value.transform.position)
                            );
                }
            }
            foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.B]) {
                if ((int)kvp.Key % 2 == 0) {
                    StartCoroutine(
                        Splode(this.style, kvp.Value.transform.position)
                            );
                }
            }
            foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.C]) {
                if ((int)kvp.Key % 2 != 0) {
                    StartCoroutine(
                        Splode(this.style, kvp.Value.transform.position)
                            );
                }
            }
        } else {

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);

            // With a single lane, even-keyed zones go first and odd-keyed zones after the wait.
            foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID]) {
                if ((int)kvp.Key % 2 == 0) {
                    StartCoroutine(
                        Splode(this.style, kvp.Value.transform.position)
                            );
                }
            }

            yield return null;

            while (animatingBombs.Count > 0) {
                yield return null;
            }

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);

            foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID]) {
                if ((int)kvp.Key % 2 != 0) {
                    StartCoroutine(
                        Splode(this.style, kvp.Value.transform.position)
                            );
                }
            }
        }

        // Waits out the second wave of either branch before clearing isAnimating.
        while (animatingBombs.Count > 0) {
            yield return null;
        }

        this.isAnimating = false;
    }

    /// <summary>
    /// Effect name is chosen by style and a roll: Random.Range with int arguments excludes the
    /// upper bound, so coin runs 1 to 99 and 50 of those values pick the first option. A roll of 37
    /// with the Bomb style while the current team is BlueTeam gives "BlueTeam big"; a roll of 73
    /// with Generic gives "poof".
    /// </summary>
    public IEnumerator Splode(Style style, Vector3 coords) {

        GameObject bombEffectGO = The.One.bombEffectPool.Pop();
        bombEffectGO.transform.parent = The.One.battleMgr.battlefield.transform;
        bombEffectGO.transform.position = coords;
        bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
        // Added before the first yield, so SplodeLoop sees the effect as soon as StartCoroutine
        // returns.
        animatingBombs.Add(bombEffectGO);

        string animName = "generic";

        int coin = UnityEngine.Random.Range(1, 100);

        switch (style) {
            case Style.Bomb:
                animName = "" + The.One.battleMgr.turnMgr.currentTeam + " " + (coin <= 50 ? "big" : "small");
                break;
            default:
                animName = coin <= 50 ? "generic" : "poof";
                break;
        }

        PackedSprite bombSprite = bombEffectGO.GetComponent<PackedSprite>();

        // If the sprite has no animation by that name, only a warning is logged and the effect is
        // removed and pooled straight away, so the loop does not wait on it.
        if (bombSprite.GetAnim(animName) != null) {
            bombSprite.PlayAnim(animName);
            while (bombSprite.IsAnimating()) {
                yield return null;
            }
        } else {
            Debug.LogWarning("could not find animation named " + animName);
        }

        // Removing from the list before returning to the pool keeps a reused effect from being
        // counted twice.
        animatingBombs.Remove(bombEffectGO);
        The.One.bombEffectPool.Add(bombEffectGO);

        yield break;
    }
 }
