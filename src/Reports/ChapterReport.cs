/*
 * Holds per-chapter records in a static list read once from storage; Find hands them out, and
 * Update writes the whole list back.
 */
using System.Collections.Generic;
using com.SoltaTra.Model;

//闯关报告
public class ChapterReportHelper
{
    /// <summary>
    /// 物品列表
    /// </summary>
    private static List<ChapterReport> chapterReports;

    static ChapterReportHelper()
    {
        //加载
        chapterReports = StorageHelper.Read<List<ChapterReport>>("chapterReports");
    }


    public static ChapterReport Find(int Id)
    {
        var result = chapterReports.Find(m => m.Id == Id);
        if (result == null)
        {
            // An unknown Id gets a new default-valued record added to the list, so later calls
            // with that Id return this same object.
            result = new ChapterReport() { Id = Id };
            chapterReports.Add(result);
        }
        return result;
    }

    public static void Update()
    {
        // Edits and new records stay only in memory until this runs.
        StorageHelper.Save(chapterReports, "chapterReports");
    }
}

//闯关报告
public class ChapterReport
{
    public int Id
    {
        get;
        set;
    }

    public float Duration
    {
        get;
        set;
    }

    public int Status
    {
        get;
        set;
    }

    public bool Locked
    {
        get;
        set;
    }

    public int RecoTimes
    {
        get;
        set;
    }

    public int RecoCorrectTimes
    {
        get;
        set;
    }
}
