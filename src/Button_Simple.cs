/*
 * Makes a 3D object act as a button. Each frame a ray is cast from the camera through the mouse
 * position, and a hit on the hitbox counts as hover. Releasing the left mouse button while
 * hovering counts as a click. While hovering, the object eases its local position and scale toward
 * offset targets. Once the mouse leaves, it eases back until it is close to its start values.
 * Callbacks fire once when the hover state changes, and also every frame while it stays the same.
 */
using UnityEngine;

public class Button_Simple : MonoBehaviour {
	 
	public bool changeMaterialOffset = true;
	public Vector2 materialOverOffset = new Vector2 (0.5f, 0f);
	public Vector2 materialOutOffset = new Vector2 (0f, 0f);

	public float ray_distance = 5f;
	public float moveSpeed = 10f;
	/// <summary>
	/// Holds only "MouseOut" or "MouseOver". It starts as "MouseOut", so the first hover runs the
	/// once callbacks and sets the material offset.
	/// </summary>
	private string state = "MouseOut";
	public Camera camera;
	public Collider hitbox;
	public bool overMove = true;
	public bool overScale = true;
	public Vector3 moveAmount;
	private Vector3 startPos;
	private Vector3 movePos;
	public Vector3 scaleAmount;
	private Vector3 startScale;
	private Vector3 moveScale;
	public DelVoid ClickFunc;
	public DelVoid MouseOverOnceFunc;
	public DelVoid MouseOverFunc;
	public DelVoid MouseOutOnceFunc;
	public DelVoid MouseOutFunc;

	/// <summary>
	/// Each flag lets the return easing run. It is cleared once the object is near its start value
	/// and set again on the next change from over to out, so a button at rest stops writing to its
	/// transform.
	/// </summary>
	private bool overMoveOutActive = true;
	private bool overScaleOutActive = true;


	public delegate void  DelVoid ();

	/// <summary>
	/// Names that are not listed are ignored. Setting startPos or startScale does not recompute
	/// movePos or moveScale.
	/// </summary>
	public void  setVector ( string what  ,   Vector3 vec  ){
		switch(what){
		case "startPos":
			startPos = vec;
			break;
		case "startScale":
			startScale = vec;
			break;
		case "movePos":
			movePos = vec;
			break;
		case "moveScale":
			moveScale = vec;
			break;
		}
	}

   // use this for initialization, before start
   void Awake () {
      // if no hitbox, assign itself
      if(hitbox == null) hitbox = transform.GetComponent<Collider>();
		
		// The targets are cached once, here. For example, startPos (0,0,0) with moveAmount
		// (0,0.1,0) gives movePos (0,0.1,0).
		startPos = transform.localPosition;
		movePos = startPos + moveAmount; 
		startScale = transform.localScale;
		moveScale = startScale + scaleAmount;
		
		// define active camera
		if(camera == null) camera = Camera.main;

	}
   
   // Update is called once per frame
	void Update () {
		float deltaTime = TimeManager.getDeltaTimeUnpaused();
      //==RAY MODEL==
      RaycastHit hit;
      Ray ray = camera.ScreenPointToRay(Input.mousePosition);

		// do raycast
       if(Physics.Raycast(ray, out hit, ray_distance)){
	       // Only the nearest collider within ray_distance is tested, so another collider in front
	       // of the hitbox counts as mouse out.
	       if(hit.collider == hitbox){ // if it was hit, fire the function
	      		mouseOver();
					// check left mouse button actions and fire the function
	      		if(Input.GetMouseButtonUp(0)){
	            if(ClickFunc != null) ClickFunc();
	         	}
	       }else{ // more objects, out function
	      		mouseOut();
				}
	      }else{ // nothing, out function
	      mouseOut();
	      //======
	   }
      
      	// A moveSpeed of zero turns off all motion. Each frame the object covers moveSpeed times
      	// deltaTime of the remaining gap. At 10 and 0.016 seconds that is 16 percent, so the
      	// motion slows as it nears the target.
      	if (moveSpeed != 0) {
	      if(state == "MouseOut"){
		      if(overMove && overMoveOutActive){ 
			      // The return stops at these thresholds (0.05 for position, 0.01 for scale)
			      // without snapping, so a small gap from the start values can remain.
			      if (Vector3.Distance(transform.localPosition, startPos) > 0.05f) {
				      transform.localPosition += (startPos - transform.localPosition) * moveSpeed * deltaTime;
			      }
			      else {
				      overMoveOutActive = false;
			      }
		      }
		      if(overScale && overScaleOutActive){
			      if (Vector3.Distance(transform.localScale, startScale) > 0.01f) {
				      transform.localScale += (startScale - transform.localScale) * moveSpeed * deltaTime;
			      }
			      else {
				      overScaleOutActive = false;
			      }
		      }
	      }else{
		      // There is no stop threshold while hovering, so the easing runs every frame.
		      if(overMove)
			      transform.localPosition += (movePos - transform.localPosition) * moveSpeed * deltaTime;
		      if(overScale)
			      transform.localScale += (moveScale - transform.localScale) * moveSpeed * deltaTime;
	      }
      	}
	}

	/// <summary>
	/// Called every frame while the hitbox is hit. The once callback and the texture offset change
	/// run only on the change from out to over.
	/// </summary>
	public void  mouseOver (){
		if (state == "MouseOut") {
			if (MouseOverOnceFunc != null)
				MouseOverOnceFunc ();

			if (changeMaterialOffset) {
				renderer.material.SetTextureOffset ("_MainTex", materialOverOffset);
			}
		}

		if(MouseOverFunc != null) MouseOverFunc();

		state = "MouseOver";
	}

	/// <summary>
	/// Called every frame while the mouse is away. MouseOutFunc runs each time, even when the state
	/// was already out.
	/// </summary>
	public void mouseOut (){
		if (state == "MouseOver") {

			overMoveOutActive = true;
			overScaleOutActive = true;

			// if last time was mouse over, fire mouse out once
			if (MouseOutOnceFunc != null)
				MouseOutOnceFunc ();

			if (changeMaterialOffset) {
				renderer.material.SetTextureOffset ("_MainTex", materialOutOffset);
			}
		}

		// fire mouse out
		if(MouseOutFunc != null) MouseOutFunc();

		state = "MouseOut";
	}

}
