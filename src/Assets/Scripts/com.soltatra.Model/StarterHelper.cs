/*
 * Startup component. Awake copies the URL prefix and storage key into the static helpers before
 * anything reads storage, since EarlyLearningHelper's static constructor reads storage once Start
 * calls Query. It also counts active use from mouse clicks and writes it to the daily history on
 * pause or destroy.
 */
using UnityEngine;
using com.SoltaTra.Model;

public class StarterHelper : MonoBehaviour
{
	public string UrlPrefix;
	public string Key;
	private static bool initFinished;
	public static UnityEngine.Font Font;
	
	public static bool InitFinished { get { return initFinished; } }

	private static float duration;
	public static float Duration { get { return StarterHelper.duration; } set { StarterHelper.duration = value; } }
	private float responseTime;
	
	void Awake() 
	{
		APIQueryHelper.UrlPrefix = UrlPrefix;
		StorageHelper.Key = Key;
		Font = new LocalResources("Contents").GetObject<Font>("Droid Sans Fallback Dynamic");
	}

	void Start() 
	{
		EventHelper.OnInitFinished += OnInitFinished;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		EarlyLearningHelper.Query();
		gameObject.AddComponent<ChapterView>();
		responseTime = Time.time;
		duration = HistoryReportHelper.Today.Duration;
	}
	
	public void OnInitFinished()
	{
		initFinished = true;
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0)) //鼠标左键按下
		{
			// Only gaps under 60 seconds count. Clicks at 10 s and 40 s add 30; a click 90 s after
			// the last adds nothing.
			if (Time.time - responseTime < 60f)
			{
				duration += Time.time - responseTime;
			}
			responseTime = Time.time;
		}
	}

	/// <summary>
	/// Unsubscribing removes the destroyed component from the static event.
	/// </summary>
	void OnDestroy()
	{
		EventHelper.OnInitFinished -= OnInitFinished;
		ConfigHelper.UsageTime = Time.time.ToString();
		HistoryReportHelper.Today.Duration = duration;
		HistoryReportHelper.Update();
	}

	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			ConfigHelper.UsageTime = Time.time.ToString();
			HistoryReportHelper.Today.Duration = duration;
			HistoryReportHelper.Update();
		}
	}
}
