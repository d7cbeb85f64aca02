/*
 * Tracks rigidbodies tagged enemyTag that are inside this trigger, and on AttackSpecial pushes
 * each one horizontally away from owner with an impulse. Enter and exit events keep the set
 * current; kinematic bodies can be skipped and velocities zeroed before the push.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponKnockback3D : MonoBehaviour
{
    [SerializeField] private string enemyTag = "Enemy";

    [Header("Setup")]
    [SerializeField] private Transform owner;

    [Header("Knockback")]
    [SerializeField] private float knockbackImpulse = 10f;
    [SerializeField] private float upwardImpulse = 0f;
    [SerializeField] private bool ignoreKinematic = true;
    [SerializeField] private bool clearVelocityBeforePush = true;

    private readonly HashSet<Rigidbody> targets = new HashSet<Rigidbody>();

    /// <summary>
    /// Reset runs when the component is added or reset in the editor; it makes a SphereCollider
    /// here a trigger so the enter and exit callbacks fire.
    /// </summary>
    private void Reset()
    {
        var sc = GetComponent<SphereCollider>();
        if (sc != null) sc.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (string.IsNullOrEmpty(enemyTag)) return;
        if (!other.CompareTag(enemyTag)) return;

        Rigidbody rb = other.attachedRigidbody;
        if (rb == null) rb = other.GetComponent<Rigidbody>();
        if (rb == null) return;

        targets.Add(rb);
    }

    private void OnTriggerExit(Collider other)
    {
        if (string.IsNullOrEmpty(enemyTag)) return;
        if (!other.CompareTag(enemyTag)) return;

        Rigidbody rb = other.attachedRigidbody;
        if (rb == null) rb = other.GetComponent<Rigidbody>();
        if (rb == null) return;

        targets.Remove(rb);
    }

    public void AttackSpecial()
    {
        if (owner == null) owner = transform;

        // juntar null para limpiar después
        List<Rigidbody> nulls = null;

        foreach (var rb in targets)
        {
            // Destroyed bodies compare equal to null; they are gathered and removed after the
            // loop, since a HashSet cannot change while it is enumerated.
            if (rb == null)
            {
                if (nulls == null) nulls = new List<Rigidbody>();
                nulls.Add(rb);
                continue;
            }

            if (ignoreKinematic && rb.isKinematic) continue;

            Vector3 dir = rb.worldCenterOfMass - owner.position;
            dir.y = 0f;
            // Flattening y keeps the push horizontal; a target straight above the owner, e.g.
            // offset (0, 2, 0), flattens to zero and is pushed along owner.forward instead.
            if (dir.sqrMagnitude < 0.0001f) dir = owner.forward;
            dir.Normalize();

            if (clearVelocityBeforePush)
                rb.linearVelocity = Vector3.zero;

            Vector3 force = dir * knockbackImpulse + Vector3.up * upwardImpulse;
            rb.AddForce(force, ForceMode.Impulse);
        }

        if (nulls != null)
        {
            for (int i = 0; i < nulls.Count; i++) targets.Remove(nulls[i]);
        }
    }
}
