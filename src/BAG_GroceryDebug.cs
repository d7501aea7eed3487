/*
 * Adds a floating text label to a grocery, on a child object placed 5 units toward the camera from
 * the grocery's collider centre. The label lists each weight pressing on the grocery and the total
 * weight from above. Its colour follows the grocery's fragility thresholds. The label object is
 * created in Awake and destroyed together with this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class BAG_GroceryDebug : MonoBehaviour {

	private GameObject weightObj;
	public SpriteText weightLabel;
	
	private BAG_Grocery grocery;
	
	void Awake() {
		grocery = GetComponent<BAG_Grocery>();
		weightObj = new GameObject(name + "_weight");
		
		// The world position is set before parenting, so the label keeps this spot under the
		// grocery.
		weightObj.transform.position = grocery.GetColliderBounds().center;
		weightObj.transform.Translate(Vector3.back*5.0f);
		weightObj.transform.parent = transform;
		
		weightLabel = weightObj.AddComponent<SpriteText>();
		weightLabel.SetFont(Managers.EZGUI.defaultFont, 
								Managers.EZGUI.defaultFontMaterial);
		weightLabel.SetAlignment(SpriteText.Alignment_Type.Left);
		weightLabel.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
		weightLabel.Text = "0.00";
		weightLabel.SetCharacterSize(0.3f);
	}
	
	void OnDestroy() {
		if(weightObj != null) {
			Destroy(weightObj);
		}
	}
	
	public void UpdateWeightLabel(Dictionary<BAG_Fragility,float> applyingWeight,
		float weightFromAbove)
	{
		string weightStr = string.Empty;
		
		foreach(KeyValuePair<BAG_Fragility, float> weightPair in applyingWeight) {
			// Writes one line per entry, for example "<groceryType> - 1.50", followed by the total
			// on the last line.
			weightStr += string.Format("{0} - {1:F2}\n", weightPair.Key.grocery.groceryData.groceryType,weightPair.Value);
		}
		weightStr += string.Format("{0:F2}", weightFromAbove);
		
		weightLabel.Text = weightStr;
		
		// Red at or above the break threshold, yellow at or above the stress threshold, and green
		// otherwise or when fragility is off. For example, with stress 2 and break 4, a weight of
		// 3 shows yellow.
		if(weightFromAbove >= grocery.fragility.breakThreshold && grocery.fragility.fragilityEnabled) {
			weightLabel.SetColor(Color.red);
		}
		else if(weightFromAbove >= grocery.fragility.stressThreshold && grocery.fragility.fragilityEnabled) {
			weightLabel.SetColor(Color.yellow);
		}
		else {
			weightLabel.SetColor(Color.green);
		}
	}
}
