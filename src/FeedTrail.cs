using UnityEngine;

public class FeedTrail : MonoBehaviour
{
    public Material trailMaterial;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Sends world X and Y every frame, so the material receives positions in world units.
        trailMaterial.SetFloat("_PositionX", transform.position.x);
        trailMaterial.SetFloat("_PositionY", transform.position.y);
    }
}
