/*
 * Tracks the player's XP and level. XP is stored in The.One.persistenceMgr, while level data comes
 * from The.One.csvMgr. Start therefore waits until csvMgr reports ready, plus one more frame,
 * before caching levelInfo. AddXP changes only the stored total, and levelInfo stays stale until
 * RefreshLevelInfo is called.
 */
using System.Collections;
using LumenWorks.Framework.IO.Csv;
using UnityEngine;
using System.Collections.Generic;

public class XPManager : MonoBehaviour
{
    public XPManager()
    {
    }

    public XPLevel levelInfo { get; set; }

    public IEnumerator Start()
    {
        while( !The.One.csvMgr.isReady )
        {
            yield return null;
        }
        yield return null;

        RefreshLevelInfo();
    }

    public int GetStoredXP()
    {
        return The.One.persistenceMgr.xp;
    }

    public void AddXP( int xpToAdd )
    {
        int playerXP = GetStoredXP();
        playerXP += xpToAdd;

        The.One.persistenceMgr.xp = playerXP;
    }

    public void RefreshLevelInfo()
    {
        levelInfo = The.One.csvMgr.GetLevelForXP( GetStoredXP() );
    }

    /// <summary>
    /// Returns the XP still needed to reach the next level's starting value: with the next level at
    /// 500 and 420 stored, it returns 80. -9999 marks that no next level exists, and levelInfo must
    /// already be set.
    /// </summary>
    public int NeededForNextLevel()
    {
        XPLevel nextLevelInfo = The.One.csvMgr.GetLevel( levelInfo.level + 1 );
        if( nextLevelInfo != null )
        {
            int nextLevelStartXP = nextLevelInfo.xp;
            return nextLevelStartXP - GetStoredXP();
        }

        return -9999;
    }

    /// <summary>
    /// When no level after next exists, this falls back to the next-level figure, which may itself
    /// be -9999.
    /// </summary>
    public int NeededForLevelAfterNext()
    {
        XPLevel levelAfterNextInfo = The.One.csvMgr.GetLevel( levelInfo.level + 2 );
        if( levelAfterNextInfo != null )
        {
            int levelAfterNextStartXP = levelAfterNextInfo.xp;
            return levelAfterNextStartXP - GetStoredXP();
        }
        else
        {
            return NeededForNextLevel();
        }
    }
}
