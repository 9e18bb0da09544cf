/*
 * Story dialogue lines with separate name and text fields per language, which MasterDBManager
 * returns sorted by index.
 */
using System.Collections.Generic;

[System.Serializable]
public class StoryTalkMast
{
	public int storyID;
	public int index;
	public string name;
	public string nameEN;
	public string text;
	public string textEN;
}

[System.Serializable]
public class StoryTalkMastContainer
{
	public List<StoryTalkMast> item;
}
