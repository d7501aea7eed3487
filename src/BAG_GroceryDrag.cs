/*
 * Lets the player drag one grocery at a time by touch, or by mouse in editor and desktop players,
 * and rotate it while dragging. Update runs one of two loops. In the multitouch loop one finger
 * moves the grocery while a second finger swings or taps to rotate it. In the single-touch loop,
 * used on devices listed in nonMultitouchDevices, releasing an extra finger rotates. A touch that
 * begins raycasts for a grocery and StartDragging puts it in the DRAGGED state. The DragGrocery
 * coroutine then, each frame, turns the latest touch into a safe target (a free grid cell or a
 * conveyor slot) and steps the grocery toward it. StopDragging drops the grocery into the bag or
 * back on the conveyor, according to dropOnConveyor.
 */
using UnityEngine;

public class BAG_GroceryDrag : MonoBehaviour 
{
	//devices on which multitouch is disabled
  public string[] nonMultitouchDevices;
  /// <summary>
  /// Seconds the rotate finger may stay down and still count as a tap.
  /// </summary>
  public float tapTimeout = 0.5f;
  /// <summary>
  /// Degrees the rotate finger must swing around the grocery's centre before one rotation step
  /// fires.
  /// </summary>
  public float rotateAngle = 20.0f;
  public GameObject noRotationPrefab;

  /// <summary>
  /// Radius of the fallback sphere cast, used when the touch ray itself hits nothing.
  /// </summary>
  public float selectionRadius = 0.6f;
  public float slideDistance = 1.0f;
	public float xPopThreshold = 2.0f;
	public float yPopThreshold = 2.0f;
	/// <summary>
	/// A rotated grocery's new grid centre must lie within this distance of the touch, or of its
	/// old centre, for the rotation to be kept.
	/// </summary>
	public float rotateDistanceThreshold = 2.0f;

  /// <summary>
  /// Set in Start from the device model; it chooses which update loop runs.
  /// </summary>
  private bool usingMultitouch = true;
  /// <summary>
  /// Touch count from the previous frame; the single-touch loop reads it to tell whether a finger
  /// was already down.
  /// </summary>
  private int lastTouchCount;
  private Vector2 lastTouchPosition;
  private Vector3 touchPos;
	public BAG_Grocery draggedGrocery;
  private int selectMask;

  private GameObject noRotationGO;
  private float noRotationTimer;

  /// <summary>
  /// A value of -1 means no finger holds that role. CanDrag refuses a new drag while moveTouchId is
  /// set.
  /// </summary>
  private int moveTouchId;
  private int rotateTouchId;
  private bool rotateTouchIsTap;
  private float rotateTouchTime;
  private Vector3 rotateTouchInitialPosition;

  private RaycastHit raycastHit;
  private Touch touch;

  /// <summary>
  /// Target the grocery moves toward. It is recomputed every drag frame and becomes the final
  /// position when the grocery is dropped into the bag.
  /// </summary>
  public Vector3 safePosition;
  private Vector3 stepPosition;

  /// <summary>
  /// True when releasing should put the grocery back on the conveyor. It is set when a drag starts
  /// from the conveyor and updated every frame by UpdateSafePosition.
  /// </summary>
  public bool dropOnConveyor = false;

  private void Awake()
  {
    int onConveyorMask = 1 << LayerMask.NameToLayer("OnConveyor");
    int inBagMask = 1 << LayerMask.NameToLayer("InBag");
    int hudMask = 1 << LayerMask.NameToLayer("HUD");
    // Only colliders on the conveyor, bag and HUD layers can be picked.
    selectMask = onConveyorMask | inBagMask | hudMask;

    lastTouchCount = 0;
    moveTouchId = -1;
    rotateTouchId = -1;
  }

  private void Start()
  {
    // The marker is a copy of the prefab with its children removed and its scale doubled. It
    // starts hidden and is kept across scene loads.
    noRotationGO = Instantiate(noRotationPrefab) as GameObject;
    noRotationGO.GetComponent<PackedSprite>().SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
    noRotationGO.transform.localScale *= 2.0f;
    noRotationGO.active = false;
    foreach(Transform child in noRotationGO.transform ) {
    	Destroy(child.gameObject);
    }
    DontDestroyOnLoad(noRotationGO);
	//Disabling Multitouch because of issues with other devices
	 usingMultitouch = true;
	 // Compares the device model without regard to case; any match switches to the single-touch
	 // loop.
	 for(int i=0;i<nonMultitouchDevices.Length;i++) {
	 	if(string.Compare(SystemInfo.deviceModel, nonMultitouchDevices[i], true) == 0) {
	 		usingMultitouch = false;
	 	}
	 }
  }

  private void Update()
  {
	if(usingMultitouch){
	    MultitouchUpdateLoop();
	}
	else {
	    NonMultitouchUpdateLoop();
	}

    // Stored after the loop, so next frame's loop sees this frame's count.
    lastTouchCount = Input.touchCount;
    
    //Because we cant be sure we'll recieve multiple click up events we should 
    //  just drop the grocery in the bag if the user no longer has finger(s) down
    if(lastTouchCount == 0 && draggedGrocery != null) {
    	StopDragging();
    }
  }
  
  private void MultitouchUpdateLoop() {
    for(int i = 0; i < Input.touches.Length; i++)
    {
      touch = Input.GetTouch(i);

      if(touch.phase == TouchPhase.Began)
      {
        // A new touch picks a grocery while dragging is allowed. Otherwise, for example while a
        // grocery is already held, it becomes the rotate finger if that role is free.
        if(CanDrag()) {
          if(SelectNearestGrocery(touch.position, out raycastHit))
          {
            // Only this finger's later phases move or release the grocery. The coroutine follows
            // it through lastTouchPosition.
            moveTouchId = touch.fingerId;
            lastTouchPosition = touch.position;
            StartDragging(raycastHit);
            StartCoroutine("DragGrocery", raycastHit.distance);
          }
        }
        else {
          if(rotateTouchId == -1)
          {
            rotateTouchId = touch.fingerId;
            rotateTouchInitialPosition = touch.position;
            rotateTouchIsTap = true;
            // Tap time starts at zero and adds up the finger's deltaTime while it stays down.
            rotateTouchTime = 0.0f;
          }
        }
      }
      else if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
      {
        if(touch.fingerId == moveTouchId)
        {
          lastTouchPosition = touch.position;
        }
        else if(touch.fingerId == rotateTouchId)
        {

          //used AngleSigned with (camera.forward ie direction of A x direction of B) and (.transform.forward ie the dotproduct)
          if(draggedGrocery != null)
          {
            // The start and current finger points are both taken relative to the collider centre,
            // flattened to z = 0 and normalised, so only their direction counts.
            Vector3 originalVector = Camera.main.ScreenToWorldPoint(rotateTouchInitialPosition) - draggedGrocery.GetColliderBounds().center;
            Vector3 deltaVector = Camera.main.ScreenToWorldPoint(touch.position) - draggedGrocery.GetColliderBounds().center;
            originalVector.z = 0;
            deltaVector.z = 0;
            originalVector.Normalize();
            deltaVector.Normalize();

            float angle = Vector3.Angle(originalVector, deltaVector);
            // With rotateAngle 20, a 25-degree swing fires one step. The sign of the cross product
            // along Vector3.back picks clockwise or counterclockwise.
            if(angle > rotateAngle)
            {
              Vector3 cross = Vector3.Cross(originalVector, deltaVector);
              float dot = Vector3.Dot(cross, Vector3.back); //local forward transform?  
              if(dot > 0)
              {
                  RotateGrocery(true);
              }
              else
              {
                  RotateGrocery(false);
              }
              // Resetting the reference point means each further swing of rotateAngle fires one
              // more step.
              rotateTouchInitialPosition = touch.position;
            }
          }
          rotateTouchTime += touch.deltaTime;
          if(rotateTouchTime > tapTimeout)
          {
            rotateTouchIsTap = false;
          }
        }
      }
      else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
      {
        if(touch.fingerId == moveTouchId)
        {
          StopDragging();
        }
        else if(touch.fingerId == rotateTouchId)
        {
          // A release before tapTimeout counts as a tap and rotates clockwise once, on top of any
          // rotations the swing already made.
          if(rotateTouchIsTap)
          {
            RotateGrocery(true);
          }
          rotateTouchId = -1;
        }
      }
    }
  }
  
  private void NonMultitouchUpdateLoop() {
	    for(int i = 0; i < Input.touches.Length; i++)
	    {
	      touch = Input.GetTouch(i);
	
	      if(touch.phase == TouchPhase.Began)
	      {
	        // Only a finger that lands when no finger was down last frame can start a drag.
	        if(lastTouchCount == 0 && CanDrag()) {
	          if(SelectNearestGrocery(touch.position, out raycastHit))
	          {
	            lastTouchPosition = touch.position;
	            StartDragging(raycastHit);
	            StartCoroutine("DragGrocery", raycastHit.distance);
	          }
	        }
	      }
	      else if(touch.phase == TouchPhase.Moved)
	      {
	        // Movement is followed only while exactly one finger is down, so a second finger
	        // freezes the target.
	        if(Input.touchCount == 1)
	        {
	          lastTouchPosition = touch.position;
	        }
	      }
	      else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
	      {
	        // A finger ending while several were down counts as a rotate tap. The decrement means
	        // that if two fingers end in the same frame, the second one drops the grocery: the
	        // count goes 2 to 1, and the next release then calls StopDragging.
	        if(lastTouchCount > 1) {
	          RotateGrocery(true);
	          lastTouchCount--;
	        }
	        else {
	          StopDragging();
	        }
	      }
	    }
  }
  
  private bool SelectNearestGrocery(Vector3 hitPosition, out RaycastHit hitInfo)
  {
    // A direct hit along the ray, within 100 units, wins outright.
    if(Physics.Raycast(Camera.main.ScreenPointToRay(hitPosition), out hitInfo, 100.0f, selectMask)) {
      return true;
    }
    else {
      RaycastHit[] sphereHit = Physics.SphereCastAll(Camera.main.ScreenPointToRay(hitPosition), selectionRadius, 100.0f, selectMask);
      // Only when the ray misses is a sphere of selectionRadius swept along it; a single hit is
      // taken as it is.
      if(sphereHit.Length == 1) {
        hitInfo = sphereHit[0];
        return true;
      } else if(sphereHit.Length > 1) {
        // The touch is taken to the world, as the drag does, so it compares with the items' world
        // positions.
        hitPosition = Camera.main.ScreenToWorldPoint(hitPosition);
        hitPosition.z = 0;
        // With several hits, picks the collider whose transform lies closest to the touch point at
        // z = 0, comparing squared distances.
        float minDistSq = (hitPosition-sphereHit[0].collider.transform.position).sqrMagnitude;
        int minIndex = 0;
        for(int i = 1; i < sphereHit.Length; i++) {
          float tempDistSq = (hitPosition-sphereHit[i].collider.transform.position).sqrMagnitude;
          if(tempDistSq < minDistSq) {
            minDistSq = tempDistSq;
            minIndex = i;
          }
        }
        hitInfo = sphereHit[minIndex];
        return true;
      }
    }
    // Reached when neither cast hits anything.
    return false;
  }

  private bool CanDrag()
  {
    if(Managers.Game.gamePaused) {
      return false;
    }
    if(Managers.Game.gameState != GameState.GAMEPLAY) {
      return false;
    }
    // While a shift exists, drags are allowed only in PLACEMENT; when there is no shift this check
    // is skipped.
    if(Managers.Game.currentShift != null && 
       Managers.Game.currentShift.gameplayState != GameplayState.PLACEMENT) {
      return false;
    }
    if(draggedGrocery != null || moveTouchId != -1) {
      return false;
    }
    return true;
  }

  private void StartDragging(RaycastHit hitInfo)
  {
    // Walks up from the hit transform to the first ancestor that has a BAG_Grocery, so child
    // colliders select their grocery.
    Transform hitTransform = hitInfo.transform;
    
    //Begin/rescursive BAG_Grocery search:
    while(hitTransform != null
      && draggedGrocery == null)
    {
      draggedGrocery = hitTransform.GetComponent<BAG_Grocery>();
      hitTransform = hitTransform.parent;
    }
    //End search
    
    if(draggedGrocery != null)
    {
      draggedGrocery.GotoState(GroceryState.DRAGGED);
      
      // For a grocery not yet bagged, records its conveyor position, orientation and bounds.
      // PutBackOnConveyor and the screen-edge clamp in UpdateSafePosition use these later.
      if(!draggedGrocery.isBagged) {
        dropOnConveyor = true;
        draggedGrocery.conveyorPosition = draggedGrocery.transform.position;
        draggedGrocery.conveyorOrientation = draggedGrocery.groceryData.orientation;
        draggedGrocery.conveyorBounds = draggedGrocery.GetColliderBounds();
      }

      Vector3 tempPosition = draggedGrocery.transform.position;
      tempPosition.z = 0;
      draggedGrocery.transform.position = tempPosition;
      // The first safe target is the flattened position minus centerToTransform.
      safePosition = draggedGrocery.transform.position - draggedGrocery.centerToTransform;
      
      Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Obj_Gameplay_Drop_01"));
    }
  }

  private System.Collections.IEnumerator DragGrocery(float hitDistance)
  {
    while(IsDraggingGrocery())
    {
      Vector3 inputVector = lastTouchPosition;
      // In editor and desktop players the mouse position replaces the stored touch position.
      if(Application.platform == RuntimePlatform.OSXEditor ||
         Application.platform == RuntimePlatform.WindowsEditor ||
         Application.platform == RuntimePlatform.WindowsPlayer ||
         Application.platform == RuntimePlatform.OSXPlayer) {
        inputVector = Input.mousePosition;
      }
				
      touchPos = Camera.main.ScreenToWorldPoint(inputVector);
      touchPos.z = 0;

      // Order matters: first the safe target, then a step toward it, then the actual move.
      UpdateSafePosition();
      UpdateStepPosition();
      UpdateDraggedPosition();

      // The marker follows the collider centre 3 units toward the camera and hides after
      // noRotationTimer runs out, which is 1 second as set by RotateGrocery.
      if(noRotationGO.active) {
        noRotationGO.transform.position = draggedGrocery.GetColliderBounds().center + Vector3.back*3.0f;
        noRotationTimer -= Time.deltaTime;
        if(noRotationTimer <= 0.0f) {
          noRotationGO.active = false;
        }
      }

      yield return null;
    }
  }

  private void UpdateSafePosition()
  {
    Vector3 potentialGridPosition = safePosition;
    // Starts from the current safe position and asks the grid for the nearest valid cell for this
    // shape and orientation, near the touch offset by centerToTransform.
    bool success = Managers.Game.currentShift.grid.GetNearestValidGridPosition(touchPos+
      draggedGrocery.centerToTransform, draggedGrocery, 
      draggedGrocery.groceryData.orientation, ref potentialGridPosition);

    float yThreshold = Managers.Game.currentShift.conveyor.transform.position.y + 1;
    
    // An unbagged grocery targets a conveyor slot when the finger is more than 1 unit above the
    // conveyor or no cell fits. A bagged grocery never returns to the conveyor; when no cell fits
    // it keeps its last safe position.
    if((touchPos.y > yThreshold || !success) && !draggedGrocery.isBagged)
    {
        safePosition = Managers.Game.currentShift.conveyor.CalculateYZPlacement(draggedGrocery);
        safePosition.x = Managers.Game.currentShift.conveyor.CalculateXPlacement(draggedGrocery, touchPos);
        
        safePosition.x += draggedGrocery.centerToTransform.x;
        // Uses the recorded conveyor half-width to keep the grocery between the camera's left and
        // right screen edges.
        safePosition.x = Mathf.Clamp(safePosition.x, Camera.main.ViewportToWorldPoint(Vector3.zero).x + draggedGrocery.conveyorBounds.extents.x, Camera.main.ViewportToWorldPoint(Vector3.one).x - draggedGrocery.conveyorBounds.extents.x);
        dropOnConveyor = true;
    }
    else
    {
      if(success) {
        safePosition = potentialGridPosition;
        Managers.Game.currentShift.grid.SnapPositionToGrid(safePosition, true, true);
        dropOnConveyor = false;
      }
    }
  }

  private void UpdateStepPosition()
  {
    // Speed grows with squared distance, at 3 × d² + 10 units per second. For example, 2 units
    // away gives 22 units per second, about 0.37 units per frame at 60 fps.
    Vector3 pos = Vector3.MoveTowards(draggedGrocery.transform.position,
                                              safePosition,
                                              ((draggedGrocery.transform.position-safePosition).sqrMagnitude*300/100f+10)*Time.deltaTime);
    Vector3 tempStepPosition = draggedGrocery.transform.position;

    // If the step point is not free in the grid, the grocery jumps straight to the safe target.
    if(Managers.Game.currentShift.grid.IsPositionFree(pos, draggedGrocery))
    {
      tempStepPosition = pos;
    }
    else
    {
      tempStepPosition = safePosition;
    }

    stepPosition = tempStepPosition;
    stepPosition.z = 0;
  }

  private void UpdateDraggedPosition()
  {
    draggedGrocery.transform.position = stepPosition;
  }

  public void StopDragging()
  {
    // Both finger roles are cleared even when nothing is held, so the next touch starts fresh.
    moveTouchId = -1;
    rotateTouchId = -1;
    if(noRotationGO.active) {
      noRotationGO.active = false;
    }
    if(IsDraggingGrocery()) {
      // Stopped by the same string name that StartCoroutine used.
      StopCoroutine("DragGrocery");
      if(dropOnConveyor)
      {
        PutBackOnConveyor();
      }
      else
      {
        DropGroceryInBag();
      }
      draggedGrocery = null;
      
      Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Obj_Gameplay_Drop_03"));
    }
  }

  private void DropGroceryInBag()
  {
    draggedGrocery.transform.position = safePosition;

    // Only the first drop into the bag fires the added event, takes the grocery off the conveyor
    // and marks it bagged. Later drops just place it.
    if(!draggedGrocery.isBagged) {
      Managers.Events.FireEvent(new EventGroceryAdded(draggedGrocery.groceryData));
      Managers.Game.currentShift.conveyor.RemoveGrocery(draggedGrocery);
      draggedGrocery.isBagged = true;
    }
    draggedGrocery.GotoState(GroceryState.RELEASED);
  }

  private void PutBackOnConveyor()
  {
      // Keeps the recorded conveyor y, takes x from the conveyor for the last touch, forces z to 4
      // and restores the orientation the grocery had when the drag began.
      draggedGrocery.conveyorPosition.x = Managers.Game.currentShift.conveyor.CalculateXPlacement(draggedGrocery, touchPos);
      draggedGrocery.conveyorPosition.z = 4.0f;
      draggedGrocery.transform.position = draggedGrocery.conveyorPosition;
      draggedGrocery.SetOrientation(draggedGrocery.conveyorOrientation);
      draggedGrocery.GotoState(GroceryState.ONCONVEYOR);
  }

  public bool IsDraggingGrocery()
  {
    return draggedGrocery != null;
  }

  public void RotateGrocery(bool clockwise)
  {
    if(draggedGrocery == null) {
      return;
    }
    noRotationGO.active = false;
    Orientation originalOrientation = draggedGrocery.groceryData.orientation;
    bool dontRotate = false;
    // Keeps turning in the chosen direction until a turn is accepted. Coming back to the starting
    // orientation means none fitted, so the marker shows for 1 second.
    while(!dontRotate)
    {
      Bounds originalBounds = draggedGrocery.GetColliderBounds();

      if(clockwise) {
        draggedGrocery.RotateClockwise();
      }
      else {
        draggedGrocery.RotateCounterclockwise();
      }

      if(draggedGrocery.groceryData.orientation == originalOrientation) {
        noRotationTimer = 1.0f;
        noRotationGO.active = true;
        return;
      }

      // On the conveyor path the first new orientation is accepted without checking the grid.
      if(dropOnConveyor) {
        dontRotate = true;
        break;
      }

      Vector3 grid = Vector3.zero;
      // Otherwise a turn is kept only if a valid cell exists whose centre lies within
      // rotateDistanceThreshold of the touch or of the old centre (threshold 2 compares squared
      // distances with 4). If no cell is found, or the cell is too far, the position is restored
      // and the next orientation is tried.
      if(Managers.Game.currentShift.grid.GetNearestValidGridPosition(touchPos+
        draggedGrocery.centerToTransform, draggedGrocery, 
        draggedGrocery.groceryData.orientation, ref grid))
      {
        Vector3 originalPosition = draggedGrocery.transform.position;
        draggedGrocery.transform.position = grid;
        Bounds bounds = draggedGrocery.GetColliderBounds();

        if((bounds.center - touchPos).sqrMagnitude < (rotateDistanceThreshold*rotateDistanceThreshold))
        {
          dontRotate = true;
        }
        else if((bounds.center - originalBounds.center).sqrMagnitude < (rotateDistanceThreshold*rotateDistanceThreshold))
		{
          dontRotate = true;
        }
        else
        {
          draggedGrocery.transform.position = originalPosition;
        }
      }
    }

    if(dontRotate)
    {
    	// The sound plays only for an accepted rotation.
    	Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset(
    		"BAG_SFX_Obj_Gameplay_Rotate_01"));
    }
  }
}
