/*
 * Plays songs through the attached AudioSource, loading each from a local cache file when one
 * exists and otherwise from its URL, then saving newly fetched bytes to that cache. Play(Song)
 * disposes the shared www request and stops the running IPlay coroutine before starting a new one,
 * so only one load is active at a time. The www and song fields are shared by Play, Stop, IPlay
 * and OnDestroy. Update turns the sample position into seconds each frame and raises PlayComplete
 * when playback halts near the clip's end. DownLoad only fills the cache, using its own local
 * request.
 */
using UnityEngine;
using System.Collections;
using com.SoltaTra.Model;

/// <summary>
/// 音乐播放控制.
/// </summary>
public class MusicPlayer : MonoBehaviour
{

    private string cacheDirectory;//缓存目录

    private WWW www;//多媒体加载对象
    private Song song;//当前播放的歌曲
    private float currentTime;//当前播放位置
    /// <summary>
    /// Nonzero placeholder until a clip loads; Stop resets it to this same value.
    /// </summary>
    private float duration = 0.001f;//持续时长

    public event System.Action PlayComplete;

    void Awake()
    {
        cacheDirectory = CHPath.TemporaryCacheFilePath;
    }
    /// <summary>
    /// Duration
    /// </summary>
    public float Duration
    {
        set { duration = value; }
        get { return duration; }
    }
    /// <summary>
    /// 是否正在播放
    /// </summary>
    /// <returns><c>true</c>, if playing was ised, <c>false</c> otherwise.</returns>
    public bool IsPlaying
    {
        get
        {
            return GetComponent<AudioSource>().isPlaying;
        }
    }

    /// <summary>
    /// 当前位置
    /// </summary>
    /// <returns>The current time.</returns>
    public float CurrentTime
    {
        set
        {
            if (GetComponent<AudioSource>().clip)
            {
                currentTime = value;
                // Seconds become a sample index, e.g. 12.5 s at 44100 Hz gives sample 551250; with
                // no clip the setter does nothing and currentTime keeps its old value.
                GetComponent<AudioSource>().timeSamples = (int)(currentTime * GetComponent<AudioSource>().clip.frequency);
            }
        }
        get
        {
            return currentTime;
        }
    }
    /// <summary>
    /// 播放
    /// </summary>
    /// <param name="song">Song.</param>
    public void Play(Song song)
    {
        // A previous song that is still loading has its request disposed and its Cache progress
        // reset to 0.
        if (this.song != null)
        {
            if (www != null)
            {
                www.Dispose();
                www = null;
            }
            this.song.Cache = 0;
            // Stopping by name works only because IPlay is also started by name below.
            StopCoroutine("IPlay");
        }
        StartCoroutine("IPlay", song);
    }
    /// <summary>
    /// 播放
    /// </summary>
    public void Play()
    {
        GetComponent<AudioSource>().Play();
    }
    /// <summary>
    /// 停止
    /// </summary>
    public void Stop()
    {
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = null;
        GetComponent<AudioSource>().timeSamples = 0;

        currentTime = 0;
        duration = 0.001f;

        song = null;

        if (www != null)
        {
            www.Dispose();
            www = null;
        }
    }
    /// <summary>
    /// 暂停
    /// </summary>
    public void Pause()
    {
        GetComponent<AudioSource>().Pause();
    }
    /// <summary>
    /// 音量
    /// </summary>
    public float Volume
    {
        get
        {
            return GetComponent<AudioSource>().volume;
        }
        set
        {
            GetComponent<AudioSource>().volume = value;
        }
    }
    /// <summary>
    /// 缓存
    /// </summary>
    public void DownLoad(Song song)
    {
        StartCoroutine(IDownLoad(song));
    }
    private IEnumerator IDownLoad(Song song)
    {
        string url = song.Path;
        // Built the same way as in IPlay, so a downloaded file is found there later.
        string urlHash = Md5Hash.GetMd5Hash(IOHandle.GetFileName(url)) + IOHandle.GetExtension(url);

        WWW www = new WWW(url);
        // Cache mirrors download progress from 0 to 1, updated once per frame.
        while (www != null && !www.isDone)
        {
            song.Cache = www.progress;
            yield return null;
        }

        if (www == null)
            yield break;

        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            www = null;
            SDKEvents.ErrorHandle(10000, "连接网络失败，请确保您的设备已连接网络！\nConnect to the network fails, make sure your device is connected to the network!");
            yield break;
        }

        if (string.IsNullOrEmpty(www.error))
        {
            song.Cache = 1;
            IOHandle.Save(www.bytes, cacheDirectory + urlHash);
        }
        if (string.IsNullOrEmpty(www.error))
        {
            SongsHelper.UpdateCacheSong(song);
        }
        www.Dispose();
        www = null;
    }
    /// <summary>
    /// 缓存并播放
    /// </summary>
    private IEnumerator IPlay(Song song)
    {
        this.song = song;
        string url = song.Path;
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = null;
        GetComponent<AudioSource>().timeSamples = 0;
        currentTime = 0;
        string urlHash = Md5Hash.GetMd5Hash(IOHandle.GetFileName(url)) + IOHandle.GetExtension(url);
        bool fileExists = IOHandle.Exists(cacheDirectory + urlHash);
        www = new WWW(fileExists ? "file://" + cacheDirectory + urlHash : url);
        // Ends early on an error; the null check covers Stop or Play disposing the shared request
        // mid-load.
        while (www != null && string.IsNullOrEmpty(www.error) && !www.isDone)
        {
            if (!fileExists)
            {
                song.Cache = www.progress;
            }
            yield return null;
        }
        if (www == null)
            yield break;

        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            www = null;
            SDKEvents.ErrorHandle(10000, "连接网络失败，请确保您的设备已连接网络！\nConnect to the network fails, make sure your device is connected to the network!");
            yield break;
        }

        // Arguments request a non-3D, non-streamed clip.
        GetComponent<AudioSource>().clip = www.GetAudioClip(false, false);
        if (GetComponent<AudioSource>().clip)
        {
            duration = GetComponent<AudioSource>().clip.length;
            GetComponent<AudioSource>().Play();
        }

        // Bytes are saved only when they came from the network, since a cached load is already on
        // disk.
        if (string.IsNullOrEmpty(www.error) && !fileExists)
        {
            song.Cache = 1;
            IOHandle.Save(www.bytes, cacheDirectory + urlHash);
        }
        if (string.IsNullOrEmpty(www.error))
        {
            SongsHelper.UpdateCacheSong(song);
        }
        www.Dispose();
        www = null;
        // Clearing song stops a later Play from resetting this finished song's Cache to 0.
        this.song = null;
    }
    void Update()
    {
        if (GetComponent<AudioSource>().isPlaying)
        {
            // E.g. 88200 samples at 44100 Hz gives 2 s.
            currentTime = GetComponent<AudioSource>().timeSamples * 1.0f / GetComponent<AudioSource>().clip.frequency;
        }
        else
        {
            // A pause mid-track fails this test; e.g. a 180 s clip last seen at 179.97 s passes,
            // since 180 < 180.02.
            if (GetComponent<AudioSource>().clip && GetComponent<AudioSource>().clip.length > 0 && GetComponent<AudioSource>().clip.length < currentTime + 0.05f) //播放结束
            {
                // Resetting the position makes the event fire once rather than every frame.
                currentTime = 0;
                GetComponent<AudioSource>().timeSamples = 0;

                if (PlayComplete != null)
                    PlayComplete();
            }
        }
    }
    void OnDestroy()
    {
        // A song destroyed mid-load has its partial progress cleared.
        if (song != null && song.Cache < 1)
        {
            song.Cache = 0;
        }
    }
}
