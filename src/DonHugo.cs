/*
 * Drives a melee enemy that chases the player over the NavMesh. Once it is within AttackDistance
 * and a ray to the player hits no obstacle, it stands still and uses either its special or its
 * normal attack. Each frame Update works through a chain of guards: it halts while the player is
 * inside, requires an enabled agent, binds Target by tag, snaps onto the NavMesh, and only then
 * attacks or chases. isCooldownSpecial is shared with a coroutine that sets it back after a random
 * delay, so each special is followed by normal attacks until that delay ends. AnimSpecial fires
 * the knockback component found in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;

public class DonHugo : Enemy
{
    private Transform Target;
    [Header("Vision")]
    public LayerMask ObstacleLayer;
    private NavMeshAgent m_Agent;
    [Header("Attack")]
    public float AttackDistance = 1f;
    public float RaycastHeight = 1f;
    /// <summary>
    /// Starts true, so the first time the player is in range the special is used before any normal
    /// attack.
    /// </summary>
    private bool isCooldownSpecial = true;

    [Header("Special")]
    public GameObject RangoSpecial;
    private WeaponKnockback3D knockback;
    private Coroutine _specialCdRoutine;

    /// <summary>
    /// Search radius in world units for SamplePosition; if no NavMesh lies that close the agent is
    /// not moved, and Update keeps returning early until a later snap succeeds.
    /// </summary>
    [Header("NavMesh Fix")]
    public float snapToNavMeshDistance = 2f;
    public string playerTagFallback = "Player";

    private void Start()
    {
        m_Agent = GetComponent<NavMeshAgent>();
        if (m_Agent != null)
        {
            // EnemyMove maneja rotación manual
            m_Agent.updateRotation = false;
        }

        if (RangoSpecial != null)
        {
            // Knockback is looked up on RangoSpecial first and then on any child; if neither has
            // one, AnimSpecial does nothing.
            knockback = RangoSpecial.GetComponent<WeaponKnockback3D>();
        }
        if (knockback == null)
        {
            knockback = GetComponentInChildren<WeaponKnockback3D>();
        }

        // Warp places the agent on the nearest sampled NavMesh point so SetDestination has a valid
        // start.
        SnapToNavMesh();
        TryBindPlayer();
    }

    private void Update()
    {
        // Si el jugador está dentro, detener y no ejecutar lógica
        if (playerInside)
        {
            if (m_Agent != null && m_Agent.enabled)
            {
                // Halting and clearing the path keeps the agent from moving a body the player is
                // inside; the chase resumes with a fresh destination once playerInside is false.
                m_Agent.isStopped = true;
                m_Agent.ResetPath();
            }
            return;
        }

        // OnBodyChange disables the agent, so from then on the AI logic stops here.
        if (m_Agent == null || !m_Agent.enabled) return;

        if (Target == null)
        {
            // Reintentar enlazar player cada frame hasta que exista
            TryBindPlayer();
            if (Target == null) return;
        }

        // Asegurar NavMesh antes de usar el agente
        if (!m_Agent.isOnNavMesh)
        {
            SnapToNavMesh();
            if (!m_Agent.isOnNavMesh) return;
        }

        // Attack si está cerca y con LOS
        if (PlayerDistance < AttackDistance && HasLineOfSightToTarget())
        {
            // The agent is halted before attacking. If isCooldownSpecial is set the special is
            // used and the flag drops; otherwise Attack from Enemy is called on every frame spent
            // in range.
            m_Agent.isStopped = true;
            animator.SetBool("Run", false);
            if (isCooldownSpecial)
                DoSpecialWithCooldown(PlayerDirection.normalized);
            else
                Attack(PlayerDirection.normalized);

        }
        else
        {
            // Perseguir
            m_Agent.isStopped = false;
            m_Agent.SetDestination(Target.position);
            // Run is on only when a computed path exists and speed is above 0.1 units per second
            // (squared 0.01), so it stays off while a path is pending or the agent is blocked.
            bool isMoving = m_Agent.hasPath && !m_Agent.pathPending && m_Agent.velocity.sqrMagnitude > 0.01f;
            animator.SetBool("Run", isMoving);
        }
    }

    private void TryBindPlayer()
    {
        // This runs every frame while Target is null, so a player without the tag leaves the enemy
        // idle.
        GameObject found = GameObject.FindGameObjectWithTag(playerTagFallback);
        if (found != null)
            UpdatePlayer(found);
    }

    private void SnapToNavMesh()
    {
        if (m_Agent == null) return;
        if (NavMesh.SamplePosition(transform.position, out var hit, snapToNavMeshDistance, NavMesh.AllAreas))
        {
            m_Agent.Warp(hit.position);
        }
    }

    private void DoSpecialWithCooldown(Vector3 direction)
    {
        // Lanza la habilidad y marca cooldown
        Special(direction);
        // The flag is cleared right after Special so the next in-range frame picks Attack. Any
        // older cooldown coroutine is stopped so only one can set the flag back.
        isCooldownSpecial = false;
        if (_specialCdRoutine != null) StopCoroutine(_specialCdRoutine);
        _specialCdRoutine = StartCoroutine(CooldownSpecialRoutine());
    }

    private IEnumerator CooldownSpecialRoutine()
    {
        // The float Random.Range picks a delay between _specialCooldown and two seconds more; with
        // _specialCooldown 3 the special returns after 3 to 5 seconds.
        float randomTime= Random.Range(_specialCooldown, _specialCooldown + 2f);
        yield return new WaitForSeconds(randomTime);
        isCooldownSpecial = true;
        _specialCdRoutine = null;
    }

    public override void Move(Vector3 direction)
    {
        base.Move(direction);

        // move from EnemyMove
        bool isMoving = direction.sqrMagnitude > 0.0001f;
        // A direction longer than 0.01 (squared 0.0001) counts as moving.
        animator.SetBool("Run", isMoving);
    }

    private bool HasLineOfSightToTarget()
    {
        // Both ends are raised by RaycastHeight so the ray runs between body heights rather than
        // along the ground. Target must be non-null, which Update ensures before calling.
        Vector3 origin = transform.position + Vector3.up * RaycastHeight;
        Vector3 targetPos = Target.position + Vector3.up * RaycastHeight;
        Vector3 dir = targetPos - origin;
        float dist = dir.magnitude;
        // Points this close count as visible, which also avoids dividing by a near-zero length.
        if (dist <= 0.001f) return true;
        dir /= dist;

        // Desde esa posición se dispara hacia el jugador una línea; si no golpea ningún collider que pertenezca a capas de “obstáculo” en esa distancia, hay visión directa.
        return !Physics.Raycast(origin, dir, dist, ObstacleLayer, QueryTriggerInteraction.Ignore);
    }

    protected override void DoAttack(Vector3 direction)
    {
        animator.SetTrigger("Attack");
        SoundManager.Instance.PlayDonHugoAtaque();
    }

    protected override void DoSpecial(Vector3 direction)
    {
        animator.SetTrigger("Special");
        SoundManager.Instance.PlayDonHugoSpecial();
        
    }
    /// <summary>
    /// Forwards to the knockback component's special attack and does nothing when none was found.
    /// </summary>
    public void AnimSpecial()
    {
        if (knockback != null)
        {
            knockback.AttackSpecial();
        }
    }

   
    protected override void UpdatePlayer(GameObject p)
    {
        base.UpdatePlayer(p);
        // A null player clears Target, so Update goes back to searching by tag.
        Target = p != null ? p.transform : null;
    }

    public override void OnBodyChange()
    {
        base.OnBodyChange();

        if (m_Agent != null)
        {
            // With the agent disabled, Update returns at its enabled check and the chase and
            // attack logic stop for this body.
            m_Agent.enabled = false;
        }
        if (_specialCdRoutine != null) StopCoroutine(_specialCdRoutine);
        animator.SetBool("Run", false);
    }
    private void OnDrawGizmosSelected()
    {
        // In the editor, draws the line-of-sight ray and a sphere of AttackDistance radius when
        // the object is selected.
        if (Target == null) return;
        Gizmos.color = Color.yellow;
        Vector3 origin = transform.position + Vector3.up * RaycastHeight;
        Vector3 targetPos = Target.position + Vector3.up * RaycastHeight;
        Gizmos.DrawLine(origin, targetPos);
        Gizmos.DrawWireSphere(transform.position, AttackDistance);
    }
}
