/*
 * Caches the saved album list from StorageHelper and hands out live references through Albums and
 * Find. Edits therefore change the cache directly and persist only when Update writes the whole
 * list back under the albums key. FrontCoverChanged only relays an album to OnFrontCoverChanged
 * subscribers.
 */
using System;
using System.Collections.Generic;
using com.SoltaTra.Model;

public class AlbumsHelper
{
    /// <summary>
    /// 物品列表
    /// </summary>
    private static List<Album> albums;

    public static event Action<Album> OnFrontCoverChanged;

    static AlbumsHelper()
    {
        //加载
        albums = StorageHelper.Read<List<Album>>("albums");
    }

    /// <summary>
    /// 当前缓存
    /// </summary>
    public static List<Album> Albums
    {
        get
        {
            return albums;
        }
    }

    public static void Update()
    {
        StorageHelper.Save(albums, "albums");
    }

    public static void FrontCoverChanged(Album album)
    {
        if (OnFrontCoverChanged != null)
        {
            OnFrontCoverChanged(album);
        }
    }

    public static Album Find(string name)
    {
        var result = albums.Find(m => m.name == name);
        if (result == null)
        {
            // A missing name creates and caches an empty album, which is not saved until Update.
            result = new Album() { name = name, frontCover = string.Empty, photos = new List<string>() };
            albums.Add(result);
        }

        return result;
    }
}
