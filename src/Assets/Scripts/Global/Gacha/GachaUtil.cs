/*
 * Draws gacha results as player unit IDs. Each draw first picks a rank by weighted random over the
 * gacha's probability rows, then picks uniformly among units of that rank that start their
 * evolution chain. The 11-draw and single-draw helpers repeat that draw, and the tutorial helper
 * returns a fixed list.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GachaUtil
{
    const int DRAW_LOTS_SEQ_11 = 11;

    public static List<int> DrawLots_11(int gachaID)
    {
        List<int> lots = new List<int>(DRAW_LOTS_SEQ_11);
        for(int i=0 ; i<DRAW_LOTS_SEQ_11 ; i++)
        {
            lots.Add(DrawLots(gachaID));
        }
        return lots;
    }
    
	public static List<int> DrawLots_Tutorial()
	{
		// チュートリアル中に出せるユニット(永久強化できないランク2)
		List<int> lots = new List<int>(1);
		lots.Add(2);
		return lots;
	}
    
	public static List<int> DrawLots_1(int gachaID)
	{
		List<int> lots = new List<int>(1);
		lots.Add(DrawLots(gachaID));
		return lots;
	}
    
    private static int DrawLots(int gachaID)
    {
        int rank = CalcUnitRank(gachaID);

        List<PlayerUnitMast> list = MasterDBManager.GetPlayerUnitMastList().FindAll(x => x.rank == rank);
		// Evolved forms (level above 1) are dropped, so only first-stage units come out. The drawn
		// rank must still have at least one such unit for list[idx] to exist.
		list.RemoveAll( x => MasterDBManager.CalcPlayerUnitEvolutionLevel(x.id) > 1);
		
        int idx = Random.Range(0, list.Count);
        return list[idx].id;
    }

    public static int CalcUnitRank(int gachaID)
    {
        List<GachaProbabilityMast> list = MasterDBManager.GetGachaProbabilityMastList(gachaID);
        int listCount = list.Count;
        if( listCount <= 0 )
        {
            return 0;
        }
        int boundary = 0;
        for(int i=0 ; i<listCount ; i++)
        {
            boundary += list[i].rate;
        }
        int ret = 0;
        int n = Random.Range(0, boundary);
        int b = 0;
        // Rates 70, 25, 5 give a boundary of 100; n = 72 passes 70 and falls under 95, so the
        // second row's rank is returned. If all rates are zero, nothing matches and the rank is 0.
        for(int i=0 ; i<listCount ; i++)
        {
            b += list[i].rate;
            if( n < b )
            {
                ret = list[i].rank;
                break;
            }
        }
        return ret;
    }
}
