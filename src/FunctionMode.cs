/// <summary>
/// Debug tap mode for troops (The.One.functionMode). Normal, the default, opens the enlarged card on
/// a double tap; the others are developer tools.
/// </summary>
public enum FunctionMode { Normal, ChangeTeam, Advance, Retreat, Attack, Heal, Stun }
