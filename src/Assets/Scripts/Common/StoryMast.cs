/*
 * Story rows; isAfterClearing is an int that MasterDBManager compares against 0 or 1 when looking
 * up by stage.
 */
using System.Collections.Generic;

[System.Serializable]
public class StoryMast
{
    public int id;
    public int stageID;
    public int isAfterClearing;
    public string soundBGMTag;
}

[System.Serializable]
public class StoryMastContainer
{
    public List<StoryMast> item;
}
