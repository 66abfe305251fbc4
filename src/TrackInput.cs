using UnityEngine;
using UnityEngine.EventSystems;

public class TrackInput : MonoBehaviour {
	
	private Vector3 screenPoint;
	private Vector3 offset;
	public FollowCar camera_follow;

	private Plane[] planes;
	private Bounds[] planes_bounds;
	private GameObject[] plane_gos;

	private Collider anObjCollider;
	public Transform moveObject;
	public ViewerManager viewer_manager;
	private bool allowDrag;
	private GameObject arrow;
	private float amountZoom;
	private float dynamicMinZoomLimit = 1.0f;
	public float sensitivity = 0.5f;

	// Use this for initialization
	void Start () {
		// The collider's bounds are tested against the four frustum quads in CheckZoomBounds; a
		// zoom step is kept only while the collider reaches all four.
		anObjCollider = GetComponent<Collider>();

		// CAPTURE DYNAMIC BORDERS FROM CAMERA
		planes = GeometryUtility.CalculateFrustumPlanes(camera_follow.gameObject.GetComponent<Camera>());
		// Arrays are sized to every frustum plane, but only the first four get quads, so the last
		// two entries stay empty.
		planes_bounds = new Bounds[planes.Length];
		plane_gos = new GameObject[planes.Length];
		
		//loop through each Plane and create a flat square at each of them
		for(int i = 0; i < 4 ; i++){
			GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
			// The name is the only link to these quads later: CheckZoomBounds looks them up with
			// GameObject.Find("Plane "+i), so renaming breaks zoom limiting.
			go.name = "Plane "+i;
			//set the centre of the go to the position of -normal * distance
			go.transform.position = -planes[i].normal * planes[i].distance;
			//make it face towards the camera with the normal that Unity created
			go.transform.rotation = Quaternion.FromToRotation(Vector3.up ,planes[i].normal);
			//Size it to whatever scale means that it is big enough to see / site to the camera at the current position
			go.transform.localScale = Vector3.one * 200f;
			planes_bounds[i] = go.GetComponent<Renderer>().bounds;
			plane_gos[i] = go;
		}
	}
	
	public void OnDestroy(){
		foreach (GameObject plane_go in plane_gos)
            Destroy(plane_go);
	}

	void getArrow() {
	}

	void OnMouseDown() {

		if (GameDirector.gameDirector.isHandheld)
						return;

		// Dragging starts only when the pointer is off the UI and no car is being followed;
		// otherwise allowDrag stays false and the whole drag is ignored.
		if (!EventSystem.current.IsPointerOverGameObject () && camera_follow.m_car_to_follow == null) {
			allowDrag = true;
			screenPoint = camera_follow.gameObject.GetComponent<Camera>().WorldToScreenPoint(moveObject.position);
			// Offset keeps the grab point under the cursor: the depth of moveObject on screen is
			// reused so later ScreenToWorldPoint calls land on the same plane.
			offset = moveObject.position - camera_follow.gameObject.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
			viewer_manager.uiContainer.mouseHandClosed();
		} else {
			allowDrag = false;
		}
	}

	void OnMouseDrag() {

		if (GameDirector.gameDirector.isHandheld)
						return;

		if (!allowDrag) return;
		if (camera_follow.m_car_to_follow != null) return;
		viewer_manager.uiContainer.mouseHandClosed();
		Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
		Vector3 nextCameraPosition = camera_follow.gameObject.GetComponent<Camera>().ScreenToWorldPoint(curScreenPoint) + offset;
		CheckBounds(nextCameraPosition);
	}

	void OnMouseUp () {
	}

	/// <summary>
	/// Each axis is clamped to the range -1024 to 1024 before easing; e.g. a request of x = 1500
	/// becomes x = 1024.
	/// </summary>
	void CheckBounds(Vector3 nextPosition) {

		if (EventSystem.current.IsPointerOverGameObject ()) {
			return;
		}

		if (camera_follow.m_car_to_follow != null) return;

		// USE BOUNDS
		if(nextPosition.x < -1024f) nextPosition.x = -1024f;
		if(nextPosition.x > 1024f) nextPosition.x = 1024f;
		if(nextPosition.y < -1024f) nextPosition.y = -1024f;
		if(nextPosition.y > 1024f) nextPosition.y = 1024f;
		if(nextPosition.z < -1024f) nextPosition.z = -1024f;
		if(nextPosition.z > 1024f) nextPosition.z = 1024f;
		
		// Lerp by Time.deltaTime moves only part of the way per frame, e.g. at 60 fps about 1/60
		// of the gap, so the pan eases in.
		camera_follow.targetPosition = Vector3.Lerp(camera_follow.targetPosition, nextPosition, Time.deltaTime);
	}

	void CheckZoomBounds(float nextZoom) {

		// Saved so the zoom can be rolled back when the new frustum no longer meets the collider
		// on all four sides.
		float prevZoom = camera_follow.manualZoomLevel;

		// MOVE
		camera_follow.manualZoomLevel = Mathf.Lerp(camera_follow.manualZoomLevel, nextZoom, Time.deltaTime);
		
		// CAPTURE DYNAMIC BORDERS FROM CAMERA
		planes = GeometryUtility.CalculateFrustumPlanes(camera_follow.gameObject.GetComponent<Camera>());
		planes_bounds = new Bounds[planes.Length];
		
		//loop through each Plane and move its flat square there
		for(int i = 0; i < 4 ; i++){
			GameObject go = GameObject.Find("Plane "+i);
			//set the centre of the go to the position of -normal * distance
			go.transform.position = -planes[i].normal * planes[i].distance;
			//make it face towards the camera with the normal that Unity created
			go.transform.rotation = Quaternion.FromToRotation(Vector3.up ,planes[i].normal);
			//Size it to whatever scale means that it is big enough to see / site to the camera at the current position
			go.transform.localScale = Vector3.one * 200f;
			planes_bounds[i] = go.GetComponent<Renderer>().bounds;
		}

		// USE BORDERS BOOLEAN
		if(anObjCollider.bounds.Intersects(planes_bounds[0]) && 
		   anObjCollider.bounds.Intersects(planes_bounds[1]) &&
		   anObjCollider.bounds.Intersects(planes_bounds[2]) &&
		   anObjCollider.bounds.Intersects(planes_bounds[3])) {
			
		} else {
			// Zoom is rolled back, but the quads are placed from the planes computed at the
			// rejected zoom level.
			camera_follow.manualZoomLevel = prevZoom;
			// CAPTURE DYNAMIC BORDERS FROM CAMERA
			for(int i = 0; i < 4 ; i++){
				GameObject go = GameObject.Find("Plane "+i);
				//set the centre of the go to the position of -normal * distance
				go.transform.position = -planes[i].normal * planes[i].distance;
				//make it face towards the camera with the normal that Unity created
				go.transform.rotation = Quaternion.FromToRotation(Vector3.up ,planes[i].normal);
				//Size it to whatever scale means that it is big enough to see / site to the camera at the current position
				go.transform.localScale = Vector3.one * 200f;
			}
		}
	}

	// Update is called once per frame
	void Update () {

		if (!GameDirector.gameDirector.isHandheld) {

			float amountScrolled = 0f;

			if (Input.GetAxis ("Mouse ScrollWheel") > 0f) // forward
							amountScrolled = sensitivity * 10f;
			else if (Input.GetAxis ("Mouse ScrollWheel") < 0f) // backwards
							amountScrolled = -sensitivity * 10f;

			if (!EventSystem.current.IsPointerOverGameObject ()) {
				if(amountScrolled > 0) // -
				{
					camera_follow.manualZoom = true;
					if (camera_follow.targetZoomLevel - (10f * amountScrolled) >= 100f) {
						CheckZoomBounds(camera_follow.targetZoomLevel -= 10f * amountScrolled);
					}
				}
				if(amountScrolled < 0f) // +
				{
					camera_follow.manualZoom = true;
					if (camera_follow.targetZoomLevel - (10f * amountScrolled) <= camera_follow.maxZoomLevel) {
						CheckZoomBounds(camera_follow.targetZoomLevel -= 10f * amountScrolled);
					}
				}
			}
		}

		if (GameDirector.gameDirector.isHandheld) {

						amountZoom = 0f;
						if (Input.touchCount == 2) {

								// Lower quality settings get a higher minimum zoom: quality 0 or 1
								// gives 400, 2 or 3 gives 200, anything else 100.
								switch (GameDirector.gameDirector.quality) {
										case 0:
												dynamicMinZoomLimit = 4.0f;
												break;
										case 1:
												dynamicMinZoomLimit = 4.0f;
												break;
										case 2:
												dynamicMinZoomLimit = 2.0f;
												break;
										case 3:
												dynamicMinZoomLimit = 2.0f;
												break;
										case 4:
												dynamicMinZoomLimit = 1.0f;
												break;
										default:
												dynamicMinZoomLimit = 1.0f;
												break;
								}

								// Store both touches.
								Touch touchZero = Input.GetTouch (0);
								Touch touchOne = Input.GetTouch (1);
		
								// Find the position in the previous frame of each touch.
								Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
								Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
		
								// Find the magnitude of the vector (the distance) between the touches in each frame.
								float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
								float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
		
								// Find the difference in the distances between each frame.
								float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

								// Pinch distance change is scaled to a 60 fps frame: fingers
								// closing by 2 px in one 1/60 s frame gives 1.5 * 2 = 3 zoom
								// units.
								amountZoom = 1.5f * (deltaMagnitudeDiff * Time.deltaTime * 60f);

								camera_follow.manualZoom = true;
						}

						if ((camera_follow.targetZoomLevel + amountZoom >= dynamicMinZoomLimit * 100f) && (camera_follow.targetZoomLevel + amountZoom <= camera_follow.maxZoomLevel)) {

								CheckZoomBounds(camera_follow.targetZoomLevel += amountZoom);
						}
				}
	}
}
