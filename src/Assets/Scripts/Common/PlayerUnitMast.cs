/*
 * Player unit rows loaded by MasterDBManager; GachaUtil picks among them by rank, and hp and
 * attack come as min/max pairs.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerUnitMast
{
    public int id;
    public int modelID;
    public int rank;
    public int type;
    public int accumExp;
    public int growType;
    public int hpMin;
    public int hpMax;
    public int kb;
    public int attackMin;
    public int attackMax;
    public int attackReach;
    public int attackArea;
    public int attackDelay;
    public int attackInterval;
    public int size;
    public int speed;
    public int makeCost;
    public int makeInterval;
    public int special;
    public int sellExp;
}

[System.Serializable]
public class PlayerUnitMastContainer
{
    public List<PlayerUnitMast> item;
}
