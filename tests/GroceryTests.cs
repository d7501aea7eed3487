/*
 * Places a cereal prefab in a fresh single-bag level and checks its rotation, states, glow effect,
 * gyro gravity and debug weight label. A second class checks the body and face animations on a
 * milk grocery. Cereal() must come first in a test because it starts the managers and makes the
 * bag the grocery reports to.
 */
using UnityEngine;
using Xunit;

public class GroceryTests : PlayerTest
{
	private BAG_Grocery Cereal()
	{
		StartManagers();
		// NewBag gives the level a bag before the cereal is placed at (1,1,0).
		SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), SceneObjects.ScoreGoal(100, 200, 300)).NewBag();
		return SceneObjects.Place<BAG_Grocery>("Cereal.prefab", new Vector3(1, 1, 0));
	}

	[Fact]
	public void RotationTurnsThePieceAboutItsCentreAndItsShapeWithIt()
	{
		BAG_Grocery cereal = Cereal();
		Vector3 centre = cereal.GetColliderBounds().center;
		Assert.Equal(Orientation.UP, cereal.groceryData.orientation);
		// Standing up, the cereal's shape is 2 wide by 3 tall.
		Assert.Equal(2, cereal.groceryData.GetShapeWidth());
		Assert.Equal(3, cereal.groceryData.GetShapeHeight());

		cereal.RotateClockwise();
		Assert.Equal(Orientation.RIGHT, cereal.groceryData.orientation);
		// Turned clockwise to RIGHT, the width and height swap to 3 by 2. The collider centre
		// stays within 0.001 and the bounds become 3 by 2 by 1.
		Assert.Equal(3, cereal.groceryData.GetShapeWidth());
		Assert.Equal(2, cereal.groceryData.GetShapeHeight());
		Assert.True((cereal.GetColliderBounds().center - centre).magnitude < 1e-3f);
		Assert.Equal(new Vector3(3, 2, 1), cereal.GetColliderBounds().size);

		cereal.RotateClockwise();
		// From RIGHT, two clockwise turns go through DOWN to LEFT. Two counterclockwise turns
		// bring it back to RIGHT, and one more to UP.
		cereal.RotateClockwise();
		Assert.Equal(Orientation.LEFT, cereal.groceryData.orientation);
		cereal.RotateCounterclockwise();
		cereal.RotateCounterclockwise();
		Assert.Equal(Orientation.RIGHT, cereal.groceryData.orientation);
		cereal.RotateCounterclockwise();
		Assert.Equal(Orientation.UP, cereal.groceryData.orientation);

		// A piece's starting turn gives its orientation.
		cereal.SetOrientation(Orientation.DOWN);
		// The field is overwritten to UP, so detection has to read DOWN back from the piece's
		// turn.
		cereal.groceryData.orientation = Orientation.UP;
		cereal.DetectGroceryOrientation();
		Assert.Equal(Orientation.DOWN, cereal.groceryData.orientation);
	}

	[Fact]
	public void StatesSetLayersFragilityAndPhysics()
	{
		BAG_Grocery cereal = Cereal();
		Player.RunFrame();
		cereal.GotoState(GroceryState.ONCONVEYOR);
		// On the conveyor the grocery is on the OnConveyor layer and is not fragile.
		Assert.Equal(LayerMask.NameToLayer("OnConveyor"), cereal.gameObject.layer);
		Assert.False(cereal.fragility.fragilityEnabled);

		cereal.GotoState(GroceryState.RELEASED);
		// Releasing it puts its first child on the InBag layer, turns fragility on and tints the
		// body gray.
		Assert.Equal(LayerMask.NameToLayer("InBag"), cereal.transform.GetChild(0).gameObject.layer);
		Assert.True(cereal.fragility.fragilityEnabled);
		Assert.Equal(Color.gray, cereal.bodyRenderer.material.color);

		cereal.groceryData.isBroken = true;
		cereal.GotoState(GroceryState.ONCONVEYOR);
		cereal.GotoState(GroceryState.RELEASED);
		// A broken grocery stays unfragile when released again.
		Assert.False(cereal.fragility.fragilityEnabled);

		cereal.SetPhysics(true);
		Assert.NotNull(cereal.rigidbody);
		cereal.SetPhysics(false);
		// Unity destroys the rigidbody at the end of the frame, so one frame runs before it reads
		// as null.
		Player.RunFrame();
		Assert.True(cereal.rigidbody == null);
	}

	[Fact]
	public void TheGlowTurnsTheBodyToTheGlowMaterialAndBack()
	{
		BAG_Grocery cereal = Cereal();
		Material own = cereal.bodyRenderer.material;
		// The glow starts with an argument of 0, and one frame later the body uses a different
		// material.
		cereal.PerformGlowEffect(0f);
		Player.RunFrame();
		Assert.True(cereal.doingGlowEffect);
		Assert.NotSame(own, cereal.bodyRenderer.material);
		Assert.Equal("GlowEffect", cereal.bodyRenderer.material.shader == null ? cereal.bodyRenderer.material.name : "");
		Player.RunSeconds(1.1f);
		Assert.False(cereal.doingGlowEffect);
		// After 1.1 seconds the glow has ended and the body has its own material object back.
		Assert.Same(own, cereal.bodyRenderer.material);
	}

	[Fact]
	public void GlowGoalsLightTheirGroceriesInTheirColourAndTheBreakGoalSkipsBrokenOnes()
	{
		BAG_Grocery cereal = Cereal();
		Material own = cereal.bodyRenderer.material;
		// Built inactive so both goals are configured before activation runs their start-up.
		GameObject goals = SceneObjects.Inactive("Goals", typeof(BAG_GoalDontBreakGrocery), typeof(BAG_GoalBreakGrocery));
		BAG_GoalDontBreakGrocery keep = goals.GetComponent<BAG_GoalDontBreakGrocery>();
		keep.shouldTargetsGlow = true;
		keep.groceryToAvoidBreaking = GroceryType.CEREAL;
		BAG_GoalBreakGrocery smash = goals.GetComponent<BAG_GoalBreakGrocery>();
		smash.shouldTargetsGlow = true;
		smash.groceryToBreak = GroceryType.CEREAL;
		goals.SetActive(true);

		Managers.Events.FireEvent(new EventBase(EventKind.EventGrocerySpawned, cereal));
		// A spawned cereal gets one glow component per goal, in order: blue from the don't-break
		// goal and red from the break goal. The body shows red.
		Assert.Equal(new[] { Color.blue, Color.red }, System.Array.ConvertAll(cereal.GetComponents<BAG_ObjectGlow>(), g => g.glowColor));
		Assert.NotSame(own, cereal.bodyRenderer.material);
		Assert.Equal(Color.red, cereal.bodyRenderer.material.color);

		BAG_Grocery broken = SceneObjects.Place<BAG_Grocery>("Cereal.prefab", new Vector3(4, 1, 0));
		broken.groceryData.isBroken = true;
		Managers.Events.FireEvent(new EventBase(EventKind.EventGrocerySpawned, broken));
		// A broken cereal gets only the blue glow, because the break goal skips it.
		Assert.Equal(new[] { Color.blue }, System.Array.ConvertAll(broken.GetComponents<BAG_ObjectGlow>(), g => g.glowColor));
	}

	[Fact]
	public void TheGyroTiltsTheGravityOfTheBaggedGroceriesAndGivesItBack()
	{
		BAG_Grocery cereal = Cereal();
		BAG_GroceryGyro gyro = new GameObject("Bag").AddComponent<BAG_GroceryGyro>();
		// The same grocery given twice is kept once.
		gyro.SetAffectedGroceries(new System.Collections.Generic.List<GroceryData> { cereal.groceryData, cereal.groceryData });
		Assert.Single(gyro.affectedGroceries);
		Player.RunFrame();
		// 30 degrees to the left pulls to the left, 30 degrees to the right as far to the right.
		Input.accelerationValue = new Vector3(-0.5f, -0.866f, 0f);
		Player.RunFrame();
		// A tilt of x -0.5 gives gravity x -20 to one decimal place, and the y part stays that of
		// Physics.gravity.
		Assert.Equal(-20f, cereal.gravity.x, 1);
		Assert.Equal(Physics.gravity.y, cereal.gravity.y, 3);
		Input.accelerationValue = new Vector3(0.5f, -0.866f, 0f);
		Player.RunFrame();
		Assert.Equal(20f, cereal.gravity.x, 1);
		gyro.enabled = false;
		// Disabling the gyro gives Physics.gravity back immediately, without a frame.
		Assert.Equal(Physics.gravity, cereal.gravity);
	}

	[Fact]
	public void TheWeightLabelShowsWhatPressesAndItsDanger()
	{
		BAG_Grocery cereal = Cereal();
		BAG_GroceryDebug debug = cereal.gameObject.AddComponent<BAG_GroceryDebug>();
		Player.RunFrame();
		// After a frame the label reads 0.00, with nothing pressing.
		Assert.Equal("0.00", debug.weightLabel.Text);
		var weights = new System.Collections.Generic.Dictionary<BAG_Fragility, float> { { cereal.fragility, 8.5f } };
		debug.UpdateWeightLabel(weights, 8.5f);
		// Each fragility's name and weight is listed, then the total, both to two decimals.
		Assert.Equal("CEREAL - 8.50\n8.50", debug.weightLabel.Text);
		Assert.Equal(Color.yellow, debug.weightLabel.Color);
		debug.UpdateWeightLabel(weights, 11f);
		// A weight of 8.5 shows yellow and a weight of 11 shows red.
		Assert.Equal(Color.red, debug.weightLabel.Color);
	}
}

public class GroceryAnimTests : PlayerTest
{
	[Fact]
	public void BodyAnimationsPlayTheirClipAndStopAfterIt()
	{
		StartManagers();
		BAG_Grocery milk = SceneObjects.Place<BAG_Grocery>("Milk.prefab", Vector3.zero);
		AnimationClip wobble = new AnimationClip { name = "Wobble", length = 0.5f };
		milk.groceryAnim.nervousAnim.animClip = wobble;
		Player.RunFrame();
		Animation animation = milk.GetComponentInChildren<Animation>();

		milk.groceryAnim.PlayBodyAnim(ReactionType.Nervous);
		Assert.True(animation.IsPlaying(wobble.ToString()));
		// A non-looping animation sets its clip to ClampForever and stops once the 0.5-second clip
		// has passed.
		Assert.Equal(WrapMode.ClampForever, wobble.wrapMode);
		Player.RunSeconds(0.6f);
		Assert.False(animation.isPlaying);

		// A looping one plays until stopped.
		milk.groceryAnim.nervousAnim.loop = true;
		milk.groceryAnim.PlayBodyAnim(ReactionType.Nervous);
		Player.RunSeconds(1f);
		Assert.True(animation.IsPlaying(wobble.ToString()));
		milk.groceryAnim.StopBodyAnim(ReactionType.Nervous);
		// Stopping a looping animation ends it at once.
		Assert.False(animation.isPlaying);
	}

	[Fact]
	public void TheFaceTakesTheOffsetsOfItsFaceAnimationWhileItPlays()
	{
		StartManagers();
		// Built inactive so its children and components are in place before activation runs their
		// start-up.
		GameObject go = SceneObjects.Inactive("Milk", typeof(Animation));
		new GameObject("Collision_Placement", typeof(BoxCollider)).transform.parent = go.transform;
		GameObject face = new GameObject("Face");
		face.transform.parent = go.transform;
		// Two submeshes of 6 vertices, combined into one of 12 as the milk's face ranges need (eyes 0-5, mouth 6-11).
		SkinnedMeshRenderer skin = face.AddComponent<SkinnedMeshRenderer>();
		// Six UVs across two submeshes.
		skin.sharedMesh = new Mesh { uv = new Vector2[6], subMeshCount = 2 };
		BAG_GroceryAnim anim = go.AddComponent<BAG_GroceryAnim>();
		anim.faceObj = face;
		anim.faceStates = new[] { new FaceState { name = "Worried", eyeOffset = new Vector2(0.25f, 0f), mouthOffset = new Vector2(0f, 0.5f) } };
		anim.nervousAnim.faceName = "Worried";
		anim.nervousAnim.duration = 0.5f;
		go.AddComponent<BAG_Grocery>().groceryData = new GroceryData { groceryType = GroceryType.MILK };
		go.SetActive(true);
		Player.RunFrame();

		anim.PlayFaceAnim(ReactionType.Nervous);
		Player.RunFrame();
		// A frame after the face animation starts, uv[5], the last eye vertex, carries the eye
		// offset, and uv[11], the last mouth vertex, carries the mouth offset.
		Assert.Equal(new Vector2(0.25f, 0f), skin.sharedMesh.uv[5]);
		Assert.Equal(new Vector2(0f, 0.5f), skin.sharedMesh.uv[11]);
		Player.RunSeconds(0.6f);
		// Past the 0.5-second duration the mouth offset returns to zero.
		Assert.Equal(Vector2.zero, skin.sharedMesh.uv[11]);
		Assert.Empty(Player.Errors);
	}
}
