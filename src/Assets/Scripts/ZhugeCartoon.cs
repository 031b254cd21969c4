/*
 * Draws an IMGUI cartoon character made of three texture layers (body frames, eye frames, mouth
 * frames) and animates it with coroutines started by name. The names come from CartoonActions
 * values, so they must match the coroutine method names exactly. The character stays at one of
 * four screen spots in placeVector, recomputed each OnGUI from the screen size. Clicks can open a
 * greeting menu or send it home, and other code calls Motion, GoGame, GameBack, Speak and
 * BadeAndSpeak. While the playing flag is set by a move coroutine, clicks are ignored and further
 * moves are refused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZhugeCartoon : MonoBehaviour
{
    /// <summary>
    /// Body frames; flightIndex values up to 14 are used, so the Flight folder must supply at least
    /// 15 textures.
    /// </summary>
    private Texture[] flightTexs;
    private int flightIndex;//0,1,2
    /// <summary>
    /// Top-left of the character in canvas units before the circular bobbing offset is added.
    /// </summary>
    private Vector2 cartoonVector;
    private float cartoonScale = 1.5f;
    /// <summary>
    /// currentPlace is where the character is, lastPlace is where GameBack returns toward, and
    /// casePlace is the most recent case spot passed to Motion.
    /// </summary>
    private CartoonPlace lastPlace, currentPlace, casePlace;
    /// <summary>
    /// 卡通形象缩放大小
    /// 设置范围 1.2 ~ 2.0
    /// </summary>
    public float CartoonScale
    {
        get { return cartoonScale; }
        // Stored as given; the moves overwrite it with 0.8 (Home), 1.2 (Game) or 1.5 (case).
        set { cartoonScale = value; }
    }
    private Texture[] greetingTexs;
    private Rect[] greetingRects;
    private bool playing;
    /// <summary>
    /// Bobbing offset on a circle of radius 10, advanced together with each body frame.
    /// </summary>
    private Vector2 circleVector;
    private float radian;
    private Texture[] speakTexs;
    private int speakIndex;//0,1,2
    private Texture[] winkTexs;
    private int winkIndex;//0,1,2
    private CHResources resources;
    private CHScreen screen;
    private Dictionary<CartoonPlace, Vector2> placeVector;
    // Use this for initialization
    private void Awake()
    {
        screen = new CHScreen();
        // Case spots shift by half the width beyond 2048. For example, width 2560 puts SmallCase
        // at x = 930 + 256 = 1186.
        placeVector = new Dictionary<CartoonPlace, Vector2>()
        {
            {CartoonPlace.Home,new Vector2(screen.Width-450,screen.Height-220)},
            {CartoonPlace.Game,new Vector2(340,screen.Height-300)},
            {CartoonPlace.SmallCase,new Vector2(930+(screen.Width-2048)/2f,860)},
            {CartoonPlace.LargeCase,new Vector2(1470+(screen.Width-2048)/2f,930)},
        };
        lastPlace = CartoonPlace.SmallCase;
        currentPlace = CartoonPlace.SmallCase;
        casePlace = CartoonPlace.SmallCase;
        cartoonVector = placeVector[currentPlace];
        resources = new LocalResources("Zhuge");
        speakTexs = resources.LoadAll<Texture>("Speak");
        winkTexs = resources.LoadAll<Texture>("Wink");
        flightTexs = resources.LoadAll<Texture>("Flight");
        greetingRects = new Rect[] { };
        // Awake runs before the first OnEnable, so placeVector already exists when OnEnable snaps
        // the position.
        StartNormalActions();
    }
    void Start()
    {

    }
    /// <summary>
    /// 自然状态下的动作
    /// </summary>
    private void StartNormalActions()
    {
        speakIndex = 0;
        // Stopping before starting keeps a second call from running two copies of each loop.
        StopCoroutine(CartoonActions.IFlight.ToString());
        StopCoroutine(CartoonActions.IWink.ToString());
        StartCoroutine(CartoonActions.IFlight.ToString());
        StartCoroutine(CartoonActions.IWink.ToString());
    }
    /// <summary>
    /// 停止所有动作
    /// </summary>
    private void StopAllActions()
    {
        // This also stops any move coroutine, so playing is cleared here to let the next move
        // start.
        StopAllCoroutines();
        playing = false;
        speakIndex = 0;
        winkIndex = 0;
    }
    private void OnGUI()
    {
        GUI.depth = 8;
        // Spots are rebuilt every GUI pass so they follow screen resizes.
        placeVector[CartoonPlace.Home] = new Vector2(screen.Width - 450, screen.Height - 220);
        placeVector[CartoonPlace.Game] = new Vector2(340, screen.Height - 300);
        placeVector[CartoonPlace.SmallCase] = new Vector2(930 + (screen.Width - 2048) / 2f, 860);
        placeVector[CartoonPlace.LargeCase] = new Vector2(1470 + (screen.Width - 2048) / 2f, 930);
        screen.Recalc();
        // The group is sized to the scaled 256 square, and the layer rects inside are scaled by
        // the same factor, so eyes and mouth stay aligned with the body.
        GUI.BeginGroup(screen.CanvasRect(cartoonVector.x + circleVector.x, cartoonVector.y + circleVector.y, 256 * cartoonScale, 256 * cartoonScale));
        GUI.DrawTexture(ScaleRect(screen.CanvasRect(0, 0, 256, 256), cartoonScale), flightTexs[flightIndex]);
        GUI.DrawTexture(ScaleRect(screen.CanvasRect(109, 28, 128, 128), cartoonScale), winkTexs[winkIndex]);
        GUI.DrawTexture(ScaleRect(screen.CanvasRect(158, 107, 32, 32), cartoonScale), speakTexs[speakIndex]);
        GUI.EndGroup();
        // While moving, only the character is drawn: no greeting menu, no click handling, and no
        // snapping to the spot.
        if (playing)
            return;
        // Snapping here also cleans up the small x drift left by the move loops' step-by-step
        // stepping.
        cartoonVector = placeVector[currentPlace];
        for (int i = 0; i < greetingRects.Length - 1; i++)//加载问候语，当前点击截止，最后一句话为关闭按钮，不在问候语执行动作
        {
            GUI.DrawTexture(screen.CanvasRect(greetingRects[i]), greetingTexs[i]);
        }
        if (Event.current.type == EventType.MouseUp)
        {
            bool shutDown = false;
            // The clickable area is the right part of the character, from 100 to 256 scaled units
            // across.
            if (screen.CanvasRect(cartoonVector.x + 100 * cartoonScale, cartoonVector.y, 156 * cartoonScale, 256 * cartoonScale).
                Contains(Event.current.mousePosition))
            {
                Event.current.Use();
                if (currentPlace == CartoonPlace.Home)
                {
                    StopAllActions();
                    // Body frame 14 is shown while flying from Home back to the case.
                    flightIndex = 14;
                    StartCoroutine(CartoonActions.IGoBack.ToString());
                }
                else if (currentPlace == CartoonPlace.LargeCase || currentPlace == CartoonPlace.SmallCase)
                {
                    // Clicking the character at a case toggles the greeting menu: the rects are
                    // stacked 130 units apart to the right of the character.
                    if (greetingRects.Length == 0)
                    {
                        greetingTexs = resources.LoadAll<Texture>("Greeting");
                        greetingRects = new Rect[greetingTexs.Length];
                        for (int i = 0; i < greetingRects.Length; i++)
                        {
                            greetingRects[i] = new Rect(cartoonVector.x + 256 * cartoonScale, cartoonVector.y + 130 * i, 332.8f, 130);
                        }
                    }
                    else
                    {
                        greetingTexs = new Texture[] { };
                        greetingRects = new Rect[] { };
                    }
                    shutDown = true;
                }

            }
            // Entry 0 sends the character home and entry 1 starts the drink action. Any other
            // entry, including the undrawn last one, only closes the menu.
            for (int i = 0; i < greetingRects.Length; i++)
            {
                if (screen.CanvasRect(greetingRects[i]).Contains(Event.current.mousePosition))
                {
                    shutDown = true;
                    Event.current.Use();
                    greetingTexs = new Texture[] { };
                    greetingRects = new Rect[] { };
                    if (i == 0)
                    {
                        StopAllActions();
                        flightIndex = 13;
                        StartCoroutine(CartoonActions.IGoHome.ToString());
                    }
                    if (i == 1)
                    {
                        StopAllActions();
                        StartCoroutine(CartoonActions.IDrink.ToString());
                    }
                    break;
                }
            }
            // A click that hit neither the character nor a menu entry closes any open menu.
            if (!shutDown)
            {
                greetingTexs = new Texture[] { };
                greetingRects = new Rect[] { };
            }

        }
    }
    /// <summary>
    /// 缩放矩形
    /// </summary>
    /// <param name="source">矩形</param>
    /// <param name="scaleVaule">缩放比例</param>
    /// <returns></returns>
    private Rect ScaleRect(Rect source, float scaleVaule)
    {
        // Scales both position and size, because the rect is drawn inside a group whose origin is
        // already the character's position.
        return new Rect(source.xMin * scaleVaule, source.yMin * scaleVaule,
            source.width * scaleVaule, source.height * scaleVaule);
    }
    /// <summary>
    /// 根据时间播放
    /// </summary>
    /// <param name="durationTime">音频时长，S</param>
    public void BadeAndSpeak(float durationTime)
    {
        // Ignored at Home or while moving. Otherwise all loops stop, and IBade restarts them after
        // its 5 frames.
        if (currentPlace == CartoonPlace.Home)
            return;
        if (playing)
            return;
        StopAllActions();
        // StartCoroutine cannot start on an inactive object, so nothing is started when hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CartoonActions.IBade.ToString());
            StartCoroutine(CartoonActions.ISpeak.ToString(), durationTime);
        }
    }
    /// <summary>
    /// 根据时间播放
    /// </summary>
    /// <param name="durationTime">音频时长，S</param>
    public void Speak(float durationTime)
    {
        if (currentPlace == CartoonPlace.Home)
            return;
        if (playing)
            return;
        // Restarts only the mouth loop, leaving body and eye animations running.
        StopCoroutine(CartoonActions.ISpeak.ToString());
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CartoonActions.ISpeak.ToString(), durationTime);
        }
    }
    /// <summary>
    /// 不断挥动手臂
    /// </summary>
    /// <returns></returns>
    private IEnumerator IFlight()
    {
        int[] indexs = new int[] { 0, 1, 2, 1 };
        int currentIndex = 0;
        while (true)
        {
            // Pre-increments, so the first frame shown is 1; the cycle then runs 1, 2, 1, 0 every
            // 0.15 s.
            currentIndex = (++currentIndex) % indexs.Length;
            flightIndex = indexs[currentIndex];
            // Adding 0.2 rad per frame completes a bob circle in about 31 frames, roughly 4.7 s.
            radian = (radian + 0.2f) % (2 * Mathf.PI);//弧度
            circleVector.x = 10 * Mathf.Cos(radian);//x
            circleVector.y = 10 * Mathf.Sin(radian);//y
            yield return new WaitForSeconds(0.15f);
        }
    }
    /// <summary>
    /// 打招呼
    /// </summary>
    /// <returns></returns>
    private IEnumerator IBade()
    {
        // 5 frames at 0.15 s, about 0.75 s, then the normal loops resume.
        int[] indexs = new int[] { 3, 4, 5, 4, 3 };
        for (int i = 0; i < indexs.Length; i++)
        {
            flightIndex = indexs[i];
            radian = (radian + 0.2f) % (2 * Mathf.PI);//弧度
            circleVector.x = 10 * Mathf.Cos(radian);//x
            circleVector.y = 10 * Mathf.Sin(radian);//y
            yield return new WaitForSeconds(0.15f);
        }
        StartNormalActions();
    }
    /// <summary>
    /// 喝水
    /// </summary>
    /// <returns></returns>
    private IEnumerator IDrink()
    {
        // 11 frames at 0.25 s, about 2.75 s, then the "thanks" clip plays and the mouth moves for
        // its length.
        int[] indexs = new int[] { 6, 7, 8, 7, 6, 0, 10, 11, 12, 11, 10 };
        SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip>("drink"),true);
        for (int i = 0; i < indexs.Length; i++)
        {
            flightIndex = indexs[i];
            radian = (radian + 0.2f) % (2 * Mathf.PI);//弧度
            circleVector.x = 10 * Mathf.Cos(radian);//x
            circleVector.y = 10 * Mathf.Sin(radian);//y
            yield return new WaitForSeconds(0.25f);
        }
        AudioClip clip = resources.GetObject<AudioClip>("thanks");
        SoundPlayer.Player.PlayOneShot(clip, true);
        Speak(clip.length);
        StartNormalActions();
    }
    /// <summary>
    /// 播放语言
    /// </summary>
    /// <param name="durationTime">音频时长，S</param>
    /// <returns></returns>
    private IEnumerator ISpeak(float durationTime)
    {
        float elapsedTime = 0;
        // A draw-without-replacement pool, so each mouth frame is shown once before any repeats;
        // the pool refills when empty.
        List<int> remainingIndexs = new List<int>(speakTexs.Length);
        while (elapsedTime < durationTime)
        {
            if (remainingIndexs.Count == 0)
            {
                for (int i = 0; i < speakTexs.Length; i++)
                {
                    remainingIndexs.Add(i);
                }
            }
            speakIndex = remainingIndexs[UnityEngine.Random.Range(0, remainingIndexs.Count)];
            remainingIndexs.Remove(speakIndex);//避免相同索引
            yield return new WaitForSeconds(0.1f);
            // Time advances in fixed 0.1 s ticks, so a 1.0 s duration shows about 10 mouth frames.
            elapsedTime += 0.1f;
        }
        // Leaves the mouth on frame 0 when speech ends.
        speakIndex = 0;
    }
    /// <summary>
    /// 眨眼
    /// </summary>
    /// <returns></returns>
    private IEnumerator IWink()
    {
        int[] indexs = new int[] { 0, 1, 2, 1, 0 };
        while (true)
        {
            // One blink (0, 1, 2, 1, 0 at 0.15 s each) every 5 seconds.
            yield return new WaitForSeconds(5f);
            for (int i = 0; i < indexs.Length; i++)
            {
                winkIndex = indexs[i];
                yield return new WaitForSeconds(0.15f);
            }
        }
    }
    /// <summary>
    /// 回家
    /// </summary>
    /// <returns></returns>
    private IEnumerator IGoHome()
    {
        if (playing)
            yield break;
        playing = true;
        winkIndex = 0;
        // Scale moves linearly to 0.8. For example, from 1.5 each 0.02 step adds -0.014, and the
        // end value is set exactly afterward.
        float offsetScale = 0.8f - cartoonScale;
        Vector2 offsetVector = placeVector[CartoonPlace.Home] - cartoonVector;
        float elapsedTime = 0;
        float deltaTime = 0.02f;
        // Start tangents of 30 make y leave steeply before easing toward the Home height; x moves
        // linearly.
        AnimationCurve curve = new AnimationCurve(
            new Keyframe(0, cartoonVector.y, 30, 30),
            new Keyframe(1, placeVector[CartoonPlace.Home].y));
        while (elapsedTime <= 1f)
        {
            cartoonVector.y = curve.Evaluate(elapsedTime);
            cartoonVector.x += offsetVector.x * deltaTime;
            elapsedTime += deltaTime;
            cartoonScale += offsetScale * deltaTime;
            // Steps once per physics update, so travel time depends on the fixed timestep.
            yield return new WaitForFixedUpdate();
        }
        curve.Evaluate(1f);
        cartoonScale = 0.8f;
        lastPlace = currentPlace;
        currentPlace = CartoonPlace.Home;
        StartNormalActions();
        playing = false;
    }

    /// <summary>
    /// 去游戏
    /// </summary>
    public void GoGame()
    {
        StopAllActions();
        StartCoroutine(CartoonActions.IGoGame.ToString());
    }
    /// <summary>
    /// 去游戏界面
    /// </summary>
    /// <returns></returns>
    private IEnumerator IGoGame()
    {
        if (playing)
            yield break;
        playing = true;
        flightIndex = 14;
        // Same flight as IGoHome but toward the Game spot at scale 1.2, showing body frame 14
        // throughout.
        float offsetScale = 1.2f - cartoonScale;
        Vector2 offsetVector = placeVector[CartoonPlace.Game] - cartoonVector;
        float elapsedTime = 0;
        float deltaTime = 0.02f;
        AnimationCurve curve = new AnimationCurve(
           new Keyframe(0, cartoonVector.y, 30, 30),
           new Keyframe(1, placeVector[CartoonPlace.Game].y));
        while (elapsedTime <= 1f)
        {
            cartoonVector.y = curve.Evaluate(elapsedTime);
            cartoonVector.x += offsetVector.x * deltaTime;
            elapsedTime += deltaTime;
            cartoonScale += offsetScale * deltaTime;
            yield return new WaitForFixedUpdate();
        }
        curve.Evaluate(1f);
        cartoonScale = 1.2f;
        lastPlace = currentPlace;
        currentPlace = CartoonPlace.Game;
        StartNormalActions();
        playing = false;
    }
    /// <summary>
    /// 游戏界面返回至上一个界面
    /// </summary>
    public void GameBack()
    {
        // Returns home if the character came to Game from Home; otherwise it flies back to the
        // last case spot.
        if (lastPlace == CartoonPlace.Home)
        {
            StopAllActions();
            flightIndex = 13;
            StartCoroutine(CartoonActions.IGoHome.ToString());
        }
        else
        {
            StopAllActions();
            flightIndex = 13;
            StartCoroutine(CartoonActions.IGoBack.ToString());
        }
    }
    /// <summary>
    /// 返回至最近的书箱
    /// </summary>
    /// <returns></returns>
    private IEnumerator IGoBack()
    {
        if (playing)
            yield break;
        playing = true;
        // Targets casePlace, which Motion may have changed while the character was at Home or
        // Game.
        lastPlace = casePlace;
        // Scale returns to the case size 1.5, set exactly once the loop ends.
        float offsetScale = 1.5f - cartoonScale;
        Vector2 offsetVector = placeVector[lastPlace] - cartoonVector;
        float elapsedTime = 0;
        float deltaTime = 0.02f;
        AnimationCurve curve = new AnimationCurve(
            new Keyframe(0, cartoonVector.y, 30, 30),
            new Keyframe(1, placeVector[lastPlace].y));
        while (elapsedTime <= 1f)
        {
            cartoonVector.y = curve.Evaluate(elapsedTime);
            cartoonVector.x += offsetVector.x * deltaTime;
            elapsedTime += deltaTime;
            cartoonScale += offsetScale * deltaTime;
            yield return new WaitForFixedUpdate();
        }
        curve.Evaluate(1f);
        cartoonScale = 1.5f;
        currentPlace = casePlace;
        StartNormalActions();
        playing = false;
    }

    /// <summary>
    /// 走
    /// </summary>
    /// <param name="targetPlace">目标地址</param>
    public void Motion(CartoonPlace targetPlace)
    {
        StartCoroutine(CartoonActions.IMotion.ToString(), targetPlace);
    }
    /// <summary>
    /// 走动
    /// </summary>
    /// <param name="targetPlace">目标地址</param>
    /// <returns></returns>
    private IEnumerator IMotion(CartoonPlace targetPlace)
    {
        // Remembered even when no walk happens, so a later IGoBack or GameBack heads to this case.
        casePlace = targetPlace;
        if (currentPlace == CartoonPlace.Home ||
            currentPlace == CartoonPlace.Game)//起步地点为移动地点
        {
            // From Home or Game the character doesn't walk now; the target is only recorded as the
            // place to return to.
            lastPlace = targetPlace;
            yield break;
        }
        if (playing)
            yield break;
        playing = true;
        Vector2 offsetVector = placeVector[targetPlace] - cartoonVector;
        float elapsedTime = 0;
        // A 0.05 step gives about 20 steps, faster than the 0.02 flights; scale and body frame are
        // left unchanged.
        float deltaTime = 0.05f;
        AnimationCurve curve = new AnimationCurve(
            new Keyframe(0, cartoonVector.y),
            new Keyframe(1, placeVector[targetPlace].y));
        while (elapsedTime <= 1f)
        {
            cartoonVector.y = curve.Evaluate(elapsedTime);
            cartoonVector.x += offsetVector.x * deltaTime;
            elapsedTime += deltaTime;
            yield return new WaitForFixedUpdate();
        }
        lastPlace = currentPlace;
        currentPlace = targetPlace;
        curve.Evaluate(1f);
        playing = false;
    }

    private void OnEnable()
    {
        StartNormalActions();
        // Coroutines stop when the object is deactivated, so a move cut short would leave playing
        // set; it is cleared here.
        playing = false;
        if (placeVector != null)
        {
            // Snaps to the current spot in case a move was interrupted partway.
            cartoonVector = placeVector[currentPlace];
        }
    }
}
