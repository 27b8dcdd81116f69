using UnityEngine;

public class DrawTrail : MonoBehaviour
{
    Material trail;
    Material background;
    public Shader trailShader;
    public RenderTexture trailTexture;
    
    public float trailWidth = 75;
    [Range(0.0f, 0.9f)]
    public float trailTightness = 0.5f;
    [Range(0.0f, 0.99f)]
    public float trailFadeout = 0.5f;

    Transform playerPos;
    RaycastHit hit;

    int layer;

    // Start is called before the first frame update
    void Start()
    {
        background = GetComponent<MeshRenderer>().material;
        // 512x512 with no depth buffer. The background's _TrailTex and the trail material's input
        // are this one buffer.
        trailTexture = new RenderTexture(512, 512, 0);
        background.SetTexture("_TrailTex", trailTexture);

        playerPos = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>().GetChild(0);

        trail = new Material(trailShader);
        trail.SetTexture("_TrailTex", trailTexture);
        trail.SetColor("_Color", Color.green);
        layer = LayerMask.GetMask("Background");

        trail.SetFloat("_TrailWidth", trailWidth);
        trail.SetFloat("_TrailTightness", trailTightness);
        trail.SetFloat("_TrailFadeout", trailFadeout);
        background.SetFloat("_TrailFadeout", trailFadeout);
    }

    // Update is called once per frame
    void Update()
    {
        Debug.DrawRay(playerPos.position, 2 * Vector3.forward, Color.green);

        // Ray of length 1 along +Z from the player's first child, masked to the Background layer.
        // textureCoord only holds real UVs when the hit collider is a MeshCollider.
        if (Physics.Raycast(playerPos.position, Vector3.forward, out hit, 1f, layer))
        {
            trail.SetFloat("_PositionX", hit.textureCoord.x);
            trail.SetFloat("_PositionY", hit.textureCoord.y);

            background.SetFloat("_PositionX", hit.textureCoord.x);
            background.SetFloat("_PositionY", hit.textureCoord.y);
            // Blits the texture through the trail material into a temporary one and copies that
            // back, so each frame builds on the previous frame's trail.
            RenderTexture temp = RenderTexture.GetTemporary(trailTexture.width, trailTexture.height, 0);
            Graphics.Blit(trailTexture, temp, trail);
            Graphics.Blit(temp, trailTexture);
            RenderTexture.ReleaseTemporary(temp);
        }
    }

    void OnDestroy()
    {
        // Releases the texture and material that Start created.
        Destroy(trailTexture);
        Destroy(trail);
    }

    void OnGUI()
    {
    }
}
