/*
 * Drives a grocery's face and body reactions. A caller asks for a reaction type, and
 * GetAnimSequence maps it to a configured sequence. Face requests join faceSequences, while body
 * requests blend a clip on the Animation component and join bodySequences. Each frame, Update
 * takes the active face sequence with the highest facePriority and shifts the eye and mouth UVs of
 * the face mesh to that face state's offsets, or to the default face when none is active. A
 * non-looping sequence is removed after its duration or clip length by a delayed stop coroutine.
 * Face_Init runs in Start, after every Awake, and reads the grocery type from BAG_Grocery to
 * choose vertex ranges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One reaction entry set up in the Inspector. BAG_GroceryAnim.Awake fills the hidden facePriority,
/// reactionType and canBeInterrupted from the field that holds the sequence. groceryType lets a
/// look list hold one variant per grocery being reacted to.
/// </summary>
[System.Serializable]
public class GroceryAnimSequence {
    [HideInInspector]
    public int facePriority;
    [HideInInspector]
    public ReactionType reactionType;
    public GroceryType groceryType;
    public string faceName;
    public AnimationClip animClip;
	public bool loop;
    /// <summary>
    /// A positive duration sets when a non-looping face sequence is removed. The default of -1
    /// falls back to the clip length.
    /// </summary>
    public float duration = -1;
    [HideInInspector]
    public bool canBeInterrupted = true;
}

/// <summary>
/// Variant with an extra name, used for the otherAnims array.
/// </summary>
[System.Serializable]
public class GroceryAnimSequenceGeneral : GroceryAnimSequence {
    public string animName;
}

#region FaceVertexOffset
public class BAG_GroceryAnim : MonoBehaviour {
	
	/// <summary>
	/// A run of consecutive vertices in the combined face mesh: start is the first vertex index and
	/// count is how many vertices have their UVs moved together.
	/// </summary>
	public struct FaceVertexOffset {
		public int start;
		public int count;
		public FaceVertexOffset(int pStart, int pCount) {
			start = pStart;
			count = pCount;
		}
	}
    
	/// <summary>
	/// Eye vertex run per grocery type, indexed by the int value of groceryData.groceryType. Entry
	/// 0 is a default struct with count 0, so that type gets no eye vertices. A type value past the
	/// last entry throws when Face_Init indexes the table.
	/// </summary>
	static readonly FaceVertexOffset[] FACE_EYES_VERTEX_COUNT =
	{ 
		new FaceVertexOffset(), //Empty 0		
		new FaceVertexOffset(0, 6), //Potato 1
		new FaceVertexOffset(0, 8), //Apple 2
		new FaceVertexOffset(6, 6), //Orange 3						
		new FaceVertexOffset(0, 6), //Lemon 4
		new FaceVertexOffset(0, 8), //GreenPepper 5
		new FaceVertexOffset(0, 21), //Watermelon 6
		new FaceVertexOffset(15, 21), //Milk 7
		new FaceVertexOffset(0, 6), //Eggs 8
		new FaceVertexOffset(0, 8), //Speghetti 9
	};
	
	/// <summary>
	/// Mouth vertex run per grocery type, indexed the same way. For a given type the mouth run may
	/// come before or after the eye run in the mesh.
	/// </summary>
	static readonly FaceVertexOffset[] FACE_MOUTH_VERTEX_COUNT =
	{ 
		new FaceVertexOffset(), //Empty 0		
		new FaceVertexOffset(6, 6), //Potato 1
		new FaceVertexOffset(8, 4), //Apple 2
		new FaceVertexOffset(0, 6), //Orange 3						
		new FaceVertexOffset(6, 6), //Lemon 4
		new FaceVertexOffset(8, 6), //GreenPepper 5
		new FaceVertexOffset(21, 10), //Watermelon 6
		new FaceVertexOffset(0, 15), //Milk 7
		new FaceVertexOffset(6, 6), //Eggs 8
		new FaceVertexOffset(8, 8), //Speghetti 9
	};
	#endregion

	public GameObject faceObj;
	/// <summary>
	/// Face state shown when no face sequence is active. If no FaceState has this name, the eyes
	/// and mouth go back to zero offset.
	/// </summary>
	public string defaultFaceName = null;
	/// <summary>
	/// Named eye and mouth UV offsets, looked up by a sequence's faceName.
	/// </summary>
	public FaceState[] faceStates;
	
	public GroceryAnimSequence idleAnim;
	/// <summary>
	/// Look reactions are arrays so that each can hold one variant per grocery type;
	/// GetSequenceFromList picks among them.
	/// </summary>
	public GroceryAnimSequence[] lookLeftAnim;
	public GroceryAnimSequence[] lookRightAnim;
	public GroceryAnimSequence[] lookUpAnim;
	public GroceryAnimSequence[] lookDownAnim;
	public GroceryAnimSequence fallImpactAnim;
	public GroceryAnimSequence nervousAnim;
	public GroceryAnimSequence dizzyAnim;
	
	public GroceryAnimSequenceGeneral[] otherAnims;

	// Caching
	private Animation anim;
	private Renderer faceRenderer;
	/// <summary>
	/// Active face sequences. Only the one with the highest facePriority is shown.
	/// </summary>
	private List<GroceryAnimSequence> faceSequences;
	/// <summary>
	/// Sequences whose clip is blended on anim. The list lets a stop find the right clip and keeps
	/// the same sequence from being added twice.
	/// </summary>
	private List<GroceryAnimSequence> bodySequences;
	private Mesh faceMesh;
	/// <summary>
	/// Base UVs copied right after the mesh is combined. Offsets are always added to these values,
	/// so they never build up from frame to frame.
	/// </summary>
	private Vector2[] faceUV;
	/// <summary>
	/// Scratch buffer reused every frame, so Face_SetOffsets allocates no new array.
	/// </summary>
	private Vector2[] faceUVTemp;
	private Vector2[] faceEyesUVDefault;
	private int[] faceEyesIndex;
	private Vector2[] faceMouthUVDefault;
	private int[] faceMouthIndex;

    private void Awake() {
		
		// Component caching
		anim = GetComponentInChildren<Animation>();
		
		if (anim == null) {
				Debug.LogError(name + " has a BAG_GroceryAnim component, but no Animation component!");
		}
		if (faceObj != null) {
			faceRenderer = faceObj.GetComponent<Renderer>();
		}
		
		//Set reaction types for each animation
		//Idle
		idleAnim.reactionType = ReactionType.Idle;
		// These priorities decide which face wins in Update when several are active: idle 0, left
		// and right looks 1, up and down looks 2, nervous 5, fall impact 10, dizzy 20.
		idleAnim.facePriority = 0;
		
		//Look Left
		for(int i = 0; i < lookLeftAnim.Length; i++)
		{
			lookLeftAnim[i].reactionType = ReactionType.LookLeft;
			lookLeftAnim[i].facePriority = 1;
		}
		
		//Look Right
		for(int i = 0; i < lookRightAnim.Length; i++)
		{
			lookRightAnim[i].reactionType = ReactionType.LookRight;
			lookRightAnim[i].facePriority = 1;
		}
		
		//Look Down
		for(int i = 0; i < lookDownAnim.Length; i++)
		{
			lookDownAnim[i].reactionType = ReactionType.LookDown;
			lookDownAnim[i].facePriority = 2; //Priority above looks, below Dazed
		}
		
		//Look Up
		for(int i = 0; i < lookUpAnim.Length; i++)
		{
			lookUpAnim[i].reactionType = ReactionType.LookUp;
			lookUpAnim[i].facePriority = 2; //Priority above looks, below Dazed
			lookUpAnim[i].canBeInterrupted = false;
		}
		
		//Impact
		fallImpactAnim.reactionType = ReactionType.FallImpact;
		fallImpactAnim.facePriority = 10;
		fallImpactAnim.canBeInterrupted = false;
		
		//Nervous
		nervousAnim.reactionType = ReactionType.Nervous;
		nervousAnim.facePriority = 5;
		nervousAnim.canBeInterrupted = false;
		
		//Dizzy
		dizzyAnim.reactionType = ReactionType.Dizzy;
		dizzyAnim.facePriority = 20; //Overrides other face anims
		dizzyAnim.canBeInterrupted = false;
		
		faceSequences = new List<GroceryAnimSequence>();
		bodySequences = new List<GroceryAnimSequence>();
		
	}
	
	//Start after groceries have set engine up
    private void Start() {
		Face_Init();
		
	}
	
	// The combined face mesh is this grocery's own, so it goes with it
	private void OnDestroy() {
		if(faceMesh != null) {
			Destroy(faceMesh);
		}
	}
	
	// Update face from animation clips
    private void Update() {
		//Get face sequence with highest priority
		if(faceSequences.Count > 0) {
			// Only a strictly higher priority replaces the current pick, so on a tie the sequence
			// added first stays shown. For example, two sequences of priority 2 leave the earlier
			// one on screen.
			GroceryAnimSequence targetAnimSeq = faceSequences[0];
			for(int i = 1; i < faceSequences.Count; i++) {
				if(faceSequences[i].facePriority > targetAnimSeq.facePriority) {
					targetAnimSeq = faceSequences[i];
				}
			}
			// This runs every frame even when the face is unchanged, so the mesh UVs are rewritten
			// each time.
			Face_Set(targetAnimSeq.faceName);
		} else {
			Face_Set(defaultFaceName);
		}
	}
	
	
	//Play simultaneous face/body animations
	public void PlayFaceBodyAnim(ReactionType reaction) {
		PlayFaceBodyAnim(reaction, GroceryType.NONE);
	}
	
	/// <summary>
	/// Both halves use the same sequence, so its faceName and animClip start together. The face
	/// half always gets a timed stop when it has a duration or clip.
	/// </summary>
	public void PlayFaceBodyAnim(ReactionType reaction, GroceryType reactTo) {
		GroceryAnimSequence animSeq = GetAnimSequence(reaction, reactTo);
		PlayFaceAnim(animSeq, false);
		PlayBodyAnim(animSeq);
	}
	
	
	//Play a face animation
	public void PlayFaceAnim(ReactionType reaction) {
		PlayFaceAnim(reaction, GroceryType.NONE);
	}
	
	public void PlayFaceAnim(ReactionType reaction, GroceryType reactTo) {
		GroceryAnimSequence animSeq = GetAnimSequence(reaction, reactTo);
		PlayFaceAnim(animSeq, false);
	}
	
	/// <summary>
	/// With explicitStop true no timed stop is scheduled, so the face stays until StopFaceAnim is
	/// called with the same reaction.
	/// </summary>
	public void PlayFaceAnim(ReactionType reaction, bool explicitStop) {
		GroceryAnimSequence animSeq = GetAnimSequence(reaction, GroceryType.NONE);
		PlayFaceAnim(animSeq, explicitStop);
	}
	
	private void PlayFaceAnim(GroceryAnimSequence animSequence, bool explicitStop) {
		// A sequence already in the list is ignored, so repeated calls, such as BAG_Grocery asking
		// for Dizzy every frame, neither stack nor start more timers.
		if(animSequence != null && !faceSequences.Contains(animSequence)) {
			faceSequences.Add(animSequence);
			if(!animSequence.loop) {
				//Duration nonsense -.-
				if(animSequence.duration > 0 && !explicitStop) {
					StartCoroutine(StopFaceAnimDelay(animSequence.reactionType, animSequence.duration));
				}
				else if(animSequence.animClip != null && !explicitStop) {
					StartCoroutine(StopFaceAnimDelay(animSequence.reactionType, animSequence.animClip.length));
				}
				//Else wait for an explicit stop
			}
		}
	}
	
	//Delay command
	private IEnumerator StopFaceAnimDelay(ReactionType reaction, float delay) {
		yield return new WaitForSeconds(delay);
		StopFaceAnim(reaction);
	}
	
	//Stop a face anim currently playing
	public void StopFaceAnim(ReactionType reaction) {
		// Stops by reaction type rather than by sequence, removing the first playing face sequence
		// of that type.
		GroceryAnimSequence seq = GetPlayingAnim(faceSequences, reaction);
		if(seq != null) {
			faceSequences.Remove(seq);
		}
	}
	
	//Stop All Single
	public void StopAllFaceAnim() {
		faceSequences.Clear();
	}
	
	
	//Play body animation
	public void PlayBodyAnim(ReactionType reaction) {
		PlayBodyAnim(reaction, GroceryType.NONE);
	}
	
	public void PlayBodyAnim(ReactionType reaction, GroceryType reactTo) {
		GroceryAnimSequence animSeq = GetAnimSequence(reaction, reactTo);
		PlayBodyAnim(animSeq);
	}
	
	private void PlayBodyAnim(GroceryAnimSequence animSequence) {
		// A sequence without a clip is skipped entirely, so a face-only sequence passed in by
		// PlayFaceBodyAnim gives no body motion.
		if(animSequence != null && animSequence.animClip != null && !bodySequences.Contains(animSequence)) {
			//Register the clip under its own name, this assumes there's only 1 animClip per GroceryAnimSequence
			anim.AddClip(animSequence.animClip, animSequence.animClip.ToString());
			if(animSequence.loop) {
				animSequence.animClip.wrapMode = WrapMode.Loop;
			} else {
				// ClampForever holds the last frame until StopBodyAnimDelay stops the clip once
				// its length has passed.
				animSequence.animClip.wrapMode = WrapMode.ClampForever;
				StartCoroutine(StopBodyAnimDelay(animSequence.reactionType, animSequence.animClip.length));
			}
			// Blend mixes this clip with whatever the Animation is already playing instead of
			// replacing it.
			anim.Blend(animSequence.animClip.ToString());
			bodySequences.Add(animSequence); //Don't add unless the animClip is valid, etc.
		}
	}
	
	//Delay command
	private IEnumerator StopBodyAnimDelay(ReactionType reaction, float delay) {
		yield return new WaitForSeconds(delay);
		StopBodyAnim(reaction);
	}
	
	//Stop a body anim currently playing
	public void StopBodyAnim(ReactionType reaction) {
		GroceryAnimSequence seq = GetPlayingAnim(bodySequences, reaction);
		if(seq != null) {
			anim.Stop(seq.animClip.ToString());
			// Stopping does not rewind the pose, so frame 0 of the clip is sampled to restore it.
			anim.gameObject.SampleAnimation(seq.animClip, 0.0f); //Back to idle position
			bodySequences.Remove(seq);
		}
	}
	
	
	private GroceryAnimSequence GetAnimSequence(ReactionType reaction, GroceryType reactTo) {
		switch(reaction) {
			case ReactionType.Idle:
				// A single-sequence reaction returns null when its field is unassigned, and
				// unlisted reaction types return null too. Every Play path ignores a null
				// sequence.
				if(idleAnim != null) {
					return idleAnim;
				}
			break;
			case ReactionType.LookLeft:
				return GetSequenceFromList(lookLeftAnim, reactTo);
			case ReactionType.LookRight:
				return GetSequenceFromList(lookRightAnim, reactTo);
			case ReactionType.LookUp:
				return GetSequenceFromList(lookUpAnim, reactTo);
			case ReactionType.LookDown:
				return GetSequenceFromList(lookDownAnim, reactTo);
			case ReactionType.FallImpact:
				if(fallImpactAnim != null) {
					return fallImpactAnim;
				}
			break;
			case ReactionType.Nervous:
				if(nervousAnim != null) {
					return nervousAnim;
				}
			break;
			case ReactionType.Dizzy:
				if(dizzyAnim != null) {
					return dizzyAnim;
				}
			break;
			default:
				//Played by other calls
			break;
		}
		return null;
	}
	
	//Search sequence list for grocery type currently using
	private GroceryAnimSequence GetSequenceFromList(GroceryAnimSequence[] list, GroceryType reactTo) {
		// The first entry is the fallback, and because the whole list is scanned, the last entry
		// whose groceryType matches wins. For reactTo NONE, entries [Apple, NONE] give the second
		// and [Apple, Milk] give the first.
		if(list.Length > 0) {
			GroceryAnimSequence target = list[0]; //Defaults to first if none chosen
			for(int i = 0; i < list.Length; i++) {
				if(list[i].groceryType == reactTo) {
					target = list[i];
				}
			}
			return target;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first match in list order, or null when that reaction isn't playing.
	/// </summary>
	private GroceryAnimSequence GetPlayingAnim(List<GroceryAnimSequence> animList, ReactionType reaction) {
		for(int i = 0; i < animList.Count; i++) {
			if(animList[i].reactionType == reaction) {
				return animList[i];
			}
		}
		return null;
	}
	
	
	#region Internal Face Functions
	
	private void Face_Set(string faceName) {
		int targetID = -1;
		// The last state with a matching name wins. A null or unknown name leaves targetID at -1.
		for(int i = 0; i < faceStates.Length; i++) {
			if(faceStates[i].name == faceName) {
				targetID = i;
			}
		}
		
		//Found valid state
		if(targetID != -1) {
			//Get face state
			FaceState state = faceStates[targetID];
			
			//Set offsets
			if(faceRenderer != null) {
				Face_SetOffsets(state.eyeOffset, state.mouthOffset);
			}
		} else {
			//No face state, immediate reset
			if(faceRenderer != null) {
				Face_SetOffsets(Vector2.zero, Vector2.zero);
			}
		}
	}
		
	private void Face_SetOffsets(Vector2 eyeOffset, Vector2 mouthOffset) {
		// Starting from the mesh's current UVs leaves every vertex outside the eye and mouth runs
		// unchanged.
		faceMesh.uv.CopyTo(faceUVTemp, 0);
		for(int i = 0; i < faceEyesIndex.Length; i++) {
			// The offset is added to the base UV. For example, base (0.25, 0.5) with eyeOffset
			// (0.125, 0) gives (0.375, 0.5).
			faceUVTemp[faceEyesIndex[i]].x = faceUV[faceEyesIndex[i]].x + eyeOffset.x;
			faceUVTemp[faceEyesIndex[i]].y = faceUV[faceEyesIndex[i]].y + eyeOffset.y;
		}
		for(int i = 0; i < faceMouthIndex.Length; i++) {
			faceUVTemp[faceMouthIndex[i]].x = faceUV[faceMouthIndex[i]].x + mouthOffset.x;
			faceUVTemp[faceMouthIndex[i]].y = faceUV[faceMouthIndex[i]].y + mouthOffset.y;
		}
		// Assigning the whole array is what pushes the new UVs into the mesh, since faceMesh.uv
		// hands back a copy.
		faceMesh.uv = faceUVTemp;
	}
			
	private void Face_Init() {
		BAG_Grocery grocery = GetComponent<BAG_Grocery>();
		if(faceObj != null){
			//Process Mesh into SM (single mesh) object
			SkinnedMeshRenderer skinrenderer = faceObj.GetComponent<SkinnedMeshRenderer>();
			
			List<CombineInstance> combine = new List<CombineInstance>();
			
			// Each submesh of the shared face mesh becomes one combine entry. Merging them yields
			// a single submesh, with no transform matrices applied.
			for(int i = 0; i < skinrenderer.sharedMesh.subMeshCount; i++) {
				CombineInstance ci = new CombineInstance();
				ci.mesh = skinrenderer.sharedMesh;
				ci.subMeshIndex = i;
				combine.Add(ci);
			}
			
			// A new mesh replaces the shared one, so UV edits touch only this grocery's face and
			// not other objects using the same asset. OnDestroy frees it.
			skinrenderer.sharedMesh = new Mesh();		
			skinrenderer.sharedMesh.CombineMeshes(combine.ToArray(), true, false);
			
			faceMesh = skinrenderer.sharedMesh;
			
			faceUV = new Vector2[faceMesh.uv.Length];
			faceUVTemp = new Vector2[faceMesh.uv.Length];
			
			faceMesh.uv.CopyTo(faceUV, 0);
			
			//Eyes
			FaceVertexOffset vertexCount = FACE_EYES_VERTEX_COUNT[(int)grocery.groceryData.groceryType];
			faceEyesIndex = new int[vertexCount.count];
			faceEyesUVDefault = new Vector2[vertexCount.count];
			for(int i = 0; i < vertexCount.count; i++) {
				faceEyesIndex[i] = vertexCount.start+i;
				faceEyesUVDefault[i] = faceMesh.uv[vertexCount.start+i];
			}
			
			//Mouth
			vertexCount = FACE_MOUTH_VERTEX_COUNT[(int)grocery.groceryData.groceryType];
			faceMouthIndex = new int[vertexCount.count];
			faceMouthUVDefault = new Vector2[vertexCount.count];
			for(int i = 0; i < vertexCount.count; i++) {
				faceMouthIndex[i] = vertexCount.start+i;
				faceMouthUVDefault[i] = faceMesh.uv[vertexCount.start+i];
			}
		
		} else {
			Debug.LogError(this.name+":Face Object Not Defined");
		}
	}
	
	/// <summary>
	/// Logs every base UV on its own line, then logs them all again as one block of {x, y} pairs.
	/// </summary>
	private void Face_Trace() {
		string traceStr = string.Empty;
		for(int i = 0; i < faceUV.Length; i++) {
			Util.Log(i + " : " + faceUV[i]);
			traceStr += "{"+faceUV[i].x+ ", "+faceUV[i].y+"}\n";
		}
		Util.Log(traceStr);
	}
	#endregion
}
