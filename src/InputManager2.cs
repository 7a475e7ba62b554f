/*
 * Turns touches into a two-stick control, with the left half of the screen for moving and the
 * right half for attacking. Touch positions are normalized screen coordinates, and each half is
 * split at x 0.5. Each stick claims the first finger that lands on its half and follows that
 * finger by its index until touch-up. The stick state is static, so the static accessors can read
 * it from anywhere. Releasing a dragged attack touch stores a shot vector, and Fire hands that
 * vector out once.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputManager2 : MonoBehaviour {
    [SerializeField]
    private Image leftThumbImage,
        leftOrigin,
        rightThumbImage,
        rightOrigin;
    [SerializeField]
    private Canvas uiCanvas;
    /// <summary>
    /// Set in Awake, so Instance returns null until some instance has woken.
    /// </summary>
    private static InputManager2 inputManager2 = null;
    /// <summary>
    /// Normalized positions, and curMove minus moveStart is the move vector; both are zero while no
    /// finger holds the left stick.
    /// </summary>
    private static Vector2 moveStart, curMove;
    /// <summary>
    /// A value of -1 means no finger owns the left stick; otherwise it holds the owning finger's
    /// index.
    /// </summary>
    private int moveIndex = -1;
    private static Vector2 attackStart, curAttack;
    private int attackIndex = -1;

    /// <summary>
    /// Holds the drag vector of the last released attack touch until Fire consumes it.
    /// </summary>
    public static Vector2 fireInput;

    public static InputManager2 Instance() {
        return inputManager2;
    }

    void OnEnable() {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_Swipe += OnTouchMove;
        EasyTouch.On_TouchUp += OnTouchEnd;
    }

    void OnDisable() {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;

        // Clearing the statics stops a stale move or queued shot from carrying over while this
        // component is disabled; a finger lifted meanwhile sends no touch-up, so the sticks are freed.
        curMove = moveStart = curAttack = attackStart = fireInput = Vector2.zero;
        moveIndex = attackIndex = -1;
    }

    /// <summary>
    /// Removing a handler that is no longer subscribed leaves a C# event unchanged, so following
    /// OnDisable with this is harmless.
    /// </summary>
    void OnDestroy() {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;
    }

    void Awake() {
        inputManager2 = this;
    }

    void Start() {
        Reset();
    }

    /// <summary>
    /// Puts both sticks in their half-transparent resting layout; the left thumb rests 65 units
    /// right of its origin (225 vs 160), and the right one mirrors it.
    /// </summary>
    public void Reset() {
        fireInput = attackStart = curAttack = moveStart = curMove = Vector2.zero;
        
        leftThumbImage.transform.position = new Vector3(225f, -130f, 0f);
        leftOrigin.transform.position = new Vector3(160f, -130f, 0f);
        leftThumbImage.color = new Color(1f, 1f, 1f, 0.5f);
        rightThumbImage.transform.position = new Vector3(-225f, -130f, 0f);
        rightOrigin.transform.position = new Vector3(-160f, -130f, 0f);
        rightThumbImage.color = new Color(1f, 1f, 1f, 0.5f);
        moveIndex = attackIndex = -1;
    }
    
    void OnTouchStart(Gesture g) { 
        Vector2 touchPosition = g.NormalizedPosition(); //GUIPos

        // A second finger on an already claimed half is ignored: a touch at x 0.3 while moveIndex
        // is set matches neither branch.
        if(touchPosition.x < 0.5f && moveIndex == -1) {
            moveStart = curMove = touchPosition;
            moveIndex = g.fingerIndex;
            leftThumbImage.color = Color.white;
            // Normalized times pixel size gives screen pixels (x 0.25 on a 1920-wide canvas is
            // 480), keeping the thumb's existing z.
            leftOrigin.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(moveStart.x * uiCanvas.pixelRect.width, moveStart.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
            leftThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(curMove.x * uiCanvas.pixelRect.width, curMove.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
        }
        else if(touchPosition.x >= 0.5f && attackIndex == -1) {
            attackStart = curAttack = touchPosition;
            attackIndex = g.fingerIndex;
            rightThumbImage.color = Color.white;
            rightOrigin.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(attackStart.x * uiCanvas.pixelRect.width, attackStart.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
            rightThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(curAttack.x * uiCanvas.pixelRect.width, curAttack.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
        }
    }

    void OnTouchMove(Gesture g) { 
        // This is the stick's maximum radius in normalized screen units.
        float moveThreshold = 0.088f;
        Vector2 touchPosition = g.NormalizedPosition(); //GUIPos

        if(g.fingerIndex == moveIndex) {
            curMove = touchPosition;
            float dragDistance = Vector2.Distance(moveStart, curMove);
            // A drag of 0.176 is scaled by 0.088/0.176 = 0.5, so curMove stays 0.088 from the
            // start in the same direction, and MoveInput never grows longer than that.
            if(dragDistance > moveThreshold) {
                Vector2 diff = curMove - moveStart;
                diff *= moveThreshold / dragDistance;
                curMove = moveStart + diff;
            }            
            leftThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(curMove.x * uiCanvas.pixelRect.width, curMove.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
        }
        else if(g.fingerIndex == attackIndex) {
            // AttackInput normalizes curAttack minus attackStart, so only the direction of this
            // position reaches its callers.
            curAttack = touchPosition;
            float dragDistance = Vector2.Distance(moveStart, curMove);
            if(dragDistance > moveThreshold) {
                Vector2 diff = curMove - moveStart;
                diff *= moveThreshold / dragDistance;
                curMove = moveStart + diff;
            }
            rightThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(curAttack.x * uiCanvas.pixelRect.width, curAttack.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
        }
    }

    public void OnTouchEnd(Gesture g) { 

        Vector2 touchPosition = g.NormalizedPosition(); //GUIPos
        // Only the finger that owns a stick releases it; touch-ups from other fingers change
        // nothing.
        if(g.fingerIndex == moveIndex) {
            moveIndex = -1;
            curMove = moveStart = Vector2.zero;
            leftThumbImage.transform.position = new Vector3(225f, -130f, 0f);
            leftOrigin.transform.position = new Vector3(160f, -130f, 0f);
            leftThumbImage.color = new Color(1f, 1f, 1f, 0.5f);
        }
        else if(g.fingerIndex == attackIndex) {
            attackIndex = -1;
            // Start (0.6, 0.4) and end (0.7, 0.4) give fireInput (0.1, 0), which is not
            // normalized. A tap with no drag leaves any earlier unread shot in place.
            if (attackStart != curAttack) fireInput = (curAttack - attackStart);
            curAttack = attackStart = Vector2.zero;
            rightThumbImage.transform.position = new Vector3(-225f, -130f, 0f);
            rightOrigin.transform.position = new Vector3(-160f, -130f, 0f);
            rightThumbImage.color = new Color(1f, 1f, 1f, 0.5f);
        }
    }

    /// <summary>
    /// Raw offset, zero when the stick is idle.
    /// </summary>
    public static Vector2 MoveInput() {
        return curMove - moveStart;
    }

    /// <summary>
    /// Unit direction, or zero when there is no offset, because Unity returns a zero vector when
    /// normalizing one that short.
    /// </summary>
    public static Vector2 AttackInput() {
        return (curAttack - attackStart).normalized;
    }

    /// <summary>
    /// Consume-once: a second call before the next release returns zero.
    /// </summary>
    public static Vector2 Fire() {
        if (fireInput == Vector2.zero) return Vector2.zero;

        Vector2 firingDir = fireInput;
        fireInput = Vector2.zero;
        return firingDir;
    }

    /// <summary>
    /// Freeze gates only MoveInput2 and AttackInput2; touch tracking, MoveInput, AttackInput and
    /// Fire keep working.
    /// </summary>
    public static Vector2 MoveInput2() {
        if (freeze) return Vector2.zero;
        return curMove - moveStart;
    }

    public static Vector2 AttackInput2() {
        if (freeze) return Vector2.zero;
        return (curAttack - attackStart).normalized;
    }

    private static bool freeze = false;

    public static void Freeze() {
        freeze = true;
    }

    public static void Unfreeze() {
        freeze = false;
    }
}
