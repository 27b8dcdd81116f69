/*
 * Drives an edge-pulse effect on this object's material. Each frame it passes the player position
 * to the shader, and after StartAnimation it widens an inner and an outer radius for duration
 * seconds. When the pulse ends, the shader values are zeroed and the pulse colour shifts from blue
 * toward red for the next pulse.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyIncreaseAnimation : MonoBehaviour
{
    Material mat;

    [Header("Pulse Settings")]
    [SerializeField]
    Color pulseColor;
    [SerializeField]
    float pulseColorTintPerIncrease = 1.2f;
    [SerializeField]
    float startRadius = 1f;
    [SerializeField]
    float endRadius = 2.0f;
    [SerializeField]
    float outerCircleToInnerSpeed = 2f;
    [SerializeField]
    float duration = 1f;
    [SerializeField]
    float pulseIntensity = 0.7f;

    bool isAnimating = false;
    float curTime;
    float radiusChangePerSecond;


    void Start()
    {
        mat = gameObject.GetComponent<MeshRenderer>().material;
        mat.SetFloat("_EdgePulseMaxRadius", 0f);
        mat.SetFloat("_EdgePulseMinRadius", 0f);
        mat.SetFloat("_EdgePulseIntensity", 0f);
        mat.SetColor("_EdgePulseColor", pulseColor);
    }

    private void LateUpdate()
    {
        Vector3 ppos = GameManager.Instance.GetPlayerPosition();
        // Maps -10..10 onto 0..1: x = -10 gives 0, and x = 0 gives 0.5.
        ppos.x = (ppos.x + 10f) / 20f;
        ppos.y = (ppos.y + 10f) / 20f;
        ppos.z = 0;
        mat.SetVector("_PlayerPosScreen", ppos);

        if(isAnimating)
        {
            if(curTime >= duration)
            {
                isAnimating = false;
                curTime = 0;
                Start();

                DifficultyIncrease();
            }
            else
            {
                curTime += Time.deltaTime;
                // The inner radius reaches endRadius at duration, and the outer radius grows
                // outerCircleToInnerSpeed times faster, so at 0.5 s the defaults give an inner
                // radius of 1.5 and an outer radius of 2.
                float maxRadius = startRadius + curTime * outerCircleToInnerSpeed * radiusChangePerSecond;
                float minRadius = startRadius + curTime * radiusChangePerSecond;
                mat.SetFloat("_EdgePulseMaxRadius", maxRadius);
                mat.SetFloat("_EdgePulseMinRadius", minRadius);
            }
        }
    }

    public void StartAnimation()
    {
        mat.SetFloat("_EdgePulseIntensity", pulseIntensity);
        radiusChangePerSecond = ((endRadius - startRadius) / duration);
        isAnimating = true;
        curTime = 0f;
    }

    public void DifficultyIncrease()
    {
        // Red rises by its gap to 1 times the factor, and blue falls by the same amount: r 0.5
        // gives +0.6.
        float amountToIncrease = (1f - pulseColor.r) * pulseColorTintPerIncrease;
        pulseColor.r += amountToIncrease; 
        pulseColor.b -= amountToIncrease;
        mat.SetColor("_EdgePulseColor", pulseColor);
    }
}
