/*
 * Builds a vertical list of achievement panels by cloning the template originPanel under this
 * object, once for each entry in panels at Start and once more for each AddPanel call. Each clone
 * moves the background rect further down and makes this object's RectTransform 169 units taller.
 * The number of clones so far decides the shift, and at the fourth clone the scroll view starts
 * scrolling vertically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsList : MonoBehaviour {

	public GameObject originPanel;
	/// <summary>
	/// In Start only the count of this list matters, and each entry yields one clone. AddPanel
	/// appends the template itself to keep the count in step.
	/// </summary>
	public List<GameObject> panels = new List<GameObject>();
	/// <summary>
	/// Holds the clones in creation order. Its count after each Add chooses the background shift.
	/// </summary>
	public List<GameObject> activePanels = new List<GameObject>();
	public RectTransform background;
	private int newHeight;
	public RectTransform scrollView;
	public RectTransform myRectTransform;

	// Use this for initialization
	void Start () {

		myRectTransform = GetComponent<RectTransform>();
		for (int i = 0; i < panels.Count; i++) {

			
			// SetParent keeps the clone's world transform by default, so the local scale is set
			// back to 1 afterwards.
			GameObject newPanel = Instantiate (originPanel, this.transform.position, Quaternion.identity);
			newPanel.SetActive (true);
			newPanel.transform.SetParent(this.transform);
			newPanel.GetComponent<RectTransform>().localScale = new Vector3(1f,1f,1f);
			// The clone's index is its position in panels.
			newPanel.GetComponent<AchievementExpandCollapse>().index = i;
			activePanels.Add (newPanel);

			// Worked through Start: the first clone moves the background 164 down, the second and
			// third 160 each, and the fourth 95, for 579 in all. From the fifth clone on, the
			// background no longer moves.
			if (activePanels.Count < 4 && activePanels.Count > 1) {

				background.localPosition = new Vector2 (background.localPosition.x, background.localPosition.y - 160);
			} 

			if (activePanels.Count == 4) {

				background.localPosition = new Vector2 (background.localPosition.x, background.localPosition.y - 95);
				// Vertical scrolling is switched on at the fourth clone, and nothing in this class
				// switches it off.
				scrollView.GetComponent<ScrollRect> ().vertical = true;
			} 

			if (activePanels.Count == 1) {

				background.localPosition = new Vector2 (background.localPosition.x, background.localPosition.y - 164);
			} 

			// The height grows 169 for every clone, so five clones add 845.
			myRectTransform.sizeDelta = new Vector2 (myRectTransform.sizeDelta.x, myRectTransform.sizeDelta.y + 169);

		}
	}

	/// <summary>
	/// Adds one more panel at runtime. Its background shifts are 164 for the first clone, 165 for
	/// the second and third, and 90 for the fourth.
	/// </summary>
	public void AddPanel(){
		
		panels.Add(originPanel);

		GameObject newPanel = Instantiate (originPanel, this.transform.position, Quaternion.identity);
		newPanel.SetActive (true);
		newPanel.transform.SetParent(this.transform);
		newPanel.GetComponent<RectTransform>().localScale = new Vector3(1f,1f,1f);
		activePanels.Add (newPanel);

		if (activePanels.Count < 4 && activePanels.Count > 1) {

			background.localPosition = new Vector2 (background.localPosition.x, background.localPosition.y - 165);
		} 

		if (activePanels.Count == 4) {

			background.localPosition = new Vector2 (background.localPosition.x, background.localPosition.y - 90);
			scrollView.GetComponent<ScrollRect> ().vertical = true;

		} 

		if (activePanels.Count == 1) {

			background.localPosition = new Vector2 (background.localPosition.x, background.localPosition.y - 164);

		} 

		myRectTransform.sizeDelta = new Vector2 (myRectTransform.sizeDelta.x, myRectTransform.sizeDelta.y + 169);

	}
}
