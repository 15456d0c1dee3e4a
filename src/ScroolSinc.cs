/*
 * Keeps this ScrollRect's horizontal position matched to parent. It copies the position every
 * frame while parent is disabled, and on every OnChange call, whose vector argument is unused.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScroolSinc : MonoBehaviour {

	public ScrollRect parent;
	private ScrollRect scrollRect;

	// Use this for initialization
	private void Start () {
		this.scrollRect = this.GetComponent<ScrollRect> ();
	}
	
	// Update is called once per frame
	public void Update () {
		if (!this.parent.enabled)
			this.scrollRect.horizontalNormalizedPosition = this.parent.horizontalNormalizedPosition;
	}

	public void OnChange (Vector2 vector) {
		this.scrollRect.horizontalNormalizedPosition = this.parent.horizontalNormalizedPosition;
	}
}
