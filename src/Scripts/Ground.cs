/*
 * Raises OnCollisionGround for any object tagged Enemy that touches this object, through either a
 * solid collision or a trigger. Objects with other tags are ignored.
 */
using System;
using UnityEngine;

/// <summary>
/// 地面：掉下来的糖果（tag为Enemy）碰到地面
/// </summary>
public class Ground : MonoBehaviour
{
    public event Action<GameObject> OnCollisionGround;

    void OnCollisionEnter2D(Collision2D collision)
    {
        HitGround(collision.gameObject);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        HitGround(other.gameObject);
    }

    private void HitGround(GameObject go)
    {
        if (!go.CompareTag("Enemy"))
            return;
        if (OnCollisionGround != null)
            OnCollisionGround(go);
    }
}
