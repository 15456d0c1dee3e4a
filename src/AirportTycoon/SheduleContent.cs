/*
 * Every frame copies the parent RectTransform's position and size delta onto this object's own
 * RectTransform.
 */
using UnityEngine;

namespace AirportTycoon
{
public class SheduleContent : MonoBehaviour {
	public RectTransform parent;

	RectTransform rectTransform;
	
	void Start () {
		rectTransform = GetComponent<RectTransform>();
	}

	void Update () {
		rectTransform.position = parent.position;
		rectTransform.sizeDelta = parent.sizeDelta;
	}
}
}
