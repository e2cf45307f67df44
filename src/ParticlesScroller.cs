/*
 * Once Play is called and its delay has run out, moves the object along negative Z at a speed
 * randomized on Awake. When it leaves the view, it returns to a position built from its start
 * position and a random integer.
 */
using UnityEngine;

public class ParticlesScroller : MonoBehaviour
{
    public TrailRenderer TrailRenderer;
    private Vector3 m_Direction = new Vector3(0,0, -1);
    [Range(1f, 1.5f)]
    public float Speed = 1f;
    public bool RandomXValue;
    public int RandomXMin = -12;
    public int RandomXMax = -18;

    private Vector3 m_StartPosition;
    private float m_DelayCounter;
    private bool m_IsEnabled;
    private void Awake()
    {
        m_IsEnabled = false;
        if (TrailRenderer == null)
        {
            TrailRenderer = GetComponent<TrailRenderer>();
        }

        m_StartPosition = transform.position;
        Speed = UnityEngine.Random.Range(1f,1.5f);
    }

    public void Play(float i_Delay)
    {
        m_DelayCounter = i_Delay;
        m_IsEnabled = true;
    }

    private void Update()
    {
        if (!m_IsEnabled)
            return;

        m_DelayCounter -= Time.deltaTime;
        if (m_DelayCounter > 0)
            return;

        var pos = GameManager.Instance.Camera.WorldToViewportPoint(transform.position);
        // Viewport values below -0.2 mean the object is a fifth of the screen past the left or
        // bottom edge.
        if (pos.x < -0.2f || pos.y < -0.2f)
        {
            resetPosition();
        }

        transform.position += Speed * m_Direction.normalized *Time.deltaTime;
    }

    private void resetPosition()
    {
        int r = UnityEngine.Random.Range(RandomXMin, RandomXMax);
        transform.position = m_StartPosition.Change(r);
        // Clears the trail so the jump back does not draw a streak across the screen.
        TrailRenderer.Clear();
    }
}
