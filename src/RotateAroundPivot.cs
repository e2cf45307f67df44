/*
 * Rolls the object over one edge with the arrow keys: each roll turns 90 degrees about a pivot
 * half a unit toward the move direction and half a unit down, then sets the final position and
 * rotation. A lock prevents a new roll from starting until the current one completes. C applies
 * the same rounding without moving.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class RotateAroundPivot : MonoBehaviour
{
    public bool IsKinematicMovement = false;
    private bool m_Locked;

    private Vector3 m_TargetRotation;
    [SerializeField]
    public float Duration = .2f;
    private Rigidbody m_Rigidbody;

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow)) 
        {
            // Example: at (0, 0.5, 0) a right roll pivots around (0.5, 0, 0) and ends at (1, 0.5,
            // 0).
            m_TargetRotation = transform.position + Vector3.right/2 + new Vector3(0, -0.5f, 0);
            DoRotateAround(m_TargetRotation, Vector3.forward, -90f, Duration,transform.position + Vector3.right);
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            m_TargetRotation = transform.position - Vector3.right/2 + new Vector3(0, -0.5f, 0);
            DoRotateAround(m_TargetRotation, Vector3.forward, 90f, Duration, transform.position - Vector3.right);
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            m_TargetRotation = transform.position + Vector3.forward/2 + new Vector3(0, -0.5f, 0);
            DoRotateAround(m_TargetRotation,Vector3.right, 90f, Duration, transform.position + Vector3.forward);
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            m_TargetRotation = transform.position - Vector3.forward / 2 + new Vector3(0, -0.5f, 0);
            DoRotateAround(m_TargetRotation,Vector3.right, -90f, Duration, transform.position - Vector3.forward);
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            // Applies the same rounding as the end of a roll, for recovering from drift by hand.
            transform.position = transform.position.Round();
            transform.rotation = Quaternion.Euler(transform.eulerAngles.RoundAngle(90));
        }

    }

    private void DoRotateAround(Vector3 i_Pivot, Vector3 i_Axis, float i_Angle, float i_Duration, Vector3 i_FinalPosition)
    {
        if (!m_Locked)
        {
            // The lock is released only in OnComplete, so key presses during a roll are ignored.
            m_Locked = true;
            float elapsed = 0;
            float rotated = 0;

            if (IsKinematicMovement)
            {
                // Making the body kinematic keeps physics from fighting the direct transform
                // changes while rolling.
                m_Rigidbody.interpolation = RigidbodyInterpolation.None;
                m_Rigidbody.isKinematic = true;
            }
           
            // The setter ignores the interpolated value x; the tween only serves to call the
            // setter on each update for i_Duration seconds and to fire OnComplete.
            DOTween.To(() => transform.rotation, x =>
            {
                // Constant rate: 90 degrees over 0.2 seconds at a 0.02 second frame is 9 degrees
                // per update.
                var step = (i_Angle / i_Duration) * Time.deltaTime;
                if (elapsed + Time.deltaTime >= i_Duration)
                {
                    // On the last update the step is whatever remains, so the total rotation adds
                    // up to exactly i_Angle.
                    step = i_Angle - rotated;
                }
                transform.RotateAround(i_Pivot, i_Axis, step);
                elapsed += Time.deltaTime;
                rotated += step;
               
            }, i_FinalPosition, i_Duration).OnComplete(() =>
            {
                if (IsKinematicMovement)
                {
                    m_Rigidbody.isKinematic = false;
                    m_Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                }
                // The precomputed destination and rounded angles override whatever the frame
                // stepping produced.
                transform.position = i_FinalPosition.Round();
                transform.rotation = Quaternion.Euler(transform.eulerAngles.RoundAngle(i_Angle));
                m_Locked = false;
            }).SetTarget(transform).SetEase(Ease.Flash);
        }
    }

    /// <summary>
    /// Frame-driven coroutine form of the same roll: it steps per frame with the same remainder
    /// rule, sets the unrounded final position, and leaves the rotation as stepped.
    /// </summary>
    private IEnumerator RotateAround(Vector3 i_Pivot, Vector3 i_Axis, float i_Angle, float i_Duration, Vector3 i_FinalPosition)
    {
        if (!m_Locked)
        {
            m_Locked = true;
            float elapsed = 0;
            float rotated = 0;
            if (IsKinematicMovement)
            {
                m_Rigidbody.interpolation = RigidbodyInterpolation.None;
                m_Rigidbody.isKinematic = true;
            }
            while (elapsed < i_Duration)
            {
                Debug.LogError(Time.deltaTime);
                var step = (i_Angle / i_Duration) * Time.deltaTime;
                if (elapsed + Time.deltaTime >= i_Duration)
                {
                    step = i_Angle - rotated;
                }
                transform.RotateAround(i_Pivot, i_Axis, step);
                elapsed += Time.deltaTime;
                rotated += step;
                yield return null;
            }
            if (IsKinematicMovement)
            {
                m_Rigidbody.isKinematic = false;
                m_Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            }
            transform.position = i_FinalPosition;
            m_Locked = false;
        }
    }

    /// <summary>
    /// Rotates a rigidbody around origin through MovePosition and MoveRotation on each fixed step.
    /// It has no remainder step, so the total angle matches only when the duration is a multiple of
    /// fixedDeltaTime.
    /// </summary>
    private IEnumerator rotateRigidBodyAroundPointBy(Rigidbody rb, Vector3 origin, Vector3 axis, float angle, float i_Duration)
    {
        float elapsed = 0;

        while (elapsed < i_Duration)
        {
            var angleStep = (angle / i_Duration) * Time.fixedDeltaTime;
            Quaternion q = Quaternion.AngleAxis(angleStep, axis);
            rb.MovePosition(q * (rb.transform.position - origin) + origin);
            rb.MoveRotation(q * rb.transform.rotation);
            yield return new WaitForFixedUpdate();
            elapsed += Time.fixedDeltaTime;
        }
    }
}
