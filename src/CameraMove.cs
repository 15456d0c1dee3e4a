/*
 * Pans a camera rig by pointer drag: OnPointerDown starts tracking, and each Update moves the rig
 * opposite to the world-space pointer delta so the scene follows the pointer; OnPointerUp stops
 * it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraMove : MonoBehaviour
{
	public Transform myCamera;
	Camera mainCamera;
	public Transform centerPoint;
	public float Radius;
	bool isMove;
	Vector3 oldPosition, inputPosition;
	public float speedZoom = 2;

	// Use this for initialization
	void Start()
	{
		mainCamera = myCamera.GetComponentInChildren<Camera>();
	}

	public void OnPointerDown()
	{
		isMove = true;
		oldPosition = Input.mousePosition;
	}


	// Update is called once per frame
	void Update()
	{
		if (isMove)
		{
			inputPosition = Input.mousePosition;

			Vector3 deltaPosition = (Camera.main.ScreenToWorldPoint(inputPosition) - Camera.main.ScreenToWorldPoint(oldPosition));

			oldPosition = inputPosition;
			myCamera.transform.position -= deltaPosition;

			// A step that would leave Radius around centerPoint is undone, so the rig stops at the
			// boundary.
			if ((centerPoint.transform.position - myCamera.transform.position).magnitude > Radius)
			{
				myCamera.transform.position += deltaPosition;
			}
		}
	}

	public void OnPointerUp()
	{
		isMove = false;
	}
}
