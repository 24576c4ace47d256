/*
 * Each physics step, this keeps a 2D body's spin speed between MinAnguarSpeed and MaxAngularSpeed
 * without changing its direction.
 */
using UnityEngine;

public class BoomerangMinSpeed : MonoBehaviour
{
    public float MinAnguarSpeed;
    public float MaxAngularSpeed;
    Rigidbody2D rigid;

    void Start()
    {
        rigid = GetComponent<Rigidbody2D>();
    }


    void FixedUpdate()
    {
        // For example, -50 with a minimum of 100 becomes -100, and zero spin becomes positive
        // because Mathf.Sign(0) returns 1.
        rigid.angularVelocity = Mathf.Sign(rigid.angularVelocity) * Mathf.Clamp(Mathf.Abs(rigid.angularVelocity), MinAnguarSpeed, MaxAngularSpeed);
    }
}
