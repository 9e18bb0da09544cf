/*
 * Stage rows loaded from JSON by MasterDBManager, which returns either the whole list or the first
 * row whose id matches.
 */
using System.Collections.Generic;

[System.Serializable]
public class StageMast
{
    public int id;
    public int areaID;
    public int hp;
    public int length;
    public int exp;
    public int stamina;
    public int enemyMax;
    public int bgModelID;
    public int towerModelID;
    public int bossEnemyUnitID;
    public string bossBGMTag;
    public string stageBGMTag;
}

[System.Serializable]
public class StageMastContainer
{
    public List<StageMast> item;
}
