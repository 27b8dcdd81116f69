/*
 * A projectile that flies in a set direction at speed units per second and removes itself once it
 * leaves the play area.
 */
using UnityEngine;

public class ProjectileEnemy : MonoBehaviour
{
    Vector3 moveDir;
    [SerializeField]
    float speed;
    Material mat;

    void Start()
    {
        mat = GetComponent<MeshRenderer>().material;

        // The noise scrolls against the flight direction, so moveDir must be set before Start
        // runs.
        mat.SetFloat("_NoiseSpeedX", -moveDir.x);
        mat.SetFloat("_NoiseSpeedY", -moveDir.y);

        transform.rotation = Quaternion.Euler(new Vector3(90, transform.rotation.y, transform.rotation.z));
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so the distance covered per second
        // is speed.
        transform.Translate(moveDir * speed * Time.deltaTime, Space.World);

        if(transform.position.x > GameManager.Instance.GetPlayAreaHighX() || 
            transform.position.x < GameManager.Instance.GetPlayAreaLowX() ||
            transform.position.y > GameManager.Instance.GetPlayAreaHighY() ||
            transform.position.y < GameManager.Instance.GetPlayAreaLowY())
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // The material copy taken in Start is this projectile's own.
        Destroy(mat);
    }

    public void SetMoveDir(Vector3 moveDirection)
    {
        moveDir = moveDirection;
    }
}
