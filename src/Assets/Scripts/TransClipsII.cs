/*
 * Renders a swipeable series of chapter cards through a private camera into a 512×512
 * RenderTexture, which the caller displays through the RenderTexture property. Each card is a
 * CardClips placed 6 units apart along negative x, and switching eases the camera's x to the
 * selected card. A card is built lazily when first shown. When the last of any overlapping switch
 * animations finishes, every card except the current one is destroyed, so normally only one or two
 * cards exist. OnDraw must be called from OnGUI each frame, because it reads Event.current to
 * drive drag gestures and the auto-advance timer.
 */
using System.Collections.Generic;
using UnityEngine;
using com.SoltaTra.Model;
using System;

/// <summary>
/// 转场动画
/// </summary>
public class TransClipsII
{
    /// <summary>
    /// Cards in display order; a card at index i sits at local x = -6 * i, and the camera targets
    /// the same x.
    /// </summary>
    private List<ChapterCard> items;
    private CHResources chapterRes;
    /// <summary>
    /// Index of the card being shown or switched to; it is 0 when the constructor builds the first
    /// card.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Auto-advance period in seconds, compared with autoDelta in OnDraw.
    /// </summary>
    private int interval = 5; //转场时间, S
    private Camera myCamera;
    private GUIEvent mouseDrag;
    /// <summary>
    /// Live card objects keyed by item index; entries other than currentIndex are released once all
    /// switch animations end.
    /// </summary>
    private Dictionary<int, CardClips> transClips;
    /// <summary>
    /// Number of camera switch animations still running; the cleanup in SwitchToNext(int, float)
    /// runs only when it drops back to 0.
    /// </summary>
    private int pointer;
    private GameObject gameObject;
    /// <summary>
    /// True while the overshoot "bounce" at either end is playing, so repeated swipes past an end
    /// don't stack bounces.
    /// </summary>
    private bool overFlowAnima;
    private bool wordCard;
    private bool autoChange;
    /// <summary>
    /// Seconds accumulated toward the next auto-advance; reset by any drag, by toggling AutoChange
    /// and after each advance.
    /// </summary>
    private float autoDelta;

    /// <summary>
    /// 开始
    /// </summary>
    /// <param name="chapterRes"></param>
    /// <param name="items"></param>
    /// <param name="wordCard">生字卡</param>
    public TransClipsII(CHResources chapterRes, List<ChapterCard> items, bool wordCard)
    {
        // Root object that owns the camera and becomes the parent of every card, so destroying it
        // also destroys all cards.
        gameObject = UnityEngine.Object.Instantiate(new LocalResources("TransClips").GetObject<GameObject>("TransClips")) as GameObject;
        this.chapterRes = chapterRes;
        this.items = items;
        this.wordCard = wordCard;

        myCamera = gameObject.GetComponentInChildren<Camera>();
        // Square aspect to match the square render target created below.
        myCamera.aspect = 1f;
        // 512×512 target with a 24-bit depth buffer; it is released in Destroy.
        RenderTexture renderTexture = new RenderTexture(512, 512, 24, RenderTextureFormat.Default);
        myCamera.targetTexture = renderTexture;

        transClips = new Dictionary<int, CardClips>();
        // Word cards use the animated back face when an "anima/<ID>" prefab exists and fall back
        // to the picture/text cross-fade otherwise; other cards always use the cross-fade.
        if (wordCard)
        {
            GameObject animaPrefab = chapterRes.TryGetGameObject("anima/" + items[currentIndex].ID);
            if (animaPrefab)
            {
                transClips[currentIndex] = new _WordCardClips(gameObject, new Vector3(0 - currentIndex * 6, 0, 0),
                    chapterRes.GetTexture("picture/" + items[currentIndex].ID),
                    animaPrefab);
            }
            else
            {
                transClips[currentIndex] = new _TransClips(gameObject, new Vector3(0 - currentIndex * 6, 0, 0),
                    chapterRes.GetTexture("picture/" + items[currentIndex].ID),
                    chapterRes.GetTexture("text/" + items[currentIndex].ID));
            }
        }
        else
        {
            transClips[currentIndex] = new _TransClips(gameObject, new Vector3(0 - currentIndex * 6, 0, 0),
                    chapterRes.GetTexture("picture/" + items[currentIndex].ID),
                    chapterRes.GetTexture("text/" + items[currentIndex].ID));
        }
        // Drag callbacks reach OnDrag only while OnDraw keeps calling mouseDrag.Drag().
        mouseDrag = new GUIEvent();
        mouseDrag.OnDrag += OnDrag;
    }
    /// <summary>
    /// 切换
    /// </summary>
    public event Action<int> OnSwitching;
    /// <summary>
    /// 当前展示项
    /// </summary>
    public event Action<int> OnSelected;
    /// <summary>
    /// 到达顶部或底部
    /// </summary>
    public event Action<bool> OnOverFlow;
    /// <summary>
    /// 自动切换
    /// </summary>
    public bool AutoChange
    {
        get { return autoChange; }
        set
        {
            autoChange = value;
            // Restarts the countdown so enabling auto change waits a full interval before the
            // first advance.
            autoDelta = 0;
        }
    }
    /// <summary>
    /// 剩余秒数
    /// </summary>
    public string Remaining
    {
        // Countdown shown as a whole number. For example, autoDelta 0.5 gives (int)4.5 = 4, 4 % 5
        // = 4, + 1 = "5"; autoDelta 4.5 gives (int)0.5 = 0, + 1 = "1".
        get { return ((int)(interval - autoDelta) % interval + 1).ToString(); }
    }
    /// <summary>
    /// 渗透纹理
    /// </summary>
    public RenderTexture RenderTexture
    {
        get { return myCamera.targetTexture; }
    }
    /// <summary>
    /// 左滑动<see cref="GestureDirection.Left"/>、右滑动<see cref="GestureDirection.Right"/><see cref="GestureDirection.None"/>
    /// </summary>
    /// <param name="obj"></param>
    private void OnDrag(GestureDirection obj)
    {
        // Any gesture, tap or swipe, postpones the next auto-advance by a full interval.
        autoDelta = 0;
        // None counts as a tap: it toggles the current card's face and reports the card as
        // selected without moving.
        if (obj == GestureDirection.None)
        {
            //点击动画
            transClips[currentIndex].SwitchingAnimation();
            if (OnSelected != null)
                OnSelected(currentIndex);
        }
        else if (obj == GestureDirection.Right)
        {
            // A right swipe passes true, which moves to the lower index.
            SwitchToNext(true);
        }
        else if (obj == GestureDirection.Left)
        {
            SwitchToNext(false);
        }
    }
    /// <summary>
    /// 文本、图片切换
    /// </summary>
    public void SwitchingAnimation()
    {
        transClips[currentIndex].SwitchingAnimation();
    }

    /// <summary>
    /// 翻转纹理
    /// </summary>
    public void SwitchToBack()
    {
        (transClips[currentIndex] as _WordCardClips)?.SwitchToBack();
    }

    /// <summary>
    /// 切换到上一个或下一个
    /// </summary>
    /// <param name="next"></param>
    public void SwitchToNext(bool next)
    {
        // true steps back to index - 1; false steps forward to index + 1. At either end the camera
        // plays an overshoot bounce instead.
        if (next)
        {
            if (currentIndex > 0)
            {
                currentIndex--;
                SwitchToNext(currentIndex);
            }
            else
            {
                OverFlow(true);
            }
        }
        else
        {
            if (currentIndex < items.Count - 1)
            {
                currentIndex++;
                SwitchToNext(currentIndex);
            }
            else
            {
                OverFlow(false);
            }
        }
    }
    /// <summary>
    /// 翻到底部
    /// </summary>
    /// <param name="left"></param>
    private void OverFlow(bool left)
    {
        // Ignores the request while a bounce is already running; the flag is cleared in the
        // completion callback.
        if (overFlowAnima)
            return;
        overFlowAnima = true;
        if (OnOverFlow != null)
            OnOverFlow(left);
        AnimationCurve curve;
        if (left)
        {
            // The first end (index 0, x = 0): the camera moves past it to x = 1 at half time and
            // settles back at 0.
            curve = new AnimationCurve(new Keyframe(0, myCamera.transform.localPosition.x), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        }
        else
        {
            // The last end: for example, with currentIndex 3 the camera reaches x = -19 at half
            // time and returns to -18.
            curve = new AnimationCurve(new Keyframe(0, myCamera.transform.localPosition.x), new Keyframe(0.5f, currentIndex * -6f - 1f), new Keyframe(1f, currentIndex * -6f));
        }
        // The camera's y is pinned to 1 while the curve drives x.
        EvaluateAnimation.StartCoroutine(curve, 0.035f, (myValue) =>
        {
            myCamera.transform.localPosition = new Vector3(myValue, 1, 0);
        }, () =>
        {
            overFlowAnima = false;
        });
    }
    /// <summary>
    /// 切换
    /// </summary>
    public void Switch(int index)
    {
        // Selecting the card already shown does nothing, so no events are raised.
        if (index == currentIndex)
            return;
        currentIndex = index;
        // Passes 1f as the easing step, where swipes use the default 1/50.
        SwitchToNext(currentIndex, 1f);
    }
    /// <summary>
    /// 切换到上一个或下一个
    /// </summary>
    /// <param name="next"></param>
    private void SwitchToNext(int index, float deltaTime = 1f / 50f)
    {
        // Counted before the card is built so the completion callback's decrement always has a
        // matching increment.
        pointer++;
        // Cards released by an earlier cleanup are rebuilt here with the same face rules as the
        // constructor.
        if (!transClips.ContainsKey(index))
        {//新图像 生成对象
            if (wordCard)
            {
                GameObject animaPrefab = chapterRes.TryGetGameObject("anima/" + items[index].ID);
                if (animaPrefab)
                {
                    transClips[index] = new _WordCardClips(gameObject, new Vector3(0 - index * 6, 0, 0),
                        chapterRes.GetTexture("picture/" + items[index].ID),
                        animaPrefab);
                }
                else
                {
                    transClips[index] = new _TransClips(gameObject, new Vector3(0 - index * 6, 0, 0),
                        chapterRes.GetTexture("picture/" + items[index].ID),
                        chapterRes.GetTexture("text/" + items[index].ID));
                }
            }
            else
            {
                transClips[index] = new _TransClips(gameObject, new Vector3(0 - index * 6, 0, 0),
                    chapterRes.GetTexture("picture/" + items[index].ID),
                    chapterRes.GetTexture("text/" + items[index].ID));
            }
        }
        if (OnSwitching != null)
            OnSwitching(index);
        // Eases from the camera's current x rather than from the previous card's x, so a switch
        // that interrupts another continues smoothly from mid-flight.
        EvaluateAnimation.StartEasing(EaseType.easeOutCubic, myCamera.transform.localPosition.x, (index * -6),
            deltaTime, (myValue) =>
        {
            if (myCamera)
                myCamera.transform.localPosition = new Vector3(myValue, 1, 0);
        }, () =>
        {
            // Only the last overlapping switch does the cleanup; earlier completions just
            // decrement the count.
            pointer--;
            if (pointer == 0)
            {
                // Keys are collected first because the dictionary cannot be modified while it is
                // enumerated.
                List<int> releases = new List<int>();
                foreach (int key in transClips.Keys)
                {
                    if (key != currentIndex)
                        releases.Add(key);
                }
                foreach (int key in releases)
                {
                    transClips[key].Destroy();
                    transClips.Remove(key);
                }
                if (OnSelected != null)
                    OnSelected(currentIndex);
            }
        });
    }

    /// <summary>
    /// 渲染
    /// </summary>
    public void OnDraw()
    {
        mouseDrag.Drag();
        // Time is added only on Repaint events, which come once per frame; layout and input events
        // would otherwise count the same frame more than once.
        if (autoChange && Event.current.type == EventType.Repaint)
        {
            autoDelta += Time.deltaTime;
            if (autoDelta > interval)
            {
                // Wraps to the first card after the last one. For example, with 4 items index 3
                // advances to 0.
                currentIndex = (currentIndex + 1) % items.Count;
                SwitchToNext(currentIndex);
                autoDelta = 0;
            }
        }
    }
    /// <summary>
    /// 激活
    /// </summary>
    /// <param name="value"></param>
    public void SetActive(bool value)
    {
        if (gameObject)
        {
            gameObject.SetActive(value);
            // Only the current card is notified; other cards still alive are inactive together
            // with the root anyway.
            transClips[currentIndex].SetActive(value);
        }
    }

    /// <summary>
    /// 释放
    /// </summary>
    public void Destroy()
    {
        if (gameObject)
        {
            // The render texture is destroyed explicitly because it is not a child of the root
            // object.
            UnityEngine.Object.Destroy(RenderTexture);
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
/// <summary>
/// 生字卡转场动画
/// </summary>
public class _WordCardClips : CardClips
{
    /// <summary>
    /// mianpian is the front face showing the picture; gameObject is the instantiated animated back
    /// face.
    /// </summary>
    private GameObject gameObject, mianpian;
    private Animation animation;

    public _WordCardClips(GameObject parent, Vector3 position, Texture picture, GameObject text)
    {
        //正面
        mianpian = UnityEngine.Object.Instantiate(new LocalResources("TransClips").GetObject<GameObject>("mianpian")) as GameObject;
        mianpian.GetComponent<Renderer>().material.mainTexture = picture;
        mianpian.transform.parent = parent.transform;
        // Front face sits 0.5 units nearer along y than the back face at the same card position.
        mianpian.transform.localPosition = position + new Vector3(0, 0.5f, 0);
        //背面 带动画
        gameObject = UnityEngine.Object.Instantiate(text) as GameObject;
        animation = gameObject.GetComponentInChildren<Animation>();
        // The back animation stays stopped until the front fades away; once started it loops.
        animation.Stop();
        gameObject.transform.parent = parent.transform;
        gameObject.transform.localPosition = position;
        animation.wrapMode = WrapMode.Loop;
    }
    /// <summary>
    /// 图文转换
    /// </summary>
    public void SwitchingAnimation()
    {
        float start, target;
        // Toggles only when the front's alpha is exactly 0 or 1; a call during a fade falls
        // through to the return and is ignored.
        if (mianpian.GetComponent<Renderer>().material.color.a == 0)
        {
            animation.Stop();
            start = 0; target = 1;
        }
        else if (mianpian.GetComponent<Renderer>().material.color.a == 1)
        {
            animation.Play();
            start = 1; target = 0;
        }
        else
        {
            return;
        }
        EvaluateAnimation.StartEasing(EaseType.linear, start, target, 0.02f, (myValue) =>
        {
            if (mianpian)
                mianpian.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, myValue);
        }, () => { });
    }

    /// <summary>
    /// Fades the front out and starts the back animation; does nothing if the back animation is
    /// already playing.
    /// </summary>
    public void SwitchToBack()
    {
        if (animation.isPlaying)
            return;
        animation.Play();
        EvaluateAnimation.StartEasing(EaseType.linear, 1, 0, 0.02f, (myValue) =>
            {
                if (mianpian)
                    mianpian.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, myValue);
            }, () => { });
    }

    public void Destroy()
    {
        UnityEngine.Object.Destroy(mianpian);
        UnityEngine.Object.Destroy(gameObject);
    }
    /// <summary>
    /// No extra state needs restoring here when the card is reactivated.
    /// </summary>
    public void SetActive(bool value)
    {
    }
}
/// <summary>
/// 转场动画
/// </summary>
public class _TransClips : CardClips
{
    private CHResources resources;
    private GameObject gameObject, groupOne, groupTwo;
    private Transform planeOne, planeTwo;
    private string animaName;
    /// <summary>
    /// Builds an empty holder at the card position, then fills it with two animated groups through
    /// UpdateTexture.
    /// </summary>
    public _TransClips(GameObject parent, Vector3 position, Texture picture, Texture text)
    {
        resources = new LocalResources("TransClips");
        //gameobject
        gameObject = new GameObject();
        gameObject.name = "TransClips";
        gameObject.transform.parent = parent.transform;
        gameObject.transform.localPosition = position;
        //PLANE1 TEXT
        UpdateTexture(picture, text);
        gameObject.transform.localScale = new Vector3(1, 1, 1);

    }
    /// <summary>
    /// Each group is a random prefab variant; Random.Range with ints excludes the upper bound, so
    /// variants 0 to 3.
    /// </summary>
    private void UpdateTexture(Texture picture, Texture text)
    {
        //TEXT
        groupOne = UnityEngine.Object.Instantiate(resources.GetObject<GameObject>("GroupOne/" + UnityEngine.Random.Range(0, 4))) as GameObject;
        groupOne.transform.parent = gameObject.transform;
        groupOne.transform.localPosition = Vector3.zero;
        groupOne.name = "groupOne";

        // The child paths are hard-coded, so every GroupOne/GroupTwo variant must contain
        // Group01/Plane01 or Group02/Plane02.
        planeOne = groupOne.transform.Find("Group01/Plane01");
        planeOne.GetComponent<Renderer>().material.mainTexture = text;
        // Text starts fully transparent and the picture fully opaque, so the picture shows first
        // and the text appears after the first toggle.
        planeOne.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);

        groupTwo = UnityEngine.Object.Instantiate(resources.GetObject<GameObject>("GroupTwo/" + UnityEngine.Random.Range(0, 4))) as GameObject;
        groupTwo.transform.parent = gameObject.transform;
        groupTwo.transform.localPosition = Vector3.zero;
        groupTwo.name = "groupTwo";

        planeTwo = groupTwo.transform.Find("Group02/Plane02");
        planeTwo.GetComponent<Renderer>().material.mainTexture = picture;
        planeTwo.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
    }
    /// <summary>
    /// 转换
    /// </summary>
    public void SwitchingAnimation()
    {
        float start, target;
        // The text plane's alpha decides direction: 0 plays "First" and fades text in, 1 plays
        // "Second" and fades it out. Any other value means a fade is in progress and the call is
        // ignored.
        if (planeOne.GetComponent<Renderer>().material.color.a == 0)
        {
            animaName = "First";
            start = 0; target = 1;
        }
        else if (planeOne.GetComponent<Renderer>().material.color.a == 1)
        {
            animaName = "Second";
            start = 1; target = 0;
        }
        else
        {
            return;
        }
        groupOne.GetComponent<Animation>().Play(animaName);
        // The easing step is divided by the clip length so the fade lasts as long as the group's
        // animation clip.
        EvaluateAnimation.StartEasing(EaseType.linear, start, target
            , 0.02f / groupOne.GetComponent<Animation>()[animaName].length
            , (myValue) =>
        {
            if (planeOne)
                planeOne.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, myValue);
        }, () =>
        {
            // The name is kept if the card was inactive when the fade ended, so SetActive(true)
            // can replay the clip.
            if (planeOne && planeOne.gameObject.activeInHierarchy)
            {
                animaName = string.Empty;
            }
        });
        // The picture plane fades in the opposite direction at the same time, making a cross-fade.
        groupTwo.GetComponent<Animation>().Play(animaName);
        EvaluateAnimation.StartEasing(EaseType.linear, target, start
            , 0.02f / groupTwo.GetComponent<Animation>()[animaName].length
            , (myValue) =>
        {
            if (planeTwo)
                planeTwo.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, myValue);
        }, null);
    }

    public void Destroy()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    public void SetActive(bool value)
    {
        // Replays the last clip on both groups only when a switch had not finished cleanly, as
        // recorded in animaName.
        if (value && !String.IsNullOrEmpty(animaName))
        {
            groupOne.GetComponent<Animation>().Play(animaName);
            groupTwo.GetComponent<Animation>().Play(animaName);
        }
    }
}
