// Stand-in for the EZ GUI toolkit (a renderer): controls hold their state, panels and animations call their end delegates.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct SPRITE_FRAME
{
	public Rect uvs;
	public Vector2 scaleFactor;
	public Vector2 topLeftOffset;
	public Vector2 bottomRightOffset;
}

public class SpriteFont
{
	public readonly string name;

	public SpriteFont(TextAsset map) { name = map != null ? map.name : ""; }
}

public interface IUIObject
{
	object Data { get; set; }
}

public interface IUIListObject : IUIObject
{
}

/// A sprite holds its colour, size, texture, frame and hidden state.
[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD { UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT, TEXTURE_OFFSET }

	public Color color = Color.white;
	public float width;
	public float height;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public SPRITE_FRAME frameInfo;
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;
	public bool hidden;
	private Texture texture;

	public Color Color { get { return color; } set { SetColor(value); } }
	public virtual void SetColor(Color c) { color = c; }
	public virtual void Hide(bool tf) { hidden = tf; }
	public bool IsHidden() { return hidden; }
	public void SetSize(float w, float h) { width = w; height = h; }
	public void SetAnchor(ANCHOR_METHOD a) { anchor = a; }
	public void SetFrameInfo(SPRITE_FRAME f) { frameInfo = f; }
	public void SetLowerLeftPixel(Vector2 p) { lowerLeftPixel = p; }

	public void SetTexture(Texture t)
	{
		texture = t;
		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().sharedMaterial != null) GetComponent<Renderer>().material.mainTexture = t;
	}

	public void SetMaterial(Material m)
	{
		if (GetComponent<Renderer>() != null) GetComponent<Renderer>().sharedMaterial = m;
	}
}

public class SpriteBase : SpriteRoot
{
}

public class AutoSpriteBase : SpriteBase
{
	public int CurAnimIndex;
	public virtual void SetState(int index) { CurAnimIndex = index; }
}

public class Sprite : SpriteBase
{
}

public class SimpleSprite : SpriteBase
{
}

public class PackedSprite : AutoSpriteBase
{
}

public class AutoSprite : AutoSpriteBase
{
}

/// A button holds its text, state and enabled flag; Tap is the stand-in's way to press it.
public class UIButton : AutoSpriteBase, IUIObject
{
	public string text = "";
	public bool controlIsEnabled = true;
	[NonSerialized] private EZInputDelegate inputDelegate;

	public string Text { get { return text; } set { text = value; SpriteText t = GetComponentInChildren<SpriteText>(); if (t != null) t.Text = value; } }
	public object Data { get; set; }
	public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }

	/// Stand-in only: a tap on the button calls its input delegate, as a touch would.
	public void Tap() { Send(POINTER_INFO.INPUT_EVENT.TAP); }

	/// Stand-in only: a pointer event of the given kind on the button.
	public void Send(POINTER_INFO.INPUT_EVENT evt)
	{
		if (!controlIsEnabled || !gameObject.activeInHierarchy) return;
		POINTER_INFO ptr = POINTER_INFO.Tap(this);
		ptr.evt = evt;
		inputDelegate?.Invoke(ref ptr);
	}
}

public class UIButton3D : MonoBehaviour, IUIObject
{
	public bool controlIsEnabled = true;
	[NonSerialized] private EZInputDelegate inputDelegate;

	public object Data { get; set; }
	public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }

	/// Stand-in only: a tap on the button calls its input delegate, as a touch would.
	public void Tap()
	{
		if (!controlIsEnabled || !gameObject.activeInHierarchy) return;
		POINTER_INFO ptr = POINTER_INFO.Tap(this);
		inputDelegate?.Invoke(ref ptr);
	}
}

public class UIProgressBar : AutoSpriteBase
{
	public float Value;
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public bool selected;
	public object Data { get; set; }
}

/// A list holds its items and its selection; scrolling to an item snaps to it at once.
public class UIScrollList : MonoBehaviour
{
	public delegate void ItemSnappedDelegate(IUIListObject item);

	private readonly List<IUIListObject> items = new List<IUIListObject>();
	[NonSerialized] private ItemSnappedDelegate snapped;

	public IUIListObject SelectedItem { get; private set; }

	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		IUIListObject item = (IUIListObject)go.GetComponent(typeof(UIListItemContainer));
		items.Add(item);
		return item;
	}

	public void SetSelectedItem(int index)
	{
		foreach (IUIListObject i in items) if (i is UIListItemContainer c) c.selected = false;
		SelectedItem = items[index];
		if (SelectedItem is UIListItemContainer s) s.selected = true;
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		snapped?.Invoke(items[index]);
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del) { snapped += del; }
	public void RemoveItemSnappedDelegate(ItemSnappedDelegate del) { snapped -= del; }
}

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }
	public enum Alignment_Type { Left, Center, Right }

	public string text = "";
	public Color color = Color.white;
	public float characterSize = 1f;
	public float characterSpacing = 1f;
	public float lineSpacing = 1.1f;
	public float maxWidth;
	public bool multiline = true;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Alignment_Type alignment = Alignment_Type.Left;
	public bool hidden;
	[NonSerialized] public string fontName;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public Color Color { get { return color; } set { color = value; } }
	public float CharacterSpacing { get { return characterSpacing; } set { characterSpacing = value; } }
	public Anchor_Pos Anchor { get { return anchor; } set { anchor = value; } }
	public void SetColor(Color c) { color = c; }
	public void Hide(bool tf) { hidden = tf; }
	public bool IsHidden() { return hidden; }
	public void SetAnchor(Anchor_Pos a) { anchor = a; }
	public void SetAlignment(Alignment_Type a) { alignment = a; }
	public void SetCharacterSize(float size) { characterSize = size; }
	public void SetLineSpacing(float spacing) { lineSpacing = spacing; }
	public void SetFont(SpriteFont font, Material material) { fontName = font != null ? font.name : null; SetMaterial(material); }
	public void SetFont(TextAsset font, Material material) { fontName = font != null ? font.name : null; SetMaterial(material); }
	public void UpdateMesh() { }

	private void SetMaterial(Material material)
	{
		if (GetComponent<Renderer>() != null) GetComponent<Renderer>().sharedMaterial = material;
	}
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, DRAG, RELEASE_OFF, MOVE_OFF }

	public INPUT_EVENT evt;
	public IUIObject targetObj;
	public Vector3 devicePos;
	public Vector3 origPos;

	internal static POINTER_INFO Tap(IUIObject target) { return new POINTER_INFO { evt = INPUT_EVENT.TAP, targetObj = target }; }
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

/// Keeps the pointer listeners; SendPointerEvent is the stand-in's way to touch the screen.
public class UIManager : MonoBehaviour
{
	public delegate void PointerInfoDelegate(POINTER_INFO ptr);

	public TextAsset defaultFont;
	public Material defaultFontMaterial;
	[NonSerialized] private PointerInfoDelegate listeners;

	public void AddMouseTouchPtrListener(PointerInfoDelegate del) { listeners += del; }
	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del) { listeners -= del; }

	/// Stand-in only: sends a pointer event to every listener.
	public void SendPointerEvent(POINTER_INFO ptr) { listeners?.Invoke(ptr); }
}

public class EZScreenPlacement : MonoBehaviour
{
	public Camera renderCamera;
	public void SetCamera() { renderCamera = Camera.main; }
	public void PositionOnScreenRecursively() { }
}

/// A panel transition: it ends on the next frame, then calls its end delegates.
public class EZTransition
{
	private readonly int endFrame;
	private readonly Action end;

	internal EZTransition(Action end)
	{
		this.end = end;
		endFrame = Time.frameCount + 1;
		EZAnimator.Ensure();
		EZAnimator.transitions.Add(this);
	}

	/// A transition that has not run.
	internal EZTransition() { }

	public void StopSafe()
	{
		EZAnimator.transitions.Remove(this);
	}

	internal bool Step()
	{
		if (Time.frameCount < endFrame) return false;
		end();
		return true;
	}
}

public class UIPanelBase : MonoBehaviour
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	/// The scale that the view gives its bring-in transition to end at; with none the panel keeps its scale.
	public Vector3? bringInScale;

	[NonSerialized] private TransitionCompleteDelegate tempDelegates;
	[NonSerialized] private EZTransition bringIn;
	[NonSerialized] private EZTransition dismiss;

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		EZTransition t = mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack ? bringIn : dismiss;
		return t ?? new EZTransition();
	}

	public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { tempDelegates += del; }

	/// A dismissed (inactive) panel comes back whole; an active one keeps its children as they are.
	public virtual void BringIn()
	{
		if (!gameObject.activeSelf) gameObject.SetActiveRecursively(true);
		EZTransition t = null;
		t = bringIn = new EZTransition(() => Ended(t));
	}

	public virtual void Dismiss()
	{
		EZTransition t = null;
		t = dismiss = new EZTransition(() => Ended(t));
	}

	/// The stand-in's transition lasts one frame, so a bring-in reaches its view's scale as it ends.
	private void Ended(EZTransition t)
	{
		if (t == bringIn && bringInScale.HasValue) transform.localScale = bringInScale.Value;
		TransitionCompleteDelegate d = tempDelegates;
		tempDelegates = null;
		d?.Invoke(this, t);
	}
}

public class UIPanel : UIPanelBase
{
}

/// Shows one of its child panels at a time; the one shown is CurrentPanel.
public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }

	public UIPanelBase CurrentPanel { get; private set; }

	/// The panels it manages are its direct children, in order.
	private List<UIPanelBase> Panels()
	{
		List<UIPanelBase> panels = new List<UIPanelBase>();
		foreach (Transform child in transform)
		{
			UIPanelBase p = child.GetComponent<UIPanelBase>();
			if (p != null) panels.Add(p);
		}
		return panels;
	}

	public void BringInImmediate(int index)
	{
		CurrentPanel = Panels()[index];
		if (!CurrentPanel.gameObject.activeSelf) CurrentPanel.gameObject.SetActiveRecursively(true);
	}

	/// As EZ GUI's panels by default, a dismissed panel stays active; it is only no longer the one shown.
	public void DismissImmediate()
	{
		CurrentPanel = null;
	}
}
