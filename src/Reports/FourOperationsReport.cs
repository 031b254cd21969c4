/*
 * Keeps the last ten scores per difficulty for the four-operations game in a dictionary keyed by
 * the difficulty's string form. The dictionary is loaded once from storage and saved in full after
 * each Update.
 */
using System.Collections.Generic;

public class FourOperationsReportHelper
{

    /// <summary>
    /// 物品列表
    /// </summary>
    private static Dictionary<string, List<int>> fourOperationsReport;

    static FourOperationsReportHelper()
    {
        //加载
        fourOperationsReport = StorageHelper.Read<Dictionary<string,List<int>>>("fourOperationsReport");
    }

    public static void Update( int difficulty, int score)
    {
        if (!fourOperationsReport.ContainsKey(difficulty.ToString())){
            fourOperationsReport.Add(difficulty.ToString(), new List<int>());
        }
            
        // At ten entries, index 0 is dropped first, so the list never grows past ten.
        if(fourOperationsReport[difficulty.ToString()].Count>=10){
            //删除第0 个
            fourOperationsReport[difficulty.ToString()].RemoveAt(0);
        }

        fourOperationsReport[difficulty.ToString()].Add(score);

        StorageHelper.Save(fourOperationsReport, "fourOperationsReport");
    }
}
