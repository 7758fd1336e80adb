/*
 * Fills one leaderboard row: Awake caches the four child labels by name, and SetInfo writes a
 * rank, name, score and submit date into them.
 */
using UnityEngine;
using System;

public class RecordItemController : MonoBehaviour
{

	private UILabel labNo;
	private UILabel labName;
	private UILabel labScoreLevel;
	private UILabel labDate;

	void Awake ()
	{
		labNo = gameObject.transform.FindChild ("Label-Item-No").GetComponent<UILabel> ();
		labName = gameObject.transform.FindChild ("Label-Item-Name").GetComponent<UILabel> ();
		labScoreLevel = gameObject.transform.FindChild ("Label-Item-ScoreLevel").GetComponent<UILabel> ();
		labDate = gameObject.transform.FindChild ("Label-Item-Date").GetComponent<UILabel> ();
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Looks up any label still unset, since SetInfo can be called before Awake has run, e.g. on a
	/// row that is still inactive; each of the four named children must exist.
	/// </summary>
	public void SetInfo (int n, string uname, UInt64 score, DateTime date)
	{
		if (null == labNo) {
			labNo = gameObject.transform.FindChild ("Label-Item-No").GetComponent<UILabel> ();
		}

		if (null == labName) {
			labName = gameObject.transform.FindChild ("Label-Item-Name").GetComponent<UILabel> ();
		}

		if (null == labScoreLevel) {
			labScoreLevel = gameObject.transform.FindChild ("Label-Item-ScoreLevel").GetComponent<UILabel> ();
		}

		if (null == labDate) {
			labDate = gameObject.transform.FindChild ("Label-Item-Date").GetComponent<UILabel> ();
		}

		// Example: n = 3 shows "3."; the date is shown as short date over short time on two lines,
		// both in the current culture's format.
		labNo.text = n.ToString () + ".";
		labName.text = uname;
		labScoreLevel.text = score.ToString ();
		labDate.text = date.ToShortDateString () + "\n" + date.ToShortTimeString ();
	}
}
