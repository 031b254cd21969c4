/*
 * Single-game purchase dialog with the same layout, fade-in and balance check as the chapter
 * dialog, but with a fixed GamePrice and one large game thumbnail. Game must be set before Start
 * runs, because Start reads its Thumb and Price. Submit sends the game id to ContentPurchase, and
 * on a non-null result it deducts GamePriceInt, unlocks the returned games and destroys the
 * component. OnDestroy releases the downloaded thumbnail if a loader was created.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.SoltaTra.Model;

public class PurchaseGameView : PurchaseView {
	private CHScreen screen;

	private Texture background;

	private Texture integral;

	private Texture purchaseContent;

	private Rect bgRect;

	private GUIStyle cancelStyle;

	private GUIStyle rechargeStyle;

	private GUIStyle submitStyle;

	private string integralValue = "0";

	private GUIStyle integralStyle;

	private GUIStyle pointsTipsStyle;

	private Texture pointsTips;

	private Texture bottom;

	private Game game;

	private Rect rechargeRect;

	private Color myColor = Color.white;

	private Texture gameTexure;

	private TextureLoader textureLoader;

	public Game Game {
		get {
			return game;
		}
		set {
			game = value;
		}
	}

	void Start () {
		screen = new CHScreen ();

		var iR = new LocalResources("Interface");
		bottom = iR.GetTexture("bottom");

		cancelStyle = new GUIStyle ();
		cancelStyle.normal.background = iR.GetTexture2D("Menu/laterDate");
		
		submitStyle = new GUIStyle ();
		submitStyle.normal.background = iR.GetTexture2D("Menu/submit");

		pointsTipsStyle = new GUIStyle ();
		pointsTipsStyle.alignment = TextAnchor.MiddleRight;
		pointsTipsStyle.fontStyle = FontStyle.Bold;
		pointsTipsStyle.normal.textColor = new Color (220f/255f, 96f/255f, 0);
		
		pointsTips = iR.GetTexture2D ("Home/pointsTips");

		var resources = new LocalResources ("Interface/Purchase");
		
		background = resources.GetTexture ("background");
		
		integral = resources.GetTexture ("integral");
		
		purchaseContent = resources.GetTexture ("purchaseContent");
		
		rechargeStyle = new GUIStyle ();
		rechargeStyle.normal.background = resources.GetTexture2D ("recharge");
		
		integralStyle = new GUIStyle ();
		integralStyle.alignment = TextAnchor.MiddleCenter;

		rechargeRect = new Rect (1080, 40, 224, 92);
		
		// The displayed price string is parsed with int.Parse at submit, so it must hold a plain
		// integer, or the click throws.
		integralValue = EarlyLearningHelper.Basics.GamePrice;

		// Thumbs containing "://" load through TextureLoader: the indexer's return value is drawn
		// until the callback replaces gameTexure. Other paths load synchronously from Resources.
		if (game.Thumb.Contains ("://")) {
			textureLoader = new TextureLoader();
			gameTexure = textureLoader[game.Thumb, delegate(Texture2D t) {
				gameTexure = t;
			}, Priority.Normal];
		} else {
			gameTexure = Resources.Load<Texture>(game.Thumb);
		}

		EvaluateAnimation.StartEasing (EaseType.linear, 0, 1, 0.1f, delegate(float myValue) {
			myColor.a = myValue;
		});
	}

	public void OnGUI(){
		GUI.depth = 0;
		
		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), bottom);

		screen.Recalc ();
		screen.Height = screen.IsPhone ? 1200 : 1536;

		integralStyle.fontSize = screen.FontSize (40);
		
		bgRect = new Rect ((screen.Width - 1330) / 2, (screen.Height - 1039) / 2, 1330, 1039);
		// The dialog is modal unless the recharge dialog opened through YieldShowDialog is
		// showing.
		if (modalWindow) {
			GUI.ModalWindow (101, screen.CanvasRect(bgRect), WindowFunc, string.Empty, GUIStyle.none);
		} else {
			GUI.Window (102, screen.CanvasRect(bgRect), WindowFunc, string.Empty, GUIStyle.none);
		}
	}
	
	private void WindowFunc(int windowID){
		GUI.color = myColor;

		GUI.DrawTexture (screen.CanvasRect(0, 0, bgRect.width, bgRect.height), background);
		
		GUI.DrawTexture (screen.CanvasRect((bgRect.width - 212) / 2, 50, 212, 76), purchaseContent);
		
		if (GUI.Button (screen.CanvasRect(rechargeRect), string.Empty, rechargeStyle)) {
			StartCoroutine (YieldShowDialog ());
		}

		pointsTipsStyle.fontSize = screen.FontSize (40);
		GUI.Label (screen.CanvasRect (900, 60, 120, 48) , EarlyLearningHelper.Basics.Points.ToString () ,pointsTipsStyle);
		GUI.DrawTexture (screen.CanvasRect (1020, 58, 48, 48), pointsTips);
		
		GUI.DrawTexture (screen.CanvasRect(bgRect.width - 300, bgRect.height - 190, 260, 40), integral);
		
		GUI.Label (screen.CanvasRect(bgRect.width - 322, bgRect.height - 190, 260, 40), integralValue, integralStyle);
		
		if (GUI.Button (screen.CanvasRect(395, bgRect.height - 125, 260, 100), string.Empty, submitStyle)) {
			// The balance is checked against the displayed price string, while the amount deducted
			// on success is GamePriceInt.
			if (EarlyLearningHelper.Basics.Points < int.Parse (integralValue)) {
				EvaluateAnimation.StartEasingRect (EaseType.elastic, new Rect (1080 - 22, 40 - 9, 224 + 44, 92 + 18), new Rect (1080, 40, 224, 92), 0.02f, delegate(Rect myValue) {
					rechargeRect = myValue;
				});
				SDKEvents.ErrorHandle (-1, "积分余额不够，请先获取积分！\nPoints balance is not enough, please get points!");
				return;
			}
						
			// Any non-null result counts as success; the returned list is what gets unlocked.
			APIQueryHelper.ContentPurchase(game.Id.ToString(), 2, delegate(List<string> result) {
				if(result != null) {
					SDKEvents.InfoTipsHandle (string.Format ("您已成功购买了 {0} 游戏！", game.Name));
					foreach(var c in ContentsHelper.LockedChapters)
					{
						c.Selected = false;
					}
                    EarlyLearningHelper.Basics.Points -= EarlyLearningHelper.Basics.GamePriceInt;
                    AdsPlugin.SpendPoints(EarlyLearningHelper.Basics.GamePriceInt);
                    ContentsHelper.UnLockGames(result);
					Destroy(this);
				}
			});
		}
		
		if (GUI.Button (screen.CanvasRect(675, bgRect.height - 125, 260, 100), string.Empty, cancelStyle)) {
			Destroy(this);
		}

		// Drawn after the background and buttons, so the thumbnail sits on top of them.
		GUI.DrawTexture (screen.CanvasRect (315, 200, 700, 700), gameTexure);

		GUI.color = Color.white;
	}

	public void OnDestroy(){
		// Only a remote thumbnail creates a loader, so for local thumbs there is nothing to
		// release.
		if(textureLoader != null)
			textureLoader.DestroyTexture ();
	}
}
