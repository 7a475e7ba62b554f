/*
 * Turns EasyTouch touches into two virtual thumbsticks: the first finger down on the left half of
 * the screen drives movement, the first on the right half drives attack. The touch handlers store
 * start and current positions, normalized and in pixels, in static fields and place the thumb
 * graphics. The static MoveInput and AttackInput later cast those pixel positions onto a
 * horizontal plane to get a drag vector. Lifting the attack finger without dragging fires a
 * one-off attack, and Freeze makes both queries return zero.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    [SerializeField] private GameObject leftThumb;
    [SerializeField] private GameObject leftOrigin;
    /// <summary>
    /// Finger index that owns the move stick; -1 means the stick is free and the next left-half
    /// touch claims it.
    /// </summary>
    private int moveIndex = -1;
    [SerializeField] private GameObject rightThumb;
    [SerializeField] private GameObject rightOrigin;
    private int attackIndex = -1;
    [SerializeField] private Transform canvasOrigin;
    [SerializeField] private Transform canvasRight;
    [SerializeField] private Transform canvasTop;

    /// <summary>
    /// Normalized 0..1 screen positions, used to place the thumb graphics.
    /// </summary>
    private static Vector2 moveStart, curMove, attackStart, curAttack;

    /// <summary>
    /// The thumb graphic is kept within this distance of its origin graphic.
    /// </summary>
    private const float thumbUiRadius = 50f;

    private Vector3 leftDefaultPos, rightDefaultPos;

    private const float buttonThresh = 0.1f;

    private float rightThumbAngle;
    private Vector3 rightThumbVector;
    private float leftThumbAngle;
    private Vector3 leftThumbVector;
    /// <summary>
    /// Pixel positions read by MoveInput and AttackInput; they are zero while a stick is released.
    /// </summary>
    private static Vector3 moveStart_screen, attackStart_screen, curMove_screen, curAttack_screen;
    private static InputManager inputManager = null;
    private Vector2 screenPos;

    private bool moveDragged;
    private static bool attackDragged;
    public static InputManager Instance()
    {
        return inputManager;
    }
    /// <summary>
    /// holdingAttack is true while the attack finger is down; lastHoldTime records when that finger
    /// was lifted.
    /// </summary>
    private static bool holdingAttack;
    private static float lastHoldTime;
    private void OnEnable()
    {
        // The handlers are removed on both disable and destroy, so no subscription outlives the
        // component.
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_Swipe += OnTouchMove;
        EasyTouch.On_TouchUp += OnTouchEnd;
        // OnTouchEnd returns the thumbs to these rest positions.
        leftDefaultPos = leftThumb.transform.localPosition;
        rightDefaultPos = rightThumb.transform.localPosition;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;
        attackStart = curAttack = moveStart = curMove = Vector2.zero;
        // A finger lifted while disabled sends no touch-up, so both sticks are freed here too.
        moveStart_screen = curMove_screen = attackStart_screen = curAttack_screen = Vector3.zero;
        moveIndex = attackIndex = -1;
        holdingAttack = attackDragged = false;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;
    }

    private void Awake()
    {
        inputManager = this;
    }

    private void Start()
    {
        Reset();
    }

    /// <summary>
    /// Frees both sticks so that the next touch on either half claims them.
    /// </summary>
    public void Reset()
    {
        attackStart = Vector2.zero;
        moveStart = Vector2.zero;
        curMove = Vector2.zero;
        moveIndex = -1;
        attackIndex = -1;
    }


    /// <summary>
    /// A touch claims the stick for its half of the screen only if that stick is free, so a second
    /// finger on a half that is already in use is ignored. Example: a touch at normalized x 0.3
    /// while moveIndex is -1 takes the left branch.
    /// </summary>
    private void OnTouchStart(Gesture g)
    {
        Vector2 normPos = g.NormalizedPosition();
        if (normPos.x < 0.5f && moveIndex == -1)
        {
            moveStart_screen = curMove_screen = g.position;
            moveStart = curMove = normPos;
            moveIndex = g.fingerIndex;
            leftOrigin.SetActive(true);
            leftThumb.SetActive(true);
            // The origin is placed under the finger, and the thumb starts there too, clamped to
            // thumbUiRadius.
            SetScreenPos(leftOrigin.transform, moveStart);
            SetScreenPos(leftThumb.transform, curMove, leftOrigin.transform, thumbUiRadius);
            moveDragged = false;
        }
        else if (normPos.x >= 0.5f && attackIndex == -1)
        {
            attackStart_screen = curAttack_screen = g.position;
            attackStart = curAttack = normPos;
            attackIndex = g.fingerIndex;
            rightOrigin.SetActive(true);
            rightThumb.SetActive(true);
            SetScreenPos(rightOrigin.transform, attackStart);
            SetScreenPos(rightThumb.transform, curAttack, rightOrigin.transform, thumbUiRadius);
            moveDragged = false;
            // This is set at touch-down, before any drag, so HoldingAttack also reports taps.
            holdingAttack = true;

        }
    }

    private void OnTouchMove(Gesture g)
    {

        Vector2 normPos = g.NormalizedPosition();
        // Only a finger that owns a stick is tracked; any other swipe falls through both branches.
        if (g.fingerIndex == moveIndex)
        {
            curMove_screen = g.position;
            curMove = normPos;
            SetScreenPos(leftThumb.transform, curMove, leftOrigin.transform, thumbUiRadius);
            moveDragged = true;
        }
        else if (g.fingerIndex == attackIndex)
        {
            curAttack_screen = g.position;
            curAttack = normPos;
            SetScreenPos(rightThumb.transform, curAttack, rightOrigin.transform, thumbUiRadius);
            attackDragged = true;

            // While the local player is on a dino, the attack graphics are hidden once a drag
            // starts; OnTouchEnd shows them again.
            if (rightThumb.activeSelf || rightOrigin.activeSelf) {
                if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.IsOnDino()) {
                    rightThumb.SetActive(false);
                    rightOrigin.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Lifting a stick's finger frees the stick and zeroes its positions. With equal start and
    /// current pixels, the query methods return a zero vector.
    /// </summary>
    public void OnTouchEnd(Gesture g)
    {
        if (g.fingerIndex == moveIndex)
        {
            moveIndex = -1;
            moveStart = curMove = Vector2.zero;
            moveStart_screen = curMove_screen = Vector3.zero;
            leftOrigin.transform.localPosition = leftDefaultPos;
            leftThumb.transform.localPosition = leftDefaultPos;
        }
        else if (g.fingerIndex == attackIndex)
        {
            attackIndex = -1;
            attackStart = curAttack = Vector2.zero;
            attackStart_screen = curAttack_screen = Vector3.zero;
            rightOrigin.transform.localPosition = rightDefaultPos;
            rightThumb.transform.localPosition = rightDefaultPos;

            // A release with no swipe since touch-down counts as a tap and fires one attack.
            if (NetworkedPlayer.myPlayer != null && !attackDragged)
            {
                NetworkedPlayer.myPlayer.FireOneOffAttack();
            }

            holdingAttack = false;
            attackDragged = false;
            // The release time feeds the 0.25 s grace window in HoldingAttack.
            lastHoldTime = Time.time;

            rightOrigin.SetActive(true);
            rightThumb.SetActive(true);
        }
    }

    /// <summary>
    /// Casts the start and current pixels as camera rays onto the plane y = -10 and returns the
    /// difference between the two hit points, using world x as x and world z as y. Example: hits at
    /// (1,-10,2) and (4,-10,6) give (3,4).
    /// </summary>
    public static Vector2 MoveInput()
    {
        

        if (freeze)
        {
            return Vector2.zero;
        }

        Vector2 moveVec = new Vector2();
        Plane p = new Plane(Vector3.up, Vector3.down * 10f);
        // In AR mode the camera's local position goes through TransformPoint before the raycasts
        // and through InverseTransformPoint after them, so the two calls must stay paired.
        if (GameController.arMode) {
            Camera.main.transform.localPosition = ArCoreCameraScaler.TransformPoint(Camera.main.transform.localPosition);
        }
        Vector3 start3 = new Vector3(), end3 = new Vector3();
        float enter = 0.0f;
        Ray ray = Camera.main.ScreenPointToRay(moveStart_screen);
        p.Raycast(ray, out enter);
        start3 = ray.GetPoint(enter);
        end3 = Vector3.zero;
        ray = Camera.main.ScreenPointToRay(curMove_screen);
        p.Raycast(ray, out enter);
        end3 = ray.GetPoint(enter);

        if (GameController.arMode) {
            Camera.main.transform.localPosition = ArCoreCameraScaler.InverseTransformPoint(Camera.main.transform.localPosition);
        }

        // The hit points are converted into the AR play surface's local space, so the vector is
        // measured along that surface.
        if (ArMatchManager.inArMode) {
            start3 = ArPlaySurface.matrix.inverse.MultiplyPoint3x4(start3);
            end3 = ArPlaySurface.matrix.inverse.MultiplyPoint3x4(end3);
        }

        moveVec.x = end3.x - start3.x;
        moveVec.y = end3.z - start3.z;
        return moveVec;
    }

    public static bool HoldingAttack()
    {
        // True while the finger is down and for 0.25 s after release. Example: a release at t=10.0
        // is still reported at t=10.2 but not at t=10.3.
        return holdingAttack || Time.time <= lastHoldTime + 0.25f;
    }

    /// <summary>
    /// No grace window: this is false as soon as the attack finger lifts.
    /// </summary>
    public static bool HoldingAttackStrict()
    {
        return holdingAttack;
    }

    public static bool AttackDragging()
    {
        return attackDragged;
    }

    /// <summary>
    /// Uses the same projection as MoveInput, applied to the attack stick's start and current
    /// pixels.
    /// </summary>
    public static Vector2 AttackInput()
    {


        if (freeze)
        {
            return Vector2.zero;
        }

        Vector2 attackVec = new Vector2();
        Plane p = new Plane(Vector3.up, Vector3.down * 10f);
        if (GameController.arMode) {
            Camera.main.transform.localPosition = ArCoreCameraScaler.TransformPoint(Camera.main.transform.localPosition);
        }
        Vector3 start3 = new Vector3(), end3 = new Vector3();
        float enter = 0.0f;
        Ray ray = Camera.main.ScreenPointToRay(attackStart_screen);
        p.Raycast(ray, out enter);
        start3 = ray.GetPoint(enter);
        ray = Camera.main.ScreenPointToRay(curAttack_screen);
        p.Raycast(ray, out enter);
        end3 = ray.GetPoint(enter);

        if (GameController.arMode) {
            Camera.main.transform.localPosition = ArCoreCameraScaler.InverseTransformPoint(Camera.main.transform.localPosition);
        }

        if (ArMatchManager.inArMode) {
            start3 = ArPlaySurface.matrix.inverse.MultiplyPoint3x4(start3);
            end3 = ArPlaySurface.matrix.inverse.MultiplyPoint3x4(end3);
        }

        attackVec.x = end3.x - start3.x;
        attackVec.y = end3.z - start3.z;

        return attackVec;
    }

    /// <summary>
    /// While this is set, both input queries return zero, but touch tracking still runs.
    /// </summary>
    private static bool freeze = false;

    public static void Freeze() {
        freeze = true;
    }

    public static void Unfreeze() {
        freeze = false;
    }

    
    
    /// <summary>
    /// Maps a normalized position linearly between the origin, right and top canvas markers. If a
    /// constraint is given, it pulls the result back onto a circle of constraintRadius around that
    /// transform. Example: pos (0.5,0.5) is the origin plus half of each marker offset.
    /// </summary>
    private void SetScreenPos(Transform t, Vector2 pos, Transform constraintTransform = null, float constraintRadius = 0f)
    {
        t.localPosition = canvasOrigin.localPosition
                        + (canvasRight.localPosition - canvasOrigin.localPosition) * pos.x
                        + (canvasTop.localPosition - canvasOrigin.localPosition) * pos.y;
        if (constraintTransform != null)
        {
            // The clamp uses world positions, so the radius is measured in world units.
            constraintVector = t.position - constraintTransform.position;
            if (constraintVector.magnitude > constraintRadius)
            {
                t.position = constraintTransform.position + constraintVector.normalized * constraintRadius;
            }
        }
    }

    private Vector3 constraintVector;

    /// <summary>
    /// Reverses the mapping in SetScreenPos, but without the clamp; InverseLerp limits each axis to
    /// the range 0..1.
    /// </summary>
    private Vector2 GetScreenPos(Transform t)
    {
        return new Vector2(Mathf.InverseLerp(canvasOrigin.localPosition.x, canvasRight.localPosition.x, t.localPosition.x),
            Mathf.InverseLerp(canvasOrigin.localPosition.y, canvasTop.localPosition.y, t.localPosition.y));
    }
}
