using UnityEngine;

public class SpawnAnimation : MonoBehaviour
{
    Material mat;
    float duration;
    float timeAlive;

    public void StartAnimation(float duration)
    {
        // Called right after Instantiate, before Start, so it takes the material here.
        mat = GetComponent<MeshRenderer>().material;
        this.duration = duration;
        timeAlive = 0f;
        mat.SetFloat("_Progress", 0f);
    }

    void Update()
    {
        // _Progress runs from 0 to 1 over duration. EnemyManager removes the object.
        timeAlive += Time.deltaTime;
        mat.SetFloat("_Progress", Mathf.Clamp01(timeAlive / duration));
    }
}
