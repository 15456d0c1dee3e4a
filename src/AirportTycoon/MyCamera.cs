/*
 * Drives an orthographic camera rig: iTween glides the rig to a ground-level point in half a
 * second, and Follow chains that glide into OnFollow, after which Update pins the rig to the
 * target each frame. Two multipliers set the view size. zoom falls toward zero while tracking and
 * climbs back to one otherwise. myZoom is changed by the W/S keys or a two-finger pinch and is
 * kept within minZoom..maxZoom.
 */
using UnityEngine;

namespace AirportTycoon
{
public class MyCamera : MonoBehaviour {
	
	static private MyCamera _instance;
	public Camera camera;
	//Корень камеры
	GameObject target;
	bool isMove;
	
	public Transform RunwayPosition;//Позиция перлета
	public Transform TerminalPosition;//Позиция терминала
	
	public bool isFollow;
	
	/*Максимальный размер обзора*/
	public float UpSize = 150;
	
	/*Минимальный размер обзора*/
	public float DownSize = 70;
	
	private float zoom = 1;
	private float myZoom = 1;
	public float maxZoom = 1.5f;
	public float minZoom = 0.5f;
	
	private Vector2 oldVector = Vector2.zero;

	
	public static MyCamera Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<MyCamera>();
			}
			return _instance;
		}
	}
	
	private void Start () {
	
	}

	private void Update () {
		if(isMove)
		{
			if(target != null)
			{
				transform.position = target.transform.position;
				if(zoom > 0)
				{
					zoom -= Time.deltaTime;
				}
			}
			else
			{
				if(!isFollow && zoom < 1)
				{
					zoom += Time.deltaTime;
				}
			}
		}
		else
		{
			if(!isFollow && zoom < 1)
			{
				zoom += Time.deltaTime;
			}
		}
		
		if(Input.GetKey(KeyCode.W))
		{
			myZoom *= 1-Time.deltaTime;
			if(myZoom < minZoom) myZoom = minZoom;
		}else if(Input.GetKey(KeyCode.S))
		{
			myZoom *= 1+Time.deltaTime;
			if(myZoom > maxZoom) myZoom = maxZoom;
		}
				
		if(Input.touchCount == 2)
		{
			Vector2 point1 = Input.touches[0].position;
			Vector2 point2 = Input.touches[1].position;
			Vector2 newVector = point2-point1;
			if(oldVector != Vector2.zero)
			{
				// A spreading pinch (growing finger distance) shrinks myZoom, which zooms in. An
				// oldVector of zero marks the first frame of a pinch, and that frame only records
				// the baseline.
				myZoom *= 1 - (newVector.magnitude-oldVector.magnitude)*0.5f*Time.deltaTime;
				if(myZoom < minZoom) myZoom = minZoom;
				if(myZoom > maxZoom) myZoom = maxZoom;
			}
			oldVector = newVector;
		}
		else
		{
			oldVector = Vector2.zero;
		}

		// The product of the two multipliers is the lerp factor. For example, zoom 1 and myZoom
		// 1.5 give 1.5, which Mathf.Lerp clamps to 1, so the size becomes UpSize.
		camera.orthographicSize = Mathf.Lerp(DownSize,UpSize,zoom*myZoom);
	}
	
	/*Следовать за текущем самолетом*/
	public void FollowCurrent()
	{
		Follow(AirplaneManager.Instance.currentAirplane.gameObject);
	}
	
	/*Перелинеться к терминалу*/
	public void MoveToTerminal()
	{
		MoveTo(TerminalPosition.position);
	}
	
	/*Перелинеться к взлетной полосе*/
	public void MoveToRunway()
	{
		MoveTo(RunwayPosition.position);
	}
	
	/*Следовать за целевым объектом*/
	public void Follow(GameObject target)
	{
		isFollow = true;
		isMove = false;
		this.target = target;
		// isFollow stays true during the glide, which keeps zoom from climbing back. iTween
		// invokes OnFollow by name when the glide completes.
		MoveTo(target.transform.position,"OnFollow");
	}
	
	/*Перелинеться к целевой позиции*/
	public void MoveTo(Vector3 position, string onComplete = "")
	{
		isMove = false;
		position.y = 0;
		if(onComplete == string.Empty)
		{
			iTween.MoveTo(gameObject,iTween.Hash("position",position,"time",0.5f ,"easetype",iTween.EaseType.linear));
		}
		else
		{
			iTween.MoveTo(gameObject,iTween.Hash("position",position,"time",0.5f,"oncomplete",onComplete ,"easetype",iTween.EaseType.linear));
		}
	}
	
	public void OnFollow()
	{
		isFollow = false;
		isMove = true;
	}
	
	public void StopFollow()
	{
		isMove = false;
	}
}
}
