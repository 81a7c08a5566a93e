/*
 * Erases saved data after two gates: an age gate, then a confirmation warning. Each gate must
 * leave WarningHeeded false for the next step to run.
 */
using UnityEngine;
using System.Collections;

public class EraseDataButton : MonoBehaviour {
	public string warning;

	void OnPress(bool isDown){
		if(!isDown){
			return;
		}
		StartCoroutine(EraseRoutine());
	}

	IEnumerator EraseRoutine(){
		yield return GUIManager.instance.ShowAgeGate();
		if(!GUIManager.WarningHeeded){
			yield return GUIManager.instance.ShowWarning("Are you SURE?","Yes","Cancel",string.Empty);
		}
		if(!GUIManager.WarningHeeded){
			SaveManager.instance.EraseData();
		}
	}


}
