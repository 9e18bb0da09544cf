using Xunit;
public class ScratchPU
{
	[Fact]
	public void MakeSave()
	{
		var dir = System.Environment.GetEnvironmentVariable("PU_DIR");
		if (dir == null) return;
		var p = Play.Boot(dir);
		p.Do("wait 2");
		var s = SaveDataManager.GetSaveData();
		s.GetTutorial().SetTutorialEnd();
		s.exp = 300000;
		s.GetUnit(2).Unlock(); s.GetUnit(3).Unlock(); s.GetUnit(11).Unlock();
		s.GetEnemy(1).Open(); s.GetEnemy(2).Open();
		SaveDataManager.Save();
	}
}
