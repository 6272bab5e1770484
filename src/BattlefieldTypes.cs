/*
 * Lane and zone identifiers, with zones ordered from Blue's base to Yellow's base, plus a pusher
 * and push-count pair.
 */
using UnityEngine;

public enum LaneID { None, A, B, C, LENGTH }
public enum ZoneID { BlueBase, BlueTube, Blue8, Blue7, Blue6, Blue5, Blue4, Blue3, Blue2, Blue1, Midway, Yellow1, Yellow2, Yellow3, Yellow4, Yellow5, Yellow6, Yellow7, Yellow8, YellowTube, YellowBase, LENGTH }

public struct LanePushProfile {
    public TroopSprite pusher;
    public int pushes;
}
