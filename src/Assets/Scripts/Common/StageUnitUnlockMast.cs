/*
 * Rows pairing an id with a playerUnitID; a lookup by id returns all matching rows.
 */
using System.Collections.Generic;

[System.Serializable]
public class StageUnitUnlockMast
{
    public int id;
    public int playerUnitID;
}

[System.Serializable]
public class StageUnitUnlockMastContainer
{
    public List<StageUnitUnlockMast> item;
}
