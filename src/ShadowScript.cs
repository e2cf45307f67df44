/*
 * At start, casts a ray downward from half a unit below the object against the Platform layer; on
 * a hit within 100 units it spawns the prefab there, parented to the platform.
 */
using UnityEngine;

public class ShadowScript : MonoBehaviour
{
    public GameObject Prefab;
    private GameObject m_Shadow;
    /// <summary>
    /// Lifts the shadow slightly so it does not z-fight with the surface.
    /// </summary>
    private Vector3 m_Offset = new Vector3(0, 0.01f, 0);

    private void Start()
    {
        Ray r = new Ray(transform.position - new Vector3(0, 0.5f, 0), -Vector3.up);
        if (Physics.Raycast(r, out RaycastHit hit, 100, LayerMask.GetMask(Enums.Layers.Platform.ToString())))
        {
            m_Shadow = Instantiate(Prefab);
            m_Shadow.transform.parent = hit.transform;
            m_Shadow.transform.position = hit.point + m_Offset;
        }
    }
}
