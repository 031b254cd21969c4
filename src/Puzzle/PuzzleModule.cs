/*
 * Runs a drag-and-drop jigsaw. ISwicthPuzzleUnit builds a randomly chosen piece set and records
 * each piece's starting position as its target slot. It then reveals the pieces one by one and
 * scatters them into a screen area bounded by the Refer markers, which enables play. Update lifts
 * a clicked piece, drags it after the mouse and, on release, snaps it to the first slot in range;
 * the piece counts as matched only if that slot is its own, and MatchSuccess fires once every
 * piece is matched. originalPositionList and readyGo are the state shared by the coroutine, Update
 * and OnGUI, and OnGUI labels any slot holding more than one piece.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleModule : MonoBehaviour
{
	//摄像机
	public Camera myCamera;

    //屏幕类
    private CHScreen screen;
    //射线
    private RaycastHit hit;
    //拾取物体变换
    private Transform hitObject;
    //屏幕位置
    private Vector3 screenPoint;
    //屏幕偏移
    private Vector3 offset;

    //Resource
    private CHResources gameRes;
	//标签式样
	private GUIStyle labelStyle;

    //拼图单元
    private GameObject puzzleUnit;
    //位置匹配信息
    private List<MatchInfo> originalPositionList = new List<MatchInfo>(); 
    //引用点列表
    private List<Vector3> referPositionList;
    //匹配成功回调
    public event System.Action MatchSuccess;

    //能否拼图
    private bool readyGo;

    /// <summary>
    /// Must be set before SwicthPuzzleUnit runs, because the build coroutine loads the piece
    /// prefabs from it.
    /// </summary>
    public CHResources GameRes{
        get{return gameRes;}
        set{gameRes= value;}
    }

    void Start(){
		this.screen = new CHScreen();
        this.referPositionList = new List<Vector3>(4);
        // Refer's children are read in hierarchy order and converted to screen points only once,
        // here. SpreadAnima indexes entries 0, 2 and 3, so Refer needs at least four children.
        var referGo = GameObject.Find("Refer");
        foreach(Transform child in referGo.transform){
            referPositionList.Add(myCamera.WorldToScreenPoint(child.position));
        }
		this.labelStyle = new GUIStyle();
		this.labelStyle.normal.textColor = Color.red;
		this.labelStyle.fontStyle = FontStyle.BoldAndItalic;
		this.labelStyle.alignment = TextAnchor.MiddleCenter;
    }

	void OnGUI(){
		this.screen.Recalc();
        this.labelStyle.fontSize = screen.FontSize(60);
        foreach(MatchInfo info in originalPositionList){
            // Only slots with two or more pieces stacked on them get a label.
            if(info.Count>1){
                var point = myCamera.WorldToScreenPoint(info.OriginalPosition);
                // GUI coordinates start at the top-left while screen points start at the
                // bottom-left, hence Screen.height minus y. The 1x1 rect with centred alignment
                // centres the text on the slot.
                GUI.Label(new Rect(point.x,Screen.height-point.y,1,1),info.Count.ToString(),labelStyle);
            }
        }
	}

    void Update()
    {
        // Input is ignored until a scatter animation has finished after the latest rebuild.
        if(!readyGo){
            return;
        }

        if (Input.GetMouseButtonDown(0) && CHInput.Raycast(myCamera,ref hit,100.0f)){
            // The ray hits a child of a piece, so its parent is the piece Transform registered in
            // originalPositionList. Raising it to y 3 lifts it above resting pieces.
            this.hitObject = hit.transform.parent;
            this.hitObject.position= new Vector3(this.hitObject.position.x,3,this.hitObject.position.z);
            screenPoint = myCamera.WorldToScreenPoint(this.hitObject.position);
            // offset keeps the grab point under the cursor, measured at the piece's own screen
            // depth, for the whole drag.
            offset = this.hitObject.position - myCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));

            //计算被拉起物体的位置未匹配
            this.originalPositionList.Find(m=>m.Transform==this.hitObject).Macth = false;
            //计算被拉起物体的位置的重叠数量
            foreach(MatchInfo info in this.originalPositionList){
                // Pixel thresholds scale with screen height using integer arithmetic. At 1080
                // rows, 40*1080/1536 gives 28 pixels here, and the drop check below gives 56. Only
                // the first slot in range has its count lowered.
                if(Vector2.Distance(myCamera.WorldToScreenPoint(this.hitObject.position),myCamera.WorldToScreenPoint(info.OriginalPosition))<40*Screen.height/1536){
                    info.Count--;
                    break;
                }
            }
        }

        if(Input.GetMouseButtonUp(0)&&this.hitObject){ 
            // Releasing lowers the piece to y 2.5. If no slot is in range, it stays there
            // unsnapped.
            this.hitObject.position = new Vector3(this.hitObject.position.x,2.5f,this.hitObject.position.z);
            //检查放置位置是否准确
            foreach(MatchInfo info in this.originalPositionList){
                //检查屏幕坐标的距离是否小于范围
                if(Vector2.Distance(myCamera.WorldToScreenPoint(this.hitObject.position),myCamera.WorldToScreenPoint(info.OriginalPosition))<80*Screen.height/1536){
                    // The piece joins this slot's stack and is snapped to the slot's x and z at
                    // rest height 0, whether or not the slot is its own.
                    info.Count++;
                    this.hitObject.position  = info.OriginalPosition;
                    this.hitObject.position = new Vector3(this.hitObject.position.x,0,this.hitObject.position.z);
                    SoundPlayer.Player.PlayOneShot(new LocalResources("Games").GetObject<AudioClip>("Sound/拼图"), false);
                    // Only landing on its own recorded slot sets Macth. When every entry is
                    // matched, MatchSuccess is raised.
                    if(info.Transform==this.hitObject){
                        this.originalPositionList.Find(m=>m.Transform==this.hitObject).Macth = true;
                        //评判是否全部完成
                        if(this.originalPositionList.FindAll(m=>m.Macth==true).Count == this.originalPositionList.Count){
                            MatchSuccess();
                        }
                    }

                    break;
                }
            }

            // Clearing hitObject ends the drag for the hold branch below.
            this.hitObject =null;
        }

        if ( Input.GetMouseButton(0) && this.hitObject)
        {
            // Slerp with Time.deltaTime*8 moves the piece a frame-rate-scaled fraction of the way
            // toward the cursor each frame, so it trails smoothly instead of jumping.
            this.hitObject.position = Vector3.Slerp(this.hitObject.position,myCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z)) + offset,Time.deltaTime*8);
        }
    }

    public void SwicthPuzzleUnit(Texture texture){
        // Stopping by name before starting means a new texture aborts any build in progress and
        // restarts it.
        StopCoroutine("ISwicthPuzzleUnit");
        StartCoroutine("ISwicthPuzzleUnit",texture);
    }

    public void DestroyPuzzleUnit(){
        StopCoroutine("ISwicthPuzzleUnit");
        Destroy(this.puzzleUnit);
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the prefab comes from Type/1,
    /// Type/2 or Type/3.
    /// </summary>
    IEnumerator ISwicthPuzzleUnit(Texture texture){
        //不能拼图
        this.readyGo = false;
        //销毁原来的单元
        Destroy(this.puzzleUnit);
        //新的拼图单元
        this.puzzleUnit = Instantiate(gameRes.GetObject<GameObject>("Type/"+Random.Range(1,4))) as GameObject;
        puzzleUnit.transform.parent = gameObject.transform;
        //配置贴图
        var renders = puzzleUnit.GetComponentsInChildren<MeshRenderer>();
        foreach (var  render in renders)
        {
            // Only materials whose name carries the marker substring get the new texture. Reading
            // render.material gives each renderer its own material instance.
            if(render.material.name.Contains("[caizhi")){
                render.material.mainTexture = texture;
            }
        }

        //校验零件
        List<int> randomIds = new List<int>(puzzleUnit.transform.childCount);
        //保存就得位置
        this.originalPositionList = new List<MatchInfo>(puzzleUnit.transform.childCount);
        for (int i = 0; i < puzzleUnit.transform.childCount; i++)
        {
            // Each child's assembled world position becomes its target slot, captured before the
            // pieces are scattered.
            this.originalPositionList.Add(new  MatchInfo(){ Transform = puzzleUnit.transform.GetChild(i),OriginalPosition= puzzleUnit.transform.GetChild(i).position});
            randomIds.Add(i);
            puzzleUnit.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Each step shows one randomly picked remaining child, 0.2 s apart, so six pieces take 1.2
        // s before the 2 s pause.
        while(randomIds.Count>0){
            var index = randomIds[Random.Range(0,randomIds.Count)];
            puzzleUnit.transform.GetChild(index).gameObject.SetActive(true);
            randomIds.Remove(index);
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(2);
        //飞机分散动画
        foreach(Transform tran in puzzleUnit.transform){
            // Each piece animates on its own. Play is enabled as soon as any one of them
            // completes.
            SpreadAnima(tran.gameObject);
        }
    }

    private void SpreadAnima(GameObject obj){
        Vector3 targetPosition;
        // margin is one fifth of the x gap between markers 0 and 2. With marker 0 at x 300 and
        // marker 2 at x 800, margin is 100 and the target x is drawn from 800 to 1000.
        var margin = (referPositionList[2].x-referPositionList[0].x)/5.0f;
        // y is drawn between markers 2 and 3. z keeps the piece's current camera depth, so the
        // screen point maps back onto the same plane.
        targetPosition = myCamera.ScreenToWorldPoint(new Vector3(Random.Range(referPositionList[2].x,referPositionList[2].x+referPositionList[0].x-margin),Random.Range(referPositionList[2].y,referPositionList[3].y),myCamera.WorldToScreenPoint(obj.transform.position).z));
        EvaluateAnimation.StartEasingVector3(EaseType.easeInOutSine,obj.transform.position,targetPosition,0.02f,delegate(Vector3 myValue) {
            // The null checks stop the callbacks from touching pieces destroyed while the easing
            // runs.
            if(obj){
                obj.transform.position = myValue;
            }
        },delegate() {
            //避免直接退出游戏，但是飞机还没有飞完，能拼图
            if(obj){
                this.readyGo = true;
            }
        });
    }
   
    //定义位置匹配信息
    class MatchInfo{
        /// <summary>
        /// Each entry serves both as a piece (Transform, Macth) and as that piece's slot
        /// (OriginalPosition, Count).
        /// </summary>
        public Transform Transform;
        public Vector3 OriginalPosition;
        /// <summary>
        /// True only while the piece rests on its own slot; picking it up resets it.
        /// </summary>
        public bool Macth;
        /// <summary>
        /// Number of pieces resting on this slot. It goes up on drop and down on pickup.
        /// </summary>
        public int Count;
    }
}
