/*
 * Base class for purchase dialogs: modalWindow picks modal or plain drawing, YieldShowDialog drops
 * modality a frame before adding the dialog, and SetToModalWindow restores it a frame later.
 */
using UnityEngine;
using System.Collections;

public class PurchaseView : MonoBehaviour {

	protected bool modalWindow = true;

	public void SetToModalWindow(){
		StartCoroutine (YieldToModal ());
	}

	protected IEnumerator YieldToModal(){
		yield return null;
		modalWindow = true;
	}

	protected IEnumerator YieldShowDialog(){
		modalWindow = false;
		yield return null;
		gameObject.AddComponent<AwardNotesDialogBox> ();
	}

}
