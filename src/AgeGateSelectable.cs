/*
 * Turns one template entry of a date picker into a column of selectable copies, each set below the
 * last and carrying its own value: 100 years counting back from the current year, 31 days or 12
 * months. The template itself becomes a placeholder with value -1.
 */
using UnityEngine;

public class AgeGateSelectable : MonoBehaviour {
	public enum TimeType{
		Year,
		Month,
		Day
	}

	public TimeType type;
	public int timeValue;
	private float spacing = 45f;

	public void Clone(){
		// Any type other than Year or Day keeps the month count of 12.
		int iterations = 12;
		if(type == TimeType.Year){
			iterations = 100;
		}else if(type == TimeType.Day){
			iterations = 31;
		}

		int thisYear = System.DateTime.Today.Year;
		for(int x=0;x<iterations;x++){
			AgeGateSelectable copy = ((GameObject)Instantiate(gameObject)).GetComponent<AgeGateSelectable>();
			copy.transform.parent = transform.parent;
			copy.transform.localScale = Vector3.one;
			// Offsets start at one spacing, so the first copy sits 45 units below the template
			// rather than on top of it.
			copy.transform.localPosition = transform.localPosition+(Vector3.down*spacing*(x+1));
			if(type == TimeType.Year){
				// Years count backward, so the first copy shows the current year and the hundredth
				// shows the year 99 before it.
				copy.GetComponent<UILabel>().text = (thisYear-x).ToString();
				copy.timeValue = thisYear-x;
			}else{
				copy.GetComponent<UILabel>().text = (x+1).ToString();
				copy.timeValue = x+1;
			}
		}
		timeValue = -1;
		if(type == TimeType.Year){
			GetComponent<UILabel>().text = "YYYY";
		}else if(type == TimeType.Month){
			GetComponent<UILabel>().text = "MM";
		}else{
			GetComponent<UILabel>().text = "DD";
		}
	}
}
