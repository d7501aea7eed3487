using UnityEngine;
using System.Collections;

///<summary>
///Define the groceries value, width and height. It also controls the behaviour of the grocery
public class BAG_Grocery : MonoBehaviour {
		
	//Grocery Data provided by GameManager
	public GroceryData groceryData; 
	
	//Rederers to control the grocery "face"
	public Renderer bodyRenderer;
	public Renderer faceRenderer;
	
	//Used for menu demo purposes, left false otherwise
	public bool notGameplayRelated;
		
	//Components
	[HideInInspector]
	public BAG_Fragility fragility;
	[HideInInspector]
	public BAG_GroceryAnim groceryAnim;
	[HideInInspector]
	public BAG_GroceryDebug groceryDebug;
	
	public Vector3 gravity;
	
	[HideInInspector]
	public bool isBagged;
	public GroceryState state;
	
	//Cached collider references
	public Collider[] placementColliders;
	public Collider[] baggingColliders;
	
	//Transform offsets for base/lower left corner and bounds center
	public Vector3 lowerLeftToTransform;
	public Vector3 centerToTransform;
	
	//Were we the last (top) grocery in the bag?
	[HideInInspector]
	public bool isLastGrocery;
		
	//Falling
	[HideInInspector]
	public bool falling;
	[HideInInspector]
	public int fallDistance;
	private Vector3 fallVelocity = Vector3.zero;
	private Vector3 fallTargetPosition = Vector3.zero;
	
	//Glow Effect
	public bool doingGlowEffect = false;
	
	//Conveyor
	public Vector3 conveyorPosition;
	public Orientation conveyorOrientation;
	public Bounds conveyorBounds;
	
	//Cached values
	public Transform _transform;
	
	//Bag Fill
	public bool visited = false;
	public bool valid = false;

    private void Awake() {
		//Set tag
		this.tag = "Grocery";
		//Setup data
		groceryData.Init(this);
		//Components	
		fragility = GetComponent<BAG_Fragility>();
		groceryAnim = GetComponent<BAG_GroceryAnim>();
		
		//Transform
		_transform = GetComponent<Transform>();
		
		//Find the placement colliders
		foreach(Transform child in transform)
		{
			// A child tagged or named Collision_Placement is required; without it
			// placementColliders stays null and the material loop below throws.
			if(child.tag == "Collision_Placement" || child.name == "Collision_Placement")
			{
				placementColliders = child.GetComponentsInChildren<Collider>();
				break;
			}
		}
		
		//Apply material to colliders
		for(int i = 0; i < placementColliders.Length; i++)
		{
			// Only placement colliders get the shared physics material; baggingColliders are left
			// unchanged here.
			placementColliders[i].material = Settings.Gameplay.groceryColliderMaterial;
		}
		
		// The debug component is added only when the weight setting is on and none was assigned in
		// the inspector.
		if(Settings.Debug.showWeight && groceryDebug == null)
		{
			groceryDebug = gameObject.AddComponent<BAG_GroceryDebug>();
		}
		
		//Detect orientation based on starting rotation
		DetectGroceryOrientation();
		
		//Generate grocery shape
		groceryData.CalculateGroceryShape();
		//Calculate transform deltas for base/lower left and bounds center
		CalculateTransformOffsets();
		
	}
		
	private void Start() {
		
		//Good place to start the anim timer (delayed a bit so not all objs start at same time)
		if(groceryAnim != null)
		{
			// The idle loop is started only when an anim component exists, and it ends once that
			// component is gone.
			StartCoroutine(IdleTimer());
		}
		
		//Start gameplay state based physics
		if(Managers.Game.currentShift != null && Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK && state == GroceryState.RELEASED)
		{
			// Physics is on at spawn only when the shift is already in bag check and the grocery
			// is released; every other case removes any rigidbody.
			SetPhysics(true);
		}
		else
		{
			SetPhysics(false);
		}
	}
   
   void OnEnable() {
	//Subscribe to events
	Managers.Events.AddListener(OnBagCheckStarted, EventKind.EventBagCheckStarted);
   }
   
   void OnDisable() {
	//Unsubscribe from events
	Managers.Events.RemoveListener(OnBagCheckStarted, EventKind.EventBagCheckStarted);
   }
	
	void OnBagCheckStarted(EventBase evt) {
		if(rigidbody != null)
		{
			// The rigidbody is negated fallVelocity because StepGroceryFall builds that vector
			// pointing up while the piece moves down, so the negation carries the downward motion
			// into physics.
			rigidbody.isKinematic = false;
			//Add some momentum from placement fall
			rigidbody.velocity = -fallVelocity;
		}
	}
	
	//Idle timer
	private IEnumerator IdleTimer() {
		float idleTimer = 0.0f;
		// The int overload of Random.Range excludes its max, so the start delay is a whole number
		// of seconds from 0 to 4.
		yield return new WaitForSeconds(Random.Range(0, 5));
		while(groceryAnim != null)
		{
			idleTimer += Time.deltaTime;
			// Once a second there is a 20% chance of an idle face, followed by a pause of r
			// seconds (0.8 to 1).
			if(idleTimer > 1.0f)
			{
				float r = Random.value;
				if(r > 0.8 && groceryAnim != null) //Sample idle at least some of the time
				{
					groceryAnim.PlayFaceAnim(ReactionType.Idle);
					yield return new WaitForSeconds(r);
				}
				idleTimer = 0.0f;
			}
			yield return null;
		}
	}
	
	
    private void Update() {
		//Gravity
		if(Managers.Game.currentShift != null)
		{
			//Core Gravity
			if(Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT)
			{
				UpdateFalling();
			}
		
			//Grocery anim dizzy
			if(groceryAnim != null)
			{
				// Any orientation other than UP keeps the dizzy face on; it is stopped as soon as
				// the grocery is upright again.
				if(groceryData.orientation != Orientation.UP) 
				{
					groceryAnim.PlayFaceAnim(ReactionType.Dizzy);
				}
				else
				{
					groceryAnim.StopFaceAnim(ReactionType.Dizzy);
				}
			}
		}
		
	}
	
	//Apply graivty when appropriate State
	private void FixedUpdate() {
		
		if(Managers.Game.currentShift != null)
		{		
			// Custom gravity is applied in both bag check and results, so pieces keep moving on
			// the results screen.
			if(Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK || Managers.Game.currentShift.gameplayState == GameplayState.RESULTS)
			{
				//apply gravity/velocity while on conveyor
				if(rigidbody != null)
				{	
					rigidbody.AddForce(gravity, ForceMode.Acceleration);
					// Compares squared speed with sqMaxVel so no square root is needed, then
					// clamps speed to maxVelocity while keeping direction.
					if(rigidbody.velocity.sqrMagnitude > groceryData.sqMaxVel)
					{
						rigidbody.velocity = rigidbody.velocity.normalized*groceryData.maxVelocity;
					}
				}
			}
		}
	}
	
	private void UpdateFalling() {
		
		// Only released groceries fall; a dragged grocery has its reservation cleared in
		// GotoState.
		if(state == GroceryState.RELEASED)
		{
			//Not Falling, can fall
			if(!falling && Managers.Game.currentShift.grid.CanDropDown(this)) 
			{
				//Set start pos/reservation
				fallTargetPosition = _transform.position;
				// Each fall is one grid cell: the target is exactly one unit below the current
				// position.
				fallTargetPosition.y--;
				fallVelocity = Vector3.zero;
				// The cell below is reserved before moving so other pieces cannot claim it
				// mid-fall.
				Managers.Game.currentShift.grid.ReserveDropSpace(this);
				fallDistance=0; //Reset
				falling = true;
			}
	
			//If falling, step
			if(falling && StepGroceryFall())
			{
				fallDistance++;
				if(Managers.Game.currentShift.grid.CanDropDown(this)) //We've made the step and can still fall
				{
					//Update target
					fallTargetPosition = _transform.position;
					fallTargetPosition.y--;
					//Update reservation
					Managers.Game.currentShift.grid.ClearReservedDropSpace(this);
					Managers.Game.currentShift.grid.ReserveDropSpace(this);
				}
				else
				{
					//Done falling
					GroceryFell(fallDistance);
					// The reservation is released and the grid notified only after the piece
					// stops, so the grid is updated once per landing rather than per cell.
					Managers.Game.currentShift.grid.ClearReservedDropSpace(this);
					Managers.Game.currentShift.grid.GridHasChanged();
					fallVelocity = Vector3.zero; //Could save last velocity and use when sim physics
					falling = false;
				}
			}
		}
	}
	
	
	//Single step of the falling sim, used for gameoverscreen too
	private bool StepGroceryFall() {
		// Subtracting a downward vector grows fallVelocity.y positively by 120 units/s per second;
		// it is used as a speed toward the target, so it must stay positive.
		fallVelocity -= new Vector3(0.0f,-120.0f,0.0f) * Time.deltaTime;
		// MoveTowards never overshoots, so the exact equality test below succeeds on the frame the
		// cell is reached.
		_transform.position = Vector3.MoveTowards(_transform.position, fallTargetPosition, fallVelocity.y*Time.deltaTime);
		//Returns true when the grocery has reached the next grid spot
		if(_transform.position == fallTargetPosition)
		{
			return true;
		}
		return false;
	}
	
	//React to having fallen from a distance
	private void GroceryFell(int distance) {
		// Only a drop of 3 or more cells while upright triggers the impact anim; fallDistance
		// counts cells fallen.
		if(state == GroceryState.RELEASED && distance > 2.0f && groceryAnim != null && groceryData.orientation == Orientation.UP)
		{
			groceryAnim.PlayFaceBodyAnim(ReactionType.FallImpact);
		}
	}
	
	public void GotoState(GroceryState newGroceryState) {
		//Don't reapply same state
		if(newGroceryState == state)
		{
			return;
		}
		
		//Switch on target state
		switch(newGroceryState)
		{
			case GroceryState.ONCONVEYOR:
				Util.SetLayerRecursively(this.gameObject, "OnConveyor");
				fragility.fragilityEnabled = false;
				SetColor(Color.gray);
			break;
			case GroceryState.DRAGGED:
				Util.SetLayerRecursively(this.gameObject, "InBag");
				//Can't mis-place gingerbread or other broken grocery
				if(groceryData.isBroken) {
					fragility.fragilityEnabled = false;
				} else {
					fragility.fragilityEnabled = true;
				}
				//Remove any reservation for post-fall position
				Managers.Game.currentShift.grid.ClearReservedDropSpace(this);
				falling = false;
			break;
			case GroceryState.RELEASED:
				Util.SetLayerRecursively(this.gameObject, "InBag");
				//Can't mis-place gingerbread or other broken grocery
				if(groceryData.isBroken) {
					fragility.fragilityEnabled = false;
				} else {
					fragility.fragilityEnabled = true;
				}
				// Releasing notifies the grid so the layout is rechecked before the falling logic
				// starts.
				Managers.Game.currentShift.grid.GridHasChanged();
				SetColor(Color.gray);
			break;
		}
		
		//Move into new state
		state = newGroceryState;
	}
	
	//Change grocery color
	public void SetColor(Color color) {
		if(faceRenderer != null)
			faceRenderer.material.color = color;
		if(bodyRenderer != null)
			bodyRenderer.material.color = color;
	}
	
	public void PerformGlowEffect(float delay) {
		// Overlapping calls are ignored until the running glow effect finishes.
		if(!doingGlowEffect)
		{
			doingGlowEffect = true;
			StartCoroutine(DoGlowEffect(delay));
		}
	}
	
	private IEnumerator DoGlowEffect(float delay) {
		//Delay starting the effect
		yield return new WaitForSeconds(delay);
		//Transition to toon outline material
		Texture bodyTexture = bodyRenderer.material.mainTexture;
		// The original material is kept so it can be restored; the body texture is copied onto the
		// glow material so the piece still looks the same.
		Material bodyMaterial = bodyRenderer.material;
		bodyRenderer.material = new Material(Settings.Gameplay.glowEffectMaterial);
		bodyRenderer.material.mainTexture = bodyTexture;
		//Settle in white
		bodyRenderer.material.SetColor("_Color", Color.white);
		//Pulse blink param values
		int blinkCount = 2;
		float blinkDurationHalf = 0.25f;
		float delayValue = 0.0f;
		for(int i = 0; i < blinkCount; i++)
		{
			// Each blink is a 0.25 s fade one way and a 0.25 s fade back; with 2 blinks the fades
			// are queued at delays 0, 0.25, 0.5 and 0.75 s.
			FadeMaterial fadeInst = FadeMaterial.Do(bodyRenderer.material, EZAnimation.ANIM_MODE.By, Color.black, Color.gray, new EZAnimation.Interpolator(EZAnimation.linear), blinkDurationHalf, delayValue, null, null);
			fadeInst.UpdateWhenPaused = false;
			delayValue += blinkDurationHalf;
			fadeInst = FadeMaterial.Do(bodyRenderer.material, EZAnimation.ANIM_MODE.By, Color.gray, Color.black, new EZAnimation.Interpolator(EZAnimation.linear), blinkDurationHalf, delayValue, null, null);
			fadeInst.UpdateWhenPaused = false;
			delayValue += blinkDurationHalf;
		}
		
		//Wait for all pulses
		yield return new WaitForSeconds(blinkCount*(blinkDurationHalf*2));
		//Revert back to original material
		Destroy(bodyRenderer.material);
		bodyRenderer.material = bodyMaterial;
		//Finish
		doingGlowEffect = false;
	}
	
	public void SetPhysics(bool turnOn) {
		if(turnOn) {
			if(rigidbody == null) {
				gameObject.AddComponent<Rigidbody>();
			}
			//Modest constraints when on the conveyor to encourage sliding
			//When placed to fall off
			rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			rigidbody.isKinematic = false;
			// Built-in gravity is off because FixedUpdate applies the gravity field as an
			// acceleration.
			rigidbody.useGravity = false;
			rigidbody.mass = 1.0f;
		} else if (rigidbody != null) {
			Destroy(rigidbody);
		}
	}
	
	//Visual Rotation In Scene
	public void RotateClockwise() {
		//Rotation Pivot
		Bounds bounds = GetColliderBounds();
		// Rotating about the collider bounds center keeps the piece in place instead of swinging
		// around the transform origin.
		transform.RotateAround(bounds.center, Vector3.forward, -90);
		
		//Recalculate offsets
		CalculateTransformOffsets();
		
		//Recalculate orientation based on rotation change
		switch(groceryData.orientation)
		{
			case Orientation.UP:
				//Rotate to box right
				groceryData.orientation = Orientation.RIGHT;
			break;
			case Orientation.RIGHT:
				//Rotate to box down
				groceryData.orientation = Orientation.DOWN;
			break;
			case Orientation.DOWN:
				//Rotate to box left
				groceryData.orientation = Orientation.LEFT;
			break;
			case Orientation.LEFT:
				//Rotate to box up
				groceryData.orientation = Orientation.UP;
			break;
			default:
			break;
		}
	}
	
	//Visual Rotation In Scene
	public void RotateCounterclockwise() {
		//Rotation Pivot
		Bounds bounds = GetColliderBounds();
		transform.RotateAround(bounds.center, Vector3.forward, 90);
		
		//Recalculate offsets
		CalculateTransformOffsets();
		
		//Recalculate orientation based on rotation change
		switch(groceryData.orientation)
		{
			case Orientation.UP:
				//Rotate to box left
				groceryData.orientation = Orientation.LEFT;
			break;
			case Orientation.RIGHT:
				//Rotate to box up
				groceryData.orientation = Orientation.UP;
			break;
			case Orientation.DOWN:
				//Rotate to box right
				groceryData.orientation = Orientation.RIGHT;
			break;
			case Orientation.LEFT:
				//Rotate to box down
				groceryData.orientation = Orientation.DOWN;
			break;
			default:
			break;
		}
	}
	
	//Visual rotation in the scene
	public void SetOrientation(Orientation newOrientation) {
		//Hard set Orientation (rotation in scene)
		groceryData.orientation = newOrientation;
		
		//Set rotation based on orientation
		switch(newOrientation)
		{
			case Orientation.UP:
				//Rotate to box up
				transform.rotation = Quaternion.identity;
			break;
			case Orientation.DOWN:
				//Rotate to box down
				transform.rotation = Quaternion.Euler(0,0,180);
			break;
			case Orientation.RIGHT:
				//Rotate to box right
				transform.rotation = Quaternion.Euler(0,0,270);
			break;
			case Orientation.LEFT:
				//Rotate to box left
				transform.rotation = Quaternion.Euler(0,0,90);
			break;
		}
		
		//Update transform deltas
		CalculateTransformOffsets();
	}
	
	//Determines orientation based on starting rotation
	public void DetectGroceryOrientation() {
		Vector3 euler = transform.rotation.eulerAngles;
		// Angles other than 0, 90, 180 or 270 after rounding leave the orientation unchanged.
		int degrees = Mathf.RoundToInt(euler.z);
		if(degrees == 0) {
			groceryData.orientation = Orientation.UP;
		} else if(degrees == 90) {
			groceryData.orientation = Orientation.LEFT;
		} else if(degrees == 180) {
			groceryData.orientation = Orientation.DOWN;
		} else if(degrees == 270) {
			groceryData.orientation = Orientation.RIGHT;
		}
	}
	
	public void CalculateTransformOffsets() {
		Bounds bounds = GetColliderBounds();
		// Z is zeroed so the offsets only shift placement within the grid plane.
		lowerLeftToTransform = (transform.position-bounds.min);
		lowerLeftToTransform.z = 0.0f;
		centerToTransform = (transform.position-bounds.center);
		centerToTransform.z = 0.0f;
	}
	
	public Vector3 CenterToTransformPoint(Vector3 centerPoint) {
		return(centerPoint + centerToTransform);
	}
	
	public Vector3 TransformToCenterPoint(Vector3 transformPoint) {
		return(transformPoint - centerToTransform);
	}
	
	//Gets the total bounds of all colliders
	public Bounds GetColliderBounds() {
		// Needs at least one placement collider; an empty array throws here.
		Bounds bounds = placementColliders[0].bounds;
		for (int i = 1; i < placementColliders.Length; i++)
		{
			bounds.Encapsulate(placementColliders[i].bounds);
		}
		return bounds;
	}
	
	//Gets the total bounds of all colliders
	public void GetColliderBounds(out Bounds bounds) {
		bounds = placementColliders[0].bounds;
		for (int i = 1; i < placementColliders.Length; i++)
		{
			bounds.Encapsulate(placementColliders[i].bounds);
		}
	}
	
	public void GetRendererBounds(out Bounds bounds) {
		// Only the body renderer counts; the face renderer is not included in these bounds.
		bounds = bodyRenderer.bounds;
	}
}

/// <summary>
/// Eye and mouth offsets are added to the face UVs to pick the drawn expression.
/// </summary>
[System.Serializable]
public class FaceState {
    public string name;
    public Vector2 eyeOffset = Vector2.zero;
    public Vector2 mouthOffset = Vector2.zero;
}
