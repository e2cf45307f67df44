using UnityEngine;

public class collided : MonoBehaviour {


    public Material shader;

   
    public Renderer mesh;


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Reading mesh.material gives this renderer its own material instance, so only this object
    /// turns blue.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        Material tmpMat = mesh.material;  // First get the instance's material into an usable variable.
        tmpMat.color = Color.blue; ;
        mesh.material= tmpMat;  // Finalize by pushing the material back into the renderer.
    }
}
