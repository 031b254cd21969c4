/*
 * Tracks daily usage history. HistoryReportHelper loads the saved list once, Today returns or
 * creates the entry whose Date matches today's short-date string, and Update saves the whole list.
 * HistoryReport accumulates play time per chapter and per puzzle game in History entries, adding
 * to an existing entry's Duration rather than adding a duplicate.
 */
using System;
using System.Collections.Generic;
using com.SoltaTra.Model;
public class HistoryReportHelper
{

    /// <summary>
    /// 物品列表
    /// </summary>
    private static List<HistoryReport> historyReport;

    static HistoryReportHelper()
    {
        //加载

        historyReport = StorageHelper.Read<List<HistoryReport>>("historyReport");
    }

    /// <summary>
    /// 表示当天的历史报告
    /// </summary>
    /// <value>The Today</value>
    public static HistoryReport Today
    {  
        get
        {
            // The "d" format follows the current culture, so a saved Date matches only while the
            // culture is unchanged. Each new day creates a new entry.
            var result = historyReport.Find(m => m.Date == System.DateTime.Today.ToString("d"));
            if (result == null)
            {
                // Initialising both lists here is what lets the Add methods call Find on them. The
                // entry is added to the cache but reaches storage only through Update.
                result = new HistoryReport() { Date = System.DateTime.Today.ToString("d"),Chapter = new List<History>(), 
                    PuzzleGame = new List<History>(),Comment = string.Empty };
                historyReport.Add(result);
            }
            return result;
        }
    }

    /// <summary>
    /// 因为是对象引用属性，所以需要显示保存
    /// </summary>
    public static void Update(){
        StorageHelper.Save(historyReport, "historyReport");
    }
}

//历史报告
public class HistoryReport
{
    /// <summary>
    /// the date foramt like 2014/4/5
    /// </summary>
    public string Date{ get; set;}

    /// <summary>
    /// 每次玩的时长
    /// </summary>
    public float Duration{ get; set;}

    /// <summary>
    /// 闯关报告添加方法
    /// </summary>
    public void AddChapterHistory(int chapterId, float duration){
        var result = Chapter.Find(m => m.Id == chapterId);
        if (result == null)
        {
            result = new History() { Id = chapterId, Duration = duration };
            Chapter.Add(result);
        }
        else{
            // Repeated plays of one chapter add up; for example, durations of 30 then 45 give 75.
            result.Duration+=duration;
        }
    }

    public List<History> Chapter{ get; set;}

    /// <summary>
    /// 记录益智游戏的情况
    /// </summary>
    /// <param name="gameModule">Game module.</param>
    /// <param name="duration">Duration.</param>
    public void AddPuzzleGameHistory(string gameModule, float duration){

        // The module name is mapped to its numeric game id through ContentsHelper.PuzzleGames, so
        // durations are keyed by id, not by module.
        var gameId =  ContentsHelper.PuzzleGames.Find(m=>m.Module == gameModule).Id;
        var result = PuzzleGame.Find(m => m.Id == gameId);
        if (result == null)
        {
            result = new History() { Id = gameId, Duration = duration };
            PuzzleGame.Add(result);
        }
        else{
            // As with chapters, a second play of the same game adds to the first entry's Duration
            // instead of creating another.
            result.Duration+=duration;
        }
    }

    public List<History> PuzzleGame{ get; set;}

    /// <summary>
    /// 背景音乐听多久
    /// </summary>
    public float Music { get; set;}


    public string Comment { get; set;}


}

public class History{
    /// <summary>
    /// 玩益智游戏的Id
    /// </summary>
    public int Id{ get; set;}

    public float Duration{ get; set;}
}
