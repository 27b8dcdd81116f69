/*
 * An enemy that drifts in a straight line in a random direction of the plane, set once at
 * initialisation, moving moveSpeed units each frame it is active.
 */
using UnityEngine;

public class EnemyAsteriod : Enemy
{
    [Header("Movement Settings")]
    private Vector3 moveDirection;
    [SerializeField]
    private float moveSpeed = 0.05f;

    public override void InitializeEnemy()
    {
        enemyTypeIndex = EnemyManager.Instance.ASTERIOD();

        moveDirection = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f).normalized;
        transform.LookAt(transform.position + moveDirection);
        transform.Rotate(new Vector3(0f, 0f, 1f), -90f);
    }

    public override void Action()
    {
        transform.position = transform.position + moveDirection * moveSpeed;
    }
}
