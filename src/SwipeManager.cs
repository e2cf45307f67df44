/*
 * Turns one touch, or a left-mouse press and release, into a single diagonal swipe event. The
 * press stores the start point and arms detection; the release stores the end point. Update calls
 * DetectSwipe every frame, which measures the stroke in squared centimetres using the screen DPI,
 * takes its direction from the signs of x and y, and raises OnSwipeDetected. Strokes that start in
 * the top tenth of the screen, and strokes that are too short, are dropped.
 */
using UnityEngine;

public class SwipeManager : Singleton<SwipeManager>
{
    #region PUBLIC_MEMBERS

    /// <summary>
    /// Compared with squared centimetres, so 0.05 means a stroke of about 0.22 cm.
    /// </summary>
    public float MinimumSwipeDistance = 0.05f;

    #endregion

    #region PRIVATE_MEMBERS

    private Vector2 m_FirstPressPos;
    private Vector2 m_SecondPressPos;
    private Swipe m_SwipeDirection;
    private Vector2 m_SwipeDirectionVector;
    private float m_SwipeDistance;
    private bool m_IsSwipeEnded;

    /// <summary>
    /// The square of pixels per centimetre, used to turn squared pixel lengths into squared
    /// centimetres.
    /// </summary>
    private float m_DPCMSqr;
    private const float k_DefaultDPI = 72.0f;
    private const float k_DPCMFactor = 2.54f;

    #endregion

    #region DELEGATE

    public delegate void OnSwipeDetectedHandler(Swipe swipeDirection);
    private OnSwipeDetectedHandler _OnSwipeDetected;
    /// <summary>
    /// Custom add and remove over a private field, so only this class can raise the event.
    /// </summary>
    public event OnSwipeDetectedHandler OnSwipeDetected
    {
        add { _OnSwipeDetected += value; }
        remove { _OnSwipeDetected -= value; }
    }

    #endregion

    #region UNITY

    public override void Awake()
    {
        base.Awake();

        // When Screen.dpi is 0, 72 is used: 72 / 2.54 ≈ 28.35 px/cm, which squared gives ≈ 803.6.
        var dpi = Screen.dpi == 0 ? k_DefaultDPI : Screen.dpi;
        m_DPCMSqr = dpi / k_DPCMFactor;
        m_DPCMSqr *= m_DPCMSqr;
    }

    private void Update()
    {
        this.DetectSwipe();
    }

    #endregion

    #region PUBLIC_METHODS

    public void DetectSwipe()
    {
        // Touch is checked first; because of short-circuiting, the mouse is not polled in a frame
        // where a touch ended.
        if (GetTouchInput() || GetMouseInput())
        {
            // Arms once per press: the flag is set during the first evaluation and cleared only by
            // a new press, so each release is handled at most once.
            if (!m_IsSwipeEnded)
            {
                var currentSwipe = m_SecondPressPos - m_FirstPressPos;
                m_SwipeDirectionVector = currentSwipe.normalized;
                // For example, 100 px right and 100 px up at 72 dpi gives 20000 / 803.6 ≈ 24.9,
                // well above the minimum, with direction UpRight.
                m_SwipeDistance = currentSwipe.sqrMagnitude / m_DPCMSqr;

                m_SwipeDirection = GetSwipeDirByTouch(currentSwipe);
                m_IsSwipeEnded = true; // This is a quick fix that ensures touch-swipe only works once, and doesn't continue to propogate events.

                // Viewport y above 0.9 is the top tenth of the screen. The press is still used up,
                // and the direction stays set, because this return skips the reset at the end.
                if (Singleton<ReferenceManager>.Instance.Camera.ScreenToViewportPoint(m_FirstPressPos).y > 0.9f)
                {
                    // Ingore touches on top part of the screen - 10%
                    return;
                }

                if (m_SwipeDistance < this.MinimumSwipeDistance)
                {
                    // To short swipe, we don't want to signal it - it might be injurious.
                    return;
                }

                if (_OnSwipeDetected != null)
                {
                    _OnSwipeDetected(m_SwipeDirection);	// Invokes all subscribed methods...
                }
                return;
            }
        }

        // Reached when no release happened this frame or the release was already handled.
        m_SwipeDirection = Swipe.None;
    }

    public Swipe GetSwipeDirByTouch(Vector2 currentSwipe)
    {
        // Only diagonal quadrants are recognised; if either axis is exactly 0, for example (50,
        // 0), the result is None.
        if (currentSwipe.x > 0 && currentSwipe.y > 0)
        {
            return Swipe.UpRight;
        }

        if (currentSwipe.x > 0 && currentSwipe.y < 0)
        {
            return Swipe.DownRight;
        }

        if (currentSwipe.x < 0 && currentSwipe.y > 0)
        {
            return Swipe.UpLeft;
        }

        if (currentSwipe.x < 0 && currentSwipe.y < 0)
        {
            return Swipe.DownLeft;
        }

        return Swipe.None;
    }

    public bool GetTouchInput()
    {
        if (Input.touchCount > 0)
        {
            // Only the first touch is read. Moved and Stationary phases are ignored, and a
            // Canceled touch does not count as a release.
            var touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                m_FirstPressPos = touch.position;
                m_IsSwipeEnded = false;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                m_SecondPressPos = touch.position;
                return true;
            }
        }
        return false;
    }

    public bool GetMouseInput()
    {
        // Uses mouse button 0, the left button: pressing arms detection and releasing supplies the
        // end point.
        if (Input.GetMouseButtonDown(0))
        {
            m_FirstPressPos = Input.mousePosition;
            m_IsSwipeEnded = false;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_SecondPressPos = Input.mousePosition;
            return true;
        }

        return false;
    }

    #endregion
}
