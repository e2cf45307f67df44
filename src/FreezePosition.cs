using UnityEngine;

public class FreezePosition : MonoBehaviour
{
	Vector3 m_OrginalPosition;

    /// <summary>
    /// Saves the world position once; LateUpdate then sets it back every frame, undoing any
    /// movement made earlier in that frame.
    /// </summary>
    void Start()
    {
        m_OrginalPosition = transform.position;
    }

    void LateUpdate()
    {
        transform.position = m_OrginalPosition;
    }
}
