/*
 * An enemy that heads toward the player's position, re-aiming on a timer and pausing briefly each
 * time it turns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHoming : Enemy
{
    [Header("Movement Settings")]
    private Vector3 moveDirection;
    [SerializeField]
    private float moveSpeed = 0.065f;
    [SerializeField]
    private float homingUpdateFrequency = 1.75f;
    [SerializeField]
    private float homingUpdateWait = 0.35f;
    bool isWaiting;

    public override void InitializeEnemy()
    {
        enemyTypeIndex = EnemyManager.Instance.HOMING();

        UpdateMoveDirection();

        StartCoroutine(UpdateHomingCycle());
    }

    public override void Action()
    {
        if(!isFrozen && !isWaiting)
        {
            Move();
        }
    }

    void Move()
    {
        transform.position = transform.position + moveDirection * moveSpeed;
    }

    IEnumerator UpdateHomingCycle()
    {
        // With the defaults it moves for 1.75 s, stops for 0.35 s while turned toward the player,
        // then repeats. The loop ends for good if it finds the enemy frozen.
        while(!isFrozen)
        {
            yield return new WaitForSeconds(homingUpdateFrequency);
            isWaiting = true;
            UpdateMoveDirection();
            yield return new WaitForSeconds(homingUpdateWait);
            isWaiting = false;
        }
    }

    void UpdateMoveDirection()
    {
        moveDirection = (GameManager.Instance.GetPlayerPosition() - transform.position).normalized;
        transform.LookAt(GameManager.Instance.GetPlayerPosition());
        // These turns align the model after LookAt. Move uses moveDirection, not the facing.
        transform.Rotate(new Vector3(0f, 0f, 1f), -90f);
        transform.Rotate(new Vector3(0f, 1f, 0f), 180f);
    }
}
