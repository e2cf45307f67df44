using UnityEngine;

/// Attach to a renderer to set a specific render queue for its material.
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
    [SerializeField]
    protected int[] m_queues = new int[]{3000};

    protected void Awake ()
    {
        // Reading materials gives this renderer its own material instances, so shared materials
        // keep their queue.
        var mats = GetComponent<Renderer>().materials;
        // Extra materials or extra queue values beyond the shorter array are left unchanged.
        for (var i = 0; i < mats.Length && i < m_queues.Length; i++){
            mats[i].renderQueue = m_queues[i];
        }
    }
}
