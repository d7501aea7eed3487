/*
 * Drives a customer card's look from a CustomerState: each state sets a texture offset on the
 * card's sprite sheet and plays that state's clip and sound when they are set. Start finds the
 * object named CustomerCard and caches its Animation and SkinnedMeshRenderer. SetupCustomerCard
 * puts this customer's sheet on that renderer, and ResetCustomerCard stops the animation.
 * SetAnimState does its work only when the state changes, so repeated calls with the same state do
 * not restart clips or sounds.
 */
using UnityEngine;

[System.Serializable]
public class AnimStateInfo {
    public AnimationClip stateAnim;
    public bool loopAnim;
    public AudioClip stateSound;
    public bool loopSound;
}

public class BAG_CustomerStateAnim 
: MonoBehaviour 
{
    public Texture2D customerSpriteSheet;
    public AnimStateInfo happyAnimState;
    public AnimStateInfo neutralAnimState;
    public AnimStateInfo irritatedAnimState;
    public AnimStateInfo angryAnimState;
    public AnimStateInfo furiousAnimState;
    /// <summary>
    /// Starts as NONE, so the first call with any other state counts as a change.
    /// </summary>
    private CustomerState currentState;
    private Animation customerAnim;
    private SkinnedMeshRenderer customerRenderer;
    private Sprite customerGraphic;

    //---------------------------------------------------------------------------
    void Start() 
    {
        currentState = CustomerState.NONE;
        // Looked up by name once at Start, so without a CustomerCard in the scene at that moment
        // customerAnim stays null and every SetAnimState call returns early.
        GameObject customerCardObj = GameObject.Find("CustomerCard");
        if( customerCardObj != null )
        {
            customerAnim = customerCardObj.GetComponentInChildren<Animation>();
            customerRenderer = customerCardObj.GetComponentInChildren<SkinnedMeshRenderer>();
        }
    }

    //---------------------------------------------------------------------------
    public void SetAnimState( CustomerState state ) 
    {
        // Without a card the call returns before currentState is recorded.
        if( customerAnim == null ) { return; }
        if( currentState != state ) {
            // Stops the previous clip before the new state's clip is added and played under its
            // fixed name.
            customerAnim.Stop();
            switch( state )
            {
                case CustomerState.HAPPY:
                    // Offsets step by 0.25 in x across the sheet: happy 0, neutral 0.25, irritated
                    // 0.5, and angry and furious both 0.75.
                    customerRenderer.material.mainTextureOffset = Vector2.zero;
                    if( happyAnimState.stateAnim != null )
                    {
                        customerAnim.AddClip( happyAnimState.stateAnim, "HappyAnim" );
                        if( happyAnimState.loopAnim ) {
                            customerAnim.wrapMode = WrapMode.Loop;
                        }
                        else {
                            customerAnim.wrapMode = WrapMode.Once;
                        }
                        customerAnim.Play("HappyAnim");
                    }
                    if( happyAnimState.stateSound != null )
                    {
                        Managers.Audio.PlaySound( happyAnimState.stateSound, true, happyAnimState.loopSound );
                    }
                    break;
                case CustomerState.NEUTRAL:
                    customerRenderer.material.mainTextureOffset = new Vector2( 0.25f, 0.0f );
                    if( neutralAnimState.stateAnim != null )
                    {
                        customerAnim.AddClip( neutralAnimState.stateAnim, "NeutralAnim" );
                        if( neutralAnimState.loopAnim ) {
                            customerAnim.wrapMode = WrapMode.Loop;
                        }
                        else {
                            customerAnim.wrapMode = WrapMode.Once;
                        }
                        customerAnim.Play("NeutralAnim");
                    }
                    if( neutralAnimState.stateSound != null )
                    {
                        Managers.Audio.PlaySound( neutralAnimState.stateSound, true, neutralAnimState.loopSound );
                    }
                    break;
                case CustomerState.IRRITATED:
                    customerRenderer.material.mainTextureOffset = new Vector2( 0.5f, 0.0f );
                    if( irritatedAnimState.stateAnim != null )
                    {
                        customerAnim.AddClip( irritatedAnimState.stateAnim, "IrritatedAnim" );
                        if( irritatedAnimState.loopAnim ) {
                            customerAnim.wrapMode = WrapMode.Loop;
                        }
                        else {
                            customerAnim.wrapMode = WrapMode.Once;
                        }
                        customerAnim.Play("IrritatedAnim");
                    }
                    if( irritatedAnimState.stateSound != null )
                    {
                        Managers.Audio.PlaySound( irritatedAnimState.stateSound, true, irritatedAnimState.loopSound );
                    }
                    break;
                case CustomerState.ANGRY:
                    customerRenderer.material.mainTextureOffset = new Vector2( 0.75f, 0.0f );
                    if( angryAnimState.stateAnim != null )
                    {
                        customerAnim.AddClip( angryAnimState.stateAnim, "AngryAnim" );
                        if( angryAnimState.loopAnim ) {
                            customerAnim.wrapMode = WrapMode.Loop;
                        }
                        else {
                            // Unlike happy, neutral and irritated, a non-looping angry clip uses
                            // ClampForever, so it holds its last frame instead of resetting to the
                            // start.
                            customerAnim.wrapMode = WrapMode.ClampForever;
                        }
                        customerAnim.Play("AngryAnim");
                    }
                    if( angryAnimState.stateSound != null )
                    {
                        Managers.Audio.PlaySound( angryAnimState.stateSound, true, angryAnimState.loopSound );
                    }
                    break;
                case CustomerState.FURIOUS:
                    customerRenderer.material.mainTextureOffset = new Vector2( 0.75f, 0.0f );
                    if( furiousAnimState.stateAnim != null )
                    {
                        customerAnim.AddClip( furiousAnimState.stateAnim, "FuriousAnim" );
                        if( furiousAnimState.loopAnim ) {
                            customerAnim.wrapMode = WrapMode.Loop;
                        }
                        else {
                            customerAnim.wrapMode = WrapMode.ClampForever;
                        }
                        customerAnim.Play("FuriousAnim");
                    }
                    if( furiousAnimState.stateSound != null )
                    {
                        Managers.Audio.PlaySound( furiousAnimState.stateSound, true, furiousAnimState.loopSound );
                    }
                    break;
                default:
                    // A state with no case, such as NONE, only stops the clip and returns to
                    // offset zero.
                    customerRenderer.material.mainTextureOffset = Vector2.zero;
                    break;
            }
        }

        currentState = state;
    }

    //---------------------------------------------------------------------------
    public void SetupCustomerCard( ) 
    {
        if( customerRenderer != null ) {
            // The renderer is the card found by name, so each customer swaps in its own sheet and
            // resets the offset to zero.
            customerRenderer.material.mainTexture = customerSpriteSheet;
            customerRenderer.material.mainTextureOffset = Vector2.zero;
        }
    }

    //---------------------------------------------------------------------------
    public void ResetCustomerCard( ) 
    {
        if( customerAnim != null ) {
            // Only the clip stops, and currentState keeps its value, so a later SetAnimState with
            // the same state does not replay it.
            customerAnim.Stop();
        }
    }
}
