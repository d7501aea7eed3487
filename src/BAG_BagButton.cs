/*
 * Drives the finish-bag button: it counts the bags for the current customer, turns the count red
 * once it passes the par, and is enabled only after a minimum-full event. Start registers the
 * button with the current shift's HUD and leaves it disabled with a count of 1. The bag-finished
 * and customer-started events advance and reset the count. A tap reports the bag to the scoring
 * rules, disables the button and starts the shift's bag-finishing coroutine, so the button stays
 * off until the next minimum-full event.
 */
using UnityEngine;

public class BAG_BagButton : MonoBehaviour {
	public SpriteText bagCountLabel;
	public SpriteText bagParLabel;
	
	private UIButton bagButton;
	private int bagCount;
	private int par;
	
	private GameObject highlight;
	/// <summary>
	/// Starts disabled so a bag cannot be finished before the event that enables it; the count
	/// starts at 1 because it shows the bag now being packed.
	/// </summary>
	private void Start () {
		bagButton = GetComponent<UIButton>();
		bagButton.SetInputDelegate(FinishBagDelegate);
		
		DisableButton();
		bagCount = 1;
		bagCountLabel.Text = bagCount.ToString();
		
		Managers.Game.currentShift.hud.bagButton = this;
	}
	
	private void OnEnable() {
		Managers.Events.AddListener(OnBagFinished, EventKind.EventBagFinished);
		Managers.Events.AddListener(OnCustomerStarted, EventKind.EventCustomerStarted);
		Managers.Events.AddListener(OnBagMinFull, EventKind.EventBagMinFull);
	}
	
	private void OnDisable() {
		Managers.Events.RemoveListener(OnBagFinished, EventKind.EventBagFinished);
		Managers.Events.RemoveListener(OnCustomerStarted, EventKind.EventCustomerStarted);
		Managers.Events.RemoveListener(OnBagMinFull, EventKind.EventBagMinFull);

		if(highlight != null)
		{
			Destroy(highlight);
		}
	}
	
	private void OnBagFinished(EventBase evtBase) {
		bagCount++;
		
		// A par of 0 or less turns the warning off. For example, with par 3 the third finish takes
		// the count from 3 to 4 and turns it red, keeping its alpha.
		if(bagCount > par && par > 0)
		{
			Color c = bagCountLabel.Color;	
			bagCountLabel.SetColor(new Color(1.0f, 0f, 0f, c.a)); // highlights parameter exceeded	
		}
		
		bagCountLabel.Text = bagCount.ToString();
	}
	
	private void OnCustomerStarted(EventBase evtBase) {
		bagCount = 1;
		Color c = bagCountLabel.Color;	
		bagCountLabel.SetColor(new Color(1.0f, 1.0f, 1.0f, c.a)); // unhighlights parameter exceeded	
		bagCountLabel.Text = bagCount.ToString();
	}
	
	private void OnBagMinFull(EventBase evt)
	{
		EnableButton();
	}

	public void SetPar(int pPar)
	{
		par = pPar;
		
		if(bagParLabel != null)
		{
			bagParLabel.Text = pPar.ToString();
		}
		
	}
	
	public void EnableButton()
	{
		bagButton.controlIsEnabled = true;
		
		Color c = ((SpriteRoot)bagButton).color;
		c.a = 1.0f;
		((SpriteRoot)bagButton).SetColor(c);
		
		// Passing true includes inactive children, so their alpha is restored as well.
		SpriteText[] stextsUI = GetComponentsInChildren<SpriteText>(true);
		
		for(int i=0; i<stextsUI.Length; i++)
		{
			c = stextsUI[i].color;
			c.a = 1.0f;
			stextsUI[i].SetColor(c);
		}
		
		//show highlight gameObject if we haven't created one yet
		if(highlight == null)
		{
			// Placed at the centre of the button's render bounds, one unit further along positive
			// z.
			highlight = Instantiate(Settings.Gui.highlightPrefab, renderer.bounds.center + Vector3.forward, Quaternion.identity) as GameObject;
		}
	}
	
	public void DisableButton()
	{
		bagButton.controlIsEnabled = false;
		
		Color c = ((SpriteRoot)bagButton).color;
		c.a = 0.2f;
		((SpriteRoot)bagButton).SetColor(c);
		
		SpriteText[] stextsUI = GetComponentsInChildren<SpriteText>(true);
		
		for(int i=0; i<stextsUI.Length; i++)
		{
			c = stextsUI[i].color;
			c.a = 0.4f;
			stextsUI[i].SetColor(c);
		}
		
		//destroy and reset highlight
		if(highlight != null)
		{
			Destroy(highlight);
		}
	}
	
	//for testing in the editor
	public void Press()
	{
		if(bagButton.controlIsEnabled)
		{
			POINTER_INFO ptr;
			
			ptr = new POINTER_INFO();
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			
			FinishBagDelegate(ref ptr);
		}
			
	}	
	
	//event Delegates
	public void FinishBagDelegate(ref POINTER_INFO ptr) {
		// Ignored while a grocery is being dragged or during the bag check; the score is recorded
		// before the button is disabled and the bag is finished.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(! Managers.GroceryDrag.IsDraggingGrocery() && Managers.Game.currentShift.gameplayState != GameplayState.BAGCHECK)
			{
				//tell the scoringRules that we've clicked the button
				Managers.Game.currentShift.scoringRules.BagButtonPressed(Managers.Game.currentShift.bag.bagData);
				
				DisableButton();
				StartCoroutine( Managers.Game.currentShift.FinishCurrentBag() );
			}
		}
	}
}
