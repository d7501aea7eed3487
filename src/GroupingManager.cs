using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds groups of matching groceries that touch each other in a bag and fires each group's bonus.
/// Groupings are only checked while enabled.
/// </summary>
public class GroupingManager : MonoBehaviour 
{

	#region Public Variables

	public Group[] groups;

	#endregion
	
	#region Private Variables

	/// <summary>
	/// Delay for the first trigger in a frame. Each later trigger in the same frame waits 1 second
	/// more, so bonuses play one after another: 0.5, 1.5, 2.5 seconds.
	/// </summary>
	private const float TRIGGER_DELAY_INIT = 0.5f;
	private const float TRIGGER_DELAY_INTERVAL = 1.0f;

	private bool groupingsEnabled = true;
	private float triggerDelay = TRIGGER_DELAY_INIT;
	#endregion
	
	#region MonoBehavior Methods

	private void OnEnable ()
	{
		ResetAll();
		
		Managers.Events.AddListener(OnBagFinished, EventKind.EventBagFinished);
	}

	private void OnDisable ()
	{
		Managers.Events.RemoveListener(OnBagFinished, EventKind.EventBagFinished);
	}

	private void LateUpdate ()
	{
		// Runs after every Update, so the delay chain starts again each frame.
		triggerDelay = TRIGGER_DELAY_INIT;
	}

	#endregion
	
	#region Event Handlers

	public void OnBagFinished(EventBase evtBase)
	{
		ResetBagTriggerCounts(); 
	}

	#endregion

	#region Public Methods

	public void SetGroupingsEnabled (bool isEnabled)
	{
		groupingsEnabled = isEnabled;
	}

	public void ResetAll ()
	{
		for (int i = 0; i < groups.Length; ++i)
		{
			groups[i].ResetAll();
		}
	}

	public void ResetBagTriggerCounts ()
	{
		for (int i = 0; i < groups.Length; ++i)
		{
			groups[i].ResetBagTriggerCount();
		}
	}

	public void CheckGroupings( Dictionary<BAG_Grocery, List<BAG_Grocery>> edgeList )
	{
		if (groupingsEnabled == false)
		{
			return;
		}
		
		// Go through each of the defined groups
		// and attempt to find a grouping. 
		for (int i = 0; i < groups.Length; ++i)
		{
			// The search stops after the first match, so each group can fire at most once per
			// call.
			List<List<BAG_Grocery>> bagGroceriesFound = FindGrouping (edgeList, groups[i]);				
			
			for (int j = 0; j < bagGroceriesFound.Count; ++j)
			{
				// Outside placement and bag check, the groceries are marked as used with no score,
				// effects or sound, so they cannot fire the group later.
				if (Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT ||
				    Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK)
				{
					if (groups[i].Triggered(bagGroceriesFound[j], triggerDelay))
					{
						// Raised only when the trigger really fired, so rejected matches add no
						// pause to the chain.
						triggerDelay += 1.0f;
					}
				}
				else
				{
					groups[i].SilentlyTriggered(bagGroceriesFound[j]);
				}
			}			
		}
	}

	public void CheckGroupingGoal( Dictionary<BAG_Grocery, List<BAG_Grocery>> edgeList, BAG_GoalGroupGroceries goal )
	{
		if (goal.useCustomGroup)
		{
			// Check the provided group to see if there 
			// is a valid combination of grocery items
			// in the given bag. 
			List<List<BAG_Grocery>> bagGroceriesFound = FindGrouping(edgeList, goal.customGroup);

			for (int j = 0; j < bagGroceriesFound.Count; ++j)
			{
				if (goal.customGroup.Triggered(bagGroceriesFound[j], triggerDelay))
				{
					goal.wasAchieved = true;
					triggerDelay += 1.0f;
				}
			}
		}
		else
		{
			// Check the predefined groups to see if there
			// was another group in the level that was
			// triggered. 
			for (int i = 0; i < groups.Length; ++i)
			{
				// Matches groups by name, not by reference. A goal is met when that group fired at
				// least once this level.
				if (groups[i].name == goal.predefinedGroup.name && groups[i].levelTriggerCount > 0)
				{
					goal.wasAchieved = true;
				}
			}
		}
	}

	#endregion
							
	#region Private Methods
	
	/// <summary>
	/// Returns a list that is empty or holds one match. It sets visited and valid on every key in
	/// edgeList as it goes.
	/// </summary>
	private List<List<BAG_Grocery>> FindGrouping (Dictionary<BAG_Grocery, List<BAG_Grocery>> edgeList, Group group)
	{
		List<List<BAG_Grocery>> bagGroceriesFound = new List<List<BAG_Grocery>>();
		int validCounter = 0;
		foreach (KeyValuePair<BAG_Grocery, List<BAG_Grocery>> entry in edgeList)
		{
			if (!group.groceries.Contains(entry.Key.groceryData.groceryType))
			{
				// Groceries not in the group are marked visited and invalid, so the search never
				// walks through them.
				entry.Key.visited = true;
				entry.Key.valid = false;
			}
			else
			{
				entry.Key.visited = false;
				entry.Key.valid = true;
				validCounter++;
			}
		}
		
		// If not enough of the right type of groceries are in the bag
		// then do not setup the BFS to search for the group. 
		if (validCounter < group.groceries.Count)
		{
			return bagGroceriesFound;
		}
		
		foreach (KeyValuePair<BAG_Grocery, List<BAG_Grocery>> entry in edgeList)
		{
			if (entry.Key.valid)
			{
				// A fresh copy for each start, because the search takes found types out of it.
				List<GroceryType> searchingFor = new List<GroceryType>(group.groceries);
				SearchForGroupBFS(entry.Key, ref edgeList, ref searchingFor, ref bagGroceriesFound); 

				if (bagGroceriesFound.Count > 0)
				{
					// A match that has fired this group already is passed over, so another cluster
					// of the group can still be found.
					if (!group.WasUsed(bagGroceriesFound[0]))
					{
						break;
					}
					bagGroceriesFound.Clear();
				}
				
				// Clears visited on valid nodes after a failed search, so the next start can reach
				// them again. Invalid nodes stay visited.
				foreach (KeyValuePair<BAG_Grocery, List<BAG_Grocery>> entry2 in edgeList)
				{
					if (entry2.Key.valid)
					{
						entry2.Key.visited = false;
					}
				}
			}
		}
		
		return bagGroceriesFound;
	}

	/// <summary>
	/// Breadth-first walk over touching groceries. Only groceries whose type is still needed are
	/// expanded, so the match is always one connected cluster. A duplicate type is taken only as
	/// often as it appears in the group.
	/// </summary>
	private void SearchForGroupBFS(
		BAG_Grocery startGrocery,
		ref Dictionary<BAG_Grocery, List<BAG_Grocery>> edgeList,
		ref List<GroceryType> searchingFor,
		ref List<List<BAG_Grocery>> foundGroups)
	{
		Queue<BAG_Grocery> queue = new Queue<BAG_Grocery>();
		List<BAG_Grocery> foundGroceries = new List<BAG_Grocery>(searchingFor.Count);
		
		queue.Enqueue(startGrocery);
		startGrocery.visited = true;
		while (queue.Count > 0)
		{
			BAG_Grocery grocery = queue.Dequeue();
			// List.Remove takes out one instance, so a group needing two of a type needs two
			// separate groceries.
			if (searchingFor.Remove(grocery.groceryData.groceryType))
			{
				foundGroceries.Add(grocery);
				if (searchingFor.Count == 0)
				{
					// We found the entire group, make foundGroceries the list
					// of the current groups and return. 
					foundGroups.Add(foundGroceries);
					return;
				}
				if (edgeList.ContainsKey(grocery))
				{
					for (int i = 0; i < edgeList[grocery].Count; ++i)
					{
						if (edgeList[grocery][i].valid &&
						    !edgeList[grocery][i].visited)
						{
							queue.Enqueue(edgeList[grocery][i]);
							edgeList[grocery][i].visited = true;
						}	
					}
				}
			}
		}
	}
	
	#endregion
	
}

/// <summary>
/// Set up in the inspector. A max trigger value of 0 or less means no limit.
/// </summary>
[Serializable]
public class Group
{

	#region Public Enums

	public enum Positioning 
	{
		TOUCHING,
		BOTTOM_ALIGNED,
	}

	#endregion

	#region Public Variables

	public string name = "Grouping";
	public List<GroceryType> groceries;
	public Group.Positioning positioning;
	public int maxTriggersPerLevel;
	public int maxTriggersPerBag;
	
	public int levelTriggerCount;

	public GameObject triggerVFX;
	public string triggerVFXText = string.Empty;
	public TextEffect textAnimationType;
	public Color vfxTextColor = Color.black;
	public float vfxTextScale = 1.0f;
	public float vfxTextDuration = 1.0f;
	public Vector3 vfxMoveDirection = Vector3.up;

	public string triggerAudioClipName;
	
	public int scoreBonus;
	
	#endregion

	#region Private Constants

	private const string SFX_PATH = "Gameplay/SFX/Groupings/";

	#endregion

	#region Private Variables

	private List<BAG_Grocery> usedGroceries;
	
	private int bagTriggerCount;

	#endregion
	
	#region Constructors

	public Group ()
	{
		groceries = new List<GroceryType>();
		usedGroceries = new List<BAG_Grocery>();
	}

	public Group (string groupName) : this()
	{
		name = groupName;
	}

	#endregion 

	#region Public Properties

	public string triggerVFXTextLocalized { get { return LanguageManager.String_TryGetValue(triggerVFXText); } }

	#endregion

	#region Public Methods

	public void ResetAll ()
	{	
		usedGroceries.Clear();
		
		levelTriggerCount = 0;
		ResetBagTriggerCount();
	}

	public void ResetBagTriggerCount ()
	{
		bagTriggerCount = 0;
	}

	/// <summary>
	/// True when every grocery of the match has fired this group already.
	/// </summary>
	public bool WasUsed(List<BAG_Grocery> groceryGroup)
	{
		return groceryGroup.TrueForAll(usedGroceries.Contains);
	}
	
	/// <summary>
	/// Returns true only when the group fired. It then counts the trigger, awards score and plays
	/// the effects, all delayed by the given amount.
	/// </summary>
	public bool Triggered(List<BAG_Grocery> groceryGroup, float delay)
	{
		if (IsGroupingValid(groceryGroup) == false)
		{
			return false;
		}
		
		usedGroceries.AddRange(groceryGroup);
		levelTriggerCount++;
		bagTriggerCount++;
		
		ApplyScoreBonus(delay);

		// Calculate the position for the creation of the VFX
		// by taking the center of the combined bounds of all
		// grouping groceries.
		Bounds totalColliderBounds = groceryGroup[0].GetColliderBounds();
		for (int i = 1; i < groceryGroup.Count; ++i)
		{
			totalColliderBounds.Encapsulate(groceryGroup[i].GetColliderBounds());
		}
		Vector3 groupCenter = totalColliderBounds.center;
		// Fixed depth so the effect draws in front of the bag.
		groupCenter.z = -4.0f;
		
		CreateVFX(groupCenter, delay);
		
		bool isGroceryPlayingAnimation = false;
		for (int i = 0; i < Managers.Game.currentShift.bag.bagData.groceries.Count; ++i)
		{
			if (Managers.Game.currentShift.bag.bagData.groceries[i].owner.doingGlowEffect)
			{
				isGroceryPlayingAnimation = true;
			}
		}
		
		// A group only glows when no grocery in the bag is glowing, so glows never overlap.
		if (isGroceryPlayingAnimation == false)
		{
			for (int i = 0; i < groceryGroup.Count; ++i)
			{
				groceryGroup[i].PerformGlowEffect(delay);
			}
		}
		
		Managers.Audio.PlayGroupingBonusSound(Resources.Load(SFX_PATH + triggerAudioClipName) as AudioClip, delay);
		
		return true;
	}
	
	public void SilentlyTriggered(List<BAG_Grocery> groceryGroup)
	{
		usedGroceries.AddRange(groceryGroup);
	}
	
	#endregion
	
	#region Private Methods
	
	/// <summary>
	/// A match is rejected when any item is unstable or held, when bottom alignment fails, when
	/// every item was already used, or when a trigger limit is reached.
	/// </summary>
	private bool IsGroupingValid(List<BAG_Grocery> groceryGroup)
	{
		// Check to see if the any of the items that will
		// trigger the grouping are broken, falling or
		// being dragged by the player. 
		for (int i = 0; i < groceryGroup.Count; ++i)
		{
			if (groceryGroup[i].groceryData.isBroken)
			{
				return false;
			}
			
			if (groceryGroup[i].falling)
			{
				return false;
			}
			
			if (Managers.GroceryDrag.IsDraggingGrocery() && Managers.GroceryDrag.draggedGrocery == groceryGroup[i])
			{
				return false;
			}
		}
		
		// If the group we are looking for must be bottom aligned
		// then all of the group items must share the same
		// bottom row. 
		if (positioning == Group.Positioning.BOTTOM_ALIGNED)
		{
			int intersectionOfGroupRows = Managers.Game.currentShift.grid.GetBottomRow(groceryGroup[0]);
			for (int i = 1; i < groceryGroup.Count; ++i)
			{
				int tempBottomRow = Managers.Game.currentShift.grid.GetBottomRow(groceryGroup[i]);
				if (tempBottomRow != intersectionOfGroupRows)
				{
					return false;
				}
			}
		}
		
		// Determine if all of the groceries in the grouping list have already
		// been used to trigger this group. 
		// A match is accepted if at least one grocery is new, so groceries can be shared between
		// triggers.
		if (WasUsed(groceryGroup))
		{
			return false;
		}

		// Now see if the level trigger counter or the bag trigger
		// counter is not set to zero and that it has been reached.
		// If this is the case, then exit.
		if (((maxTriggersPerLevel > 0) && (levelTriggerCount >= maxTriggersPerLevel)) ||
			((maxTriggersPerBag > 0) && (bagTriggerCount >= maxTriggersPerBag)))
		{
			return false;
		}
		
		return true;			
	}
	
	/// <summary>
	/// Score is added only in point-based star mode.
	/// </summary>
	private void ApplyScoreBonus (float delay)
	{
		if (Managers.Game.currentShift.scoringRules.starMode == StarMode.SCORE)
		{
			Managers.Game.currentShift.scoringRules.ApplyScoreDelay(scoreBonus, delay);
		}
	}
	
	private void CreateVFX (Vector3 position, float delay)
	{
		if (triggerVFX == null)
		{
			return;
		}
		GameObject matchVfx = UnityEngine.Object.Instantiate(triggerVFX, position, triggerVFX.transform.rotation) as GameObject;
		
		string vfxText = string.Empty;
		// The "+N" line shows only when points are really awarded.
		if (scoreBonus > 0 && 
			Managers.Game.currentShift.scoringRules.starMode == StarMode.SCORE)
		{
			vfxText = string.Format("{0}\n+{1}", triggerVFXTextLocalized, scoreBonus);
		}
		else
		{
			vfxText = string.Format("{0}", triggerVFXTextLocalized);
		}
		
		SpriteText matchText = matchVfx.GetComponentInChildren<SpriteText>();
		if (matchText != null)
		{
			matchText.Text = vfxText;
			matchText.SetColor(vfxTextColor);
		}
		
		BAG_TextEffect comboAnimation = matchVfx.GetComponentInChildren<BAG_TextEffect>();
		if (comboAnimation != null)
		{
			comboAnimation.effectToPlay = textAnimationType;
			comboAnimation.PlaySelectedEffect(vfxText, position, vfxMoveDirection, delay, vfxTextScale, vfxTextDuration, true, SpriteText.Anchor_Pos.Middle_Center);
		}
	}

	#endregion

}
