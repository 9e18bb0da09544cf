/*
 * Loads every master data table from JSON text assets under Resources/DB when the singleton wakes,
 * then serves lookups through static methods. Each table is a container whose item list
 * JsonUtility fills from the JSON's item array. The static getters fetch the singleton and search
 * that list, returning either the first match (null if none) or all matches (an empty list if
 * none). Lookups need LoadAll to have run, which Awake_ does. Whole-list getters return the stored
 * list itself, so a change to it changes the master data for every caller.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy unit row; JsonUtility fills fields by name, so each field name must match its JSON key.
/// </summary>
[System.Serializable]
public class EnemyUnitMast
{
    public int id;
    public int modelID;
    public int type;
    public int hp;
    public int kb;
    public int attack;
    public int attackReach;
    public int attackArea;
    public int attackDelay;
    public int attackInterval;
    public int size;
    public int speed;
    public int special;
    public int gain;
}

/// <summary>
/// Wrapper for the item array, because JsonUtility parses a JSON object at top level and not a bare
/// array.
/// </summary>
[System.Serializable]
public class EnemyUnitMastContainer
{
    public List<EnemyUnitMast> item;
}

/// <summary>
/// Gacha weight row: rows sharing an id form one gacha, and rate is the relative weight of drawing
/// that rank.
/// </summary>
[System.Serializable]
public class GachaProbabilityMast
{
    public int id;
    public int rank;
    public int rate;
}

[System.Serializable]
public class GachaProbabilityMastContainer
{
    public List<GachaProbabilityMast> item;
}

/// <summary>
/// Localized text row; the TextTag overload of GetLocalText keys on the row's position in the list,
/// not on its tag.
/// </summary>
[System.Serializable]
public class LocalTextMast
{
	public string tag;
	public string textJP;
	public string textEN;
}

[System.Serializable]
public class LocalTextMastContainer
{
	public List<LocalTextMast> item;
}

public class MasterDBManager : Singleton<MasterDBManager>
{
    public EnemyUnitMastContainer m_EnemyUnitMast;
    public GachaProbabilityMastContainer m_GachaProbabilityMast;
    public LocalTextMastContainer m_LocalTextMast;
    public PlayerUnitEvolutionMastContainer m_PlayerUnitEvolutionMast;
    public PlayerUnitMastContainer m_PlayerUnitMast;
    public SoundBGMMastContainer m_SoundBGMMast;
    public SoundSEMastContainer m_SoundSEMast;
    public StageMastContainer m_StageMast;
    public StageTimeTableMastContainer m_StageTimeTableMast;
    public StageUnitUnlockMastContainer m_StageUnitUnlockMast;
    public StoryMastContainer m_StoryMast;
    public StoryTalkMastContainer m_StoryTalkMast;

    /// <summary>
    /// Replaces every table with freshly parsed data, so lists handed out before a second call keep
    /// the old rows. Each name must match a file under Resources/DB whose JSON fits the given
    /// container type.
    /// </summary>
    public void LoadAll()
    {
        m_EnemyUnitMast = Load<EnemyUnitMastContainer>("EnemyUnitMast");
        m_GachaProbabilityMast = Load<GachaProbabilityMastContainer>("GachaProbabilityMast");
        m_LocalTextMast = Load<LocalTextMastContainer>("LocalTextMast");
        m_PlayerUnitEvolutionMast = Load<PlayerUnitEvolutionMastContainer>("PlayerUnitEvolutionMast");
        m_PlayerUnitMast = Load<PlayerUnitMastContainer>("PlayerUnitMast");
        m_SoundBGMMast = Load<SoundBGMMastContainer>("SoundBGMMast");
        m_SoundSEMast = Load<SoundSEMastContainer>("SoundSEMast");
        m_StageMast = Load<StageMastContainer>("StageMast");
        m_StageTimeTableMast = Load<StageTimeTableMastContainer>("StageTimeTableMast");
        m_StageUnitUnlockMast = Load<StageUnitUnlockMastContainer>("StageUnitUnlockMast");
        m_StoryMast = Load<StoryMastContainer>("StoryMast");
        m_StoryTalkMast = Load<StoryTalkMastContainer>("StoryTalkMast");
    }

    override protected void Awake_()
    {
        DontDestroyOnLoad();
        LoadAll();
    }

	private T Load<T>(string name)
    {
        // If the asset is missing, ta is null and reading ta.text throws.
        TextAsset ta = Resources.Load("DB/" + name, typeof(TextAsset)) as TextAsset;
        // JSON keys with no matching field are ignored, and fields with no key keep their default
        // values.
        return JsonUtility.FromJson<T>(ta.text);
    }

    public static EnemyUnitMast GetEnemyUnitMast(int id)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_EnemyUnitMast.item.Find(x => x.id == id);
    }

    public static List<EnemyUnitMast> GetEnemyUnitMastList()
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_EnemyUnitMast.item;
    }

    public static List<GachaProbabilityMast> GetGachaProbabilityMastList(int id)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        // All rate rows of one gacha in table order; that order decides which row each random
        // number lands on in CalcUnitRank.
        return mdb.m_GachaProbabilityMast.item.FindAll(x => x.id == id);
    }

	public static string GetLocalText(TextTag tag)
	{
		// TextTag values index the list directly, so rows must appear in enum order and the table
		// needs at least TextTag.MAX rows. Out-of-range values return an empty string.
		if( (int)tag < 0 || (int)tag >= (int)TextTag.MAX )
		{
			// Debug here resolves to the global-namespace Debug class, whose methods do nothing,
			// so a bad tag shows up only as the empty string returned.
			Debug.LogError("TAG Error: " + tag);
			return string.Empty;
		}
		MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
		LocalTextMast lt = mdb.m_LocalTextMast.item[(int)tag];
		if( Application.systemLanguage == SystemLanguage.Japanese )
		{
			return lt.textJP;
		}
		return lt.textEN;
	}

    public static string GetLocalText(string tag)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        LocalTextMast lt = mdb.m_LocalTextMast.item.Find(x => x.tag == tag);
        if( lt == null )
        {
            Debug.LogError("TAG Error: " + tag);
            return string.Empty;
        }
        if( Application.systemLanguage == SystemLanguage.Japanese )
        {
            return lt.textJP;
        }
        return lt.textEN;
    }

    public static List<PlayerUnitEvolutionMast> GetPlayerUnitEvolutionMastList(int id)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        // One row per unit that id can evolve into.
        return mdb.m_PlayerUnitEvolutionMast.item.FindAll(x => x.currPlayerUnitID == id);
    }

    /// <summary>
    /// Walks the evolution chain backwards from id and counts the steps, plus one. Example: with
    /// rows 10→11 and 11→12, id 12 finds 11→12 (lv 2, id 11), then 10→11 (lv 3, id 10), then
    /// nothing, so it returns 3. A unit with no predecessor is level 1. A cycle in the rows would
    /// keep the loop running forever.
    /// </summary>
    public static int CalcPlayerUnitEvolutionLevel(int id)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        int lv = 1;
        while(true)
        {
            PlayerUnitEvolutionMast pem = mdb.m_PlayerUnitEvolutionMast.item.Find(x => x.nextPlayerUnitID == id);
            if( pem == null )
            {
                break;
            }
            lv++;
            id = pem.currPlayerUnitID;
        }
        return lv;
    }

    /// <summary>
    /// Same backward walk as CalcPlayerUnitEvolutionLevel, but returns the unit where the walk
    /// stops: 12 in that example gives 10, and a unit with no predecessor returns itself.
    /// </summary>
    public static int CalcFirstEvolutionPlayerUnitID(int id)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        int lv = 1;
        while(true)
        {
            PlayerUnitEvolutionMast pem = mdb.m_PlayerUnitEvolutionMast.item.Find(x => x.nextPlayerUnitID == id);
            if( pem == null )
            {
                break;
            }
            lv++;
            id = pem.currPlayerUnitID;
        }
        return id;
    }

    public static PlayerUnitMast GetPlayerUnitMast(int id)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_PlayerUnitMast.item.Find(x => x.id == id);
    }

    public static List<PlayerUnitMast> GetPlayerUnitMastList()
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_PlayerUnitMast.item;
    }

    public static string GetSoundBGMFileName(string tag)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        // A missing tag yields an empty string rather than null.
        SoundBGMMast bgm = mdb.m_SoundBGMMast.item.Find(x => x.tag == tag);
        if( bgm == null )
        {
            Debug.LogError("TAG Error: " + tag);
            return string.Empty;
        }
        return bgm.fileName;
    }

    public static string GetSoundSEFileName(string tag)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        SoundSEMast se = mdb.m_SoundSEMast.item.Find(x => x.tag == tag);
        if( se == null )
        {
            Debug.LogError("TAG Error: " + tag);
            return string.Empty;
        }
        return se.fileName;
    }

    public static StageMast GetStageMast(int id)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_StageMast.item.Find(x => x.id == id);
    }

    public static List<StageMast> GetStageMastList()
    {
        return Singleton<MasterDBManager>.GetInstance().m_StageMast.item;
    }

    public static List<StageTimeTableMast> GetStageTimeTableMastList(int stageID)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_StageTimeTableMast.item.FindAll(x => x.stageID == stageID);
    }

    public static List<StageUnitUnlockMast> GetStageUnitUnlockMastList(int id)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_StageUnitUnlockMast.item.FindAll(x => x.id == id);
    }
    
    public static StoryMast GetStoryMast(int storyID)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_StoryMast.item.Find(x => x.id == storyID);
    }

    /// <summary>
    /// The table stores isAfterClearing as 0 or 1, so the flag is converted before comparing; the
    /// first matching row is returned, or null.
    /// </summary>
    public static StoryMast GetStoryMast(int stageID, bool isAfterClearing)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        int afterClearing = (isAfterClearing) ? 1 : 0;
        return mdb.m_StoryMast.item.Find(x => (x.stageID == stageID) && (x.isAfterClearing == afterClearing));
    }

    public static List<StoryMast> GetStoryMastList()
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        return mdb.m_StoryMast.item;
    }

    /// <summary>
    /// FindAll builds a new list, so sorting it by ascending index leaves the master table's order
    /// untouched. Example: indices 3, 1, 2 come back as 1, 2, 3.
    /// </summary>
    public static List<StoryTalkMast> GetStoryTalkMastList(int storyID)
    {
        MasterDBManager mdb = Singleton<MasterDBManager>.GetInstance();
        List<StoryTalkMast> list = mdb.m_StoryTalkMast.item.FindAll(x => x.storyID == storyID);
        list.Sort((StoryTalkMast a, StoryTalkMast b) => {
            return a.index - b.index;
        });
        return list;
    }
}
