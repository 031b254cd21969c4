/*
 * Keeps per-chapter jigsaw score history, loaded once from StorageHelper under the jigsawReports
 * key. Update finds or creates the chapter record, groups scores by difficulty as a string key,
 * trims each group to its latest ten, and saves the whole list.
 */
using System.Collections.Generic;

public class JigsawReportHelper
{

    /// <summary>
    /// 物品列表
    /// </summary>
    private static List<JigsawReport> jigsawReports;

    static JigsawReportHelper()
    {
        //加载

        jigsawReports = StorageHelper.Read<List<JigsawReport>>("jigsawReports");
    }

    public static void Update(int chapterId, int difficulty, int score)
    {
        var result = jigsawReports.Find(m => m.Id == chapterId);
        if (result == null)
        {
            // A chapter seen for the first time gets an empty score dictionary, so the lookups
            // below never meet a null Scores.
            result = new JigsawReport() { Id = chapterId, Scores = new Dictionary<string, List<int>>()};
            jigsawReports.Add(result);
        }

        if (!result.Scores.ContainsKey(difficulty.ToString())){
            result.Scores.Add(difficulty.ToString(), new List<int>());
        }

        // Ten stored scores plus one new score leaves ten: the oldest is removed before the
        // append.
        if(result.Scores[difficulty.ToString()].Count>=10){
            //删除第0 个
            result.Scores[difficulty.ToString()].RemoveAt(0);
        }

        result.Scores[difficulty.ToString()].Add(score);

        StorageHelper.Save(jigsawReports, "jigsawReports");
    }
}

public class JigsawReport
{
    public int Id
    {
        get;
        set;
    }

    public Dictionary<string,List<int>> Scores;
}
