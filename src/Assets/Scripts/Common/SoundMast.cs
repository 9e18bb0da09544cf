/*
 * Two tag-to-file-name tables, one for BGM and one for sound effects, which MasterDBManager
 * searches for the first matching tag.
 */
using System.Collections.Generic;

[System.Serializable]
public class SoundBGMMast
{
    public string tag;
    public string fileName;
}

[System.Serializable]
public class SoundBGMMastContainer
{
    public List<SoundBGMMast> item;
}

[System.Serializable]
public class SoundSEMast
{
    public string tag;
    public string fileName;
}

[System.Serializable]
public class SoundSEMastContainer
{
    public List<SoundSEMast> item;
}
