/*
 * Keeps per-chapter score history for the hamster game. The list is loaded once from StorageHelper
 * under the beatHamsterReports key and written back in full on every Update. Scores are grouped by
 * difficulty, stored as a string key, and only the latest ten per group are kept.
 */
using System.Collections.Generic;
using com.SoltaTra.Model;

public class BeatHamsterReportHelper
{

    /// <summary>
    /// 物品列表
    /// </summary>
    private static List<BeatHamsterReport> beatHamsterReports;

    static BeatHamsterReportHelper()
    {
        //加载

        beatHamsterReports = StorageHelper.Read<List<BeatHamsterReport>>("beatHamsterReports");
    }

    public static void Update(int chapterId, int difficulty, int score)
    {
        var result = beatHamsterReports.Find(m => m.Id == chapterId);
        if (result == null)
        {
            // An unknown chapter gets a new record, added to the cached list.
            result = new BeatHamsterReport() { Id = chapterId, Scores = new Dictionary<string, List<int>>()};
            beatHamsterReports.Add(result);
        }

        if (!result.Scores.ContainsKey(difficulty.ToString())){
            result.Scores.Add(difficulty.ToString(), new List<int>());
        }

        // With ten scores already stored, the oldest is dropped before appending, so the list
        // stays at ten.
        if(result.Scores[difficulty.ToString()].Count>=10){
            //删除第0 个
            result.Scores[difficulty.ToString()].RemoveAt(0);
        }

        result.Scores[difficulty.ToString()].Add(score);



        StorageHelper.Save(beatHamsterReports, "beatHamsterReports");
    }
}

public class BeatHamsterReport
{
    public int Id
    {
        get;
        set;
    }

    public Dictionary<string,List<int>> Scores;
}
