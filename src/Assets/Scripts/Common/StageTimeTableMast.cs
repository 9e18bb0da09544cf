/*
 * Enemy appearance rows per stage; MasterDBManager returns every row with a given stageID, so a
 * stage can have many.
 */
using System.Collections.Generic;

[System.Serializable]
public class StageTimeTableMast
{
    public int stageID;
    public int enemyUnitID;
    public int appearCount;
    public int appearBeginTime;
    public int appearInterval;
    public int appearTriggerHP;
}

[System.Serializable]
public class StageTimeTableMastContainer
{
    public List<StageTimeTableMast> item;
}
