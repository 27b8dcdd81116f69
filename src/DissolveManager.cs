/*
 * While Animate is set, drives the material's dissolve value from a sine of elapsed time and
 * destroys the object after a third of a second of animating.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DissolveManager : MonoBehaviour
{
    public bool Animate;
    MeshRenderer rend;
    float timeAlive;

    void Start()
    {
        rend = GetComponent<MeshRenderer>();
        timeAlive = 0;
    }

    void Update()
    {
        if (Animate)
        {
            rend.material.SetFloat("_Dissolve", Mathf.Sin(timeAlive) * 3.0f);
            timeAlive += Time.deltaTime;
        }
        if (timeAlive > 0.333333333f)
        {
            Destroy(gameObject);
        }
    }
}
