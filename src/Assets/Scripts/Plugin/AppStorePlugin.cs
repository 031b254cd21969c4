/*
 * Shows a full-screen modal "Waiting" overlay while a store transaction runs, with a background
 * texture, a label and an animated loader strip redrawn each frame. The component removes itself
 * when one of its private result methods runs or when Q is pressed. The fail and network methods
 * report an error through SDKEvents first. On removal it calls SetToModalWindow on a PurchaseView
 * on the same GameObject, if there is one, so that dialog becomes modal again.
 */
using UnityEngine;

public class AppStorePlugin : MonoBehaviour {

	private Texture bottom;

	protected CHScreen screen;

	private Texture lineLoaderTex;

	private GUIStyle waitingStyle;

	void Awake(){
		screen = new CHScreen ();
		bottom = new LocalResources("Interface").GetTexture("bottom");
		lineLoaderTex = new LocalResources ("Tips").GetTexture ("lineLoader");
		waitingStyle = new GUIStyle ();
		waitingStyle.normal.textColor = Color.white;
		waitingStyle.alignment = TextAnchor.MiddleCenter;
	}

	private void GoOn()
	{
		Destroy(this);
	}

	private void GoOnSuccess()
	{
		Destroy(this);
	}

	private void GoOnFail()
	{
		SDKEvents.ErrorHandle(-1,"交易失败！\nTransaction fails!");
		Destroy(this);
	}

	private void GoOnRestore()
	{
		Destroy(this);
	}

	private void CheckNet()
	{
		SDKEvents.ErrorHandle(10000,"连接网络失败，请确保您的设备已连接网络！\nConnect to the network fails, make sure your device is connected to the network!");
		Destroy(this);
	}

	void OnGUI(){
		GUI.depth = 0;
		screen.Recalc ();
		GUI.ModalWindow (100, new Rect(0, 0, Screen.width, Screen.height), delegate(int windowID){
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bottom);

			waitingStyle.fontSize = screen.FontSize(52);
			GUI.Label (screen.CanvasRect ((screen.Width - 220)/ 2, 1160, 220, 20), "Waiting", waitingStyle);
			// The loader texture holds 19 frames stacked vertically, and the texture-coordinate
			// rect selects frame (Time.time / 0.1) mod 19, so the frame changes every 0.1 s; for
			// example, at 1.25 s it shows frame 12 at v = 12/19.
			GUI.DrawTextureWithTexCoords (screen.CanvasRect ((screen.Width - 220) / 2, 1250, 220, 20), lineLoaderTex, new Rect (0, (int)(Time.time / 0.1f) % 19 / 19f, 1, 1f / 19f));
		}, string.Empty, GUIStyle.none);
	}

	void Update(){
		if (Input.GetKeyDown (KeyCode.Q))
			Destroy (this);
	}

	private void AddPoints(string points){
		int _points = 0;
		// If the string is not a number, TryParse sets _points to 0, so 0 points are awarded.
		int.TryParse (points, out _points);
		APIQueryHelper.AwardPoints (_points, "AppStore内购", delegate(string myValue) {
			// The local balance changes only inside the award callback, but the success tip below
			// is shown at once.
			EarlyLearningHelper.Basics.Points += _points;
			EarlyLearningHelper.Save();
		});
		SDKEvents.InfoTipsHandle (string.Format ("交易完成，已成功冲值{0}个积分！\nCompletion of the transaction, has successfully purchased {0} points!",points));
	}

	void OnDestroy(){
		var obj = gameObject.GetComponent<PurchaseView> ();
		if (obj) {
			obj.SetToModalWindow ();
		}
	}

}
