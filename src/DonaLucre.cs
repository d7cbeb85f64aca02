/*
 * Drives a ranged enemy that chases the player over the NavMesh and, when in range with a clear
 * line of sight, triggers attack or special animations. The bullets themselves are spawned by
 * ShootAttack and ShootSpecial. Each frame Update halts while the player is inside, binds Target
 * by tag, keeps the agent on the NavMesh, then fires or chases. isCooldownSpecial opens with the
 * special, and a coroutine restores it after a random delay. Both shoot methods aim at the mouse
 * when playerInside and at the player otherwise, flatten the shot onto the ground plane, then
 * spawn a prefab given this object's tag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class DonaLucre : Enemy
{
    /// <summary>
    /// Spawn point for both bullet kinds; when unassigned, both shoot methods return without
    /// firing.
    /// </summary>
    [SerializeField] private Transform bulletSpawn;
    private Transform Target;
    [Header("Vision")]
    public LayerMask ObstacleLayer;
    private NavMeshAgent m_Agent;
    [Header("Attack")]
    public float AttackDistance = 2f;
    public float RaycastHeight = 1f;
    [SerializeField] private Bullet_Doña bulletPrefab;
    [SerializeField] private Lucre_Special_Bullet specialPrefab;
    /// <summary>
    /// True at start, so the first in-range frame uses the special.
    /// </summary>
    public bool isCooldownSpecial = true;

    private Coroutine _specialCdRoutine;

    [Header("NavMesh Fix")]
    public float snapToNavMeshDistance = 2f;
    public string playerTagFallback = "Player";
    private void Start()
    {
        m_Agent = GetComponent<NavMeshAgent>();
        // The agent moves the body but is told not to rotate it.
        m_Agent.updateRotation = false;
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
                // Halting and clearing the path stops the agent from moving a body the player is
                // inside.
                m_Agent.isStopped = true;
                m_Agent.ResetPath();
            }
            return;
        }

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
            // The agent stops in place, then the special is used if the flag is set and Attack
            // from Enemy otherwise. DoSpecial and DoAttack here only start animations and sounds.
            m_Agent.isStopped = true;
            animator.SetBool("Run", false);
            if (isCooldownSpecial)
            {
                DoSpecialWithCooldown(PlayerDirection.normalized);
            }
            else
            {
                Attack(PlayerDirection.normalized);
            }

        }
        else
        {
            // Perseguir
            m_Agent.isStopped = false;
            m_Agent.SetDestination(Target.position);
            // Run is on only with a ready path and speed above 0.1 units per second.
            bool isMoving = m_Agent.hasPath && !m_Agent.pathPending && m_Agent.velocity.sqrMagnitude > 0.01f;
            animator.SetBool("Run", isMoving);
        }
    }


    private void TryBindPlayer()
    {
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

    public override void Move(Vector3 direction)
    {
        base.Move(direction);

        //move from EnemyMove
        bool isMoving = direction.sqrMagnitude > 0.0001f;
        animator.SetBool("Run", isMoving);

    }

    private void DoSpecialWithCooldown(Vector3 direction)
    {
        // Lanza la habilidad y marca cooldown
        Special(direction);
        // Cleared right after Special so later in-range frames use Attack; an older cooldown
        // coroutine is stopped so only one restores the flag.
        isCooldownSpecial = false;
        if (_specialCdRoutine != null) StopCoroutine(_specialCdRoutine);
        _specialCdRoutine = StartCoroutine(CooldownSpecialRoutine());
    }

    private IEnumerator CooldownSpecialRoutine()
    {
        // The delay lies between _specialCooldown and two seconds more; with _specialCooldown 4 it
        // is 4 to 6 seconds.
        float randomTime = Random.Range(_specialCooldown, _specialCooldown + 2f);
        yield return new WaitForSeconds(randomTime);
        isCooldownSpecial = true;
        _specialCdRoutine = null;
    }

    private bool HasLineOfSightToTarget()
    {
        Vector3 origin = transform.position + Vector3.up * RaycastHeight;
        Vector3 targetPos = Target.position + Vector3.up * RaycastHeight;
        Vector3 dir = targetPos - origin;
        float dist = dir.magnitude;
        if (dist <= 0.001f) return true;
        dir /= dist;

        // Desde esa posición se dispara hacia el jugador una línea; si no golpea ningún collider que pertenezca a capas de “obstáculo” en esa distancia, hay visión directa.
        return !Physics.Raycast(origin, dir, dist, ObstacleLayer, QueryTriggerInteraction.Ignore);
    }

    protected override void DoAttack(Vector3 direction)
    {
        animator.SetTrigger("Attack");
        SoundManager.Instance.PlayLucreAttack();
    }

    /// <summary>
    /// Aims at MousePosition while playerInside and at the player otherwise. Zeroing both
    /// targetPos.y and dir.y keeps the bullet level whatever the spawn height.
    /// </summary>
    public void ShootAttack()
    {
        if (bulletSpawn == null)
      
            return;
        

        // Apuntar al mouse si el jugador esta dentro, al jugador si esta fuera
        Vector3 targetPos = playerInside ? MousePosition : player.transform.position;
        targetPos.y = 0;

        Vector3 dir = targetPos - bulletSpawn.position;
        dir.y = 0;
        // If the target sits on the spawn point the direction is under 0.01 long, so Vector3.right
        // is used instead to give Normalize a usable vector.
        if (dir.sqrMagnitude < 0.0001f) dir = Vector3.right;
        dir.Normalize();

        // The bullet gets the unit direction through SetSpeed and this object's tag as its Tag.
        Bullet_Doña b = Instantiate(bulletPrefab, bulletSpawn.position, transform.rotation);
        b.SetSpeed(dir);
        b.Tag = tag;
    }

    /// <summary>
    /// Aims exactly as ShootAttack does but spawns specialPrefab.
    /// </summary>
    public void ShootSpecial()
    {
        if (bulletSpawn == null)

            return;


        // Apuntar al mouse si el jugador esta dentro, al jugador si esta fuera
        Vector3 targetPos = playerInside ? MousePosition : player.transform.position;
        targetPos.y = 0;

        Vector3 dir = targetPos - bulletSpawn.position;
        dir.y = 0;
        if (dir.sqrMagnitude < 0.0001f) dir = Vector3.right;
        dir.Normalize();

        Lucre_Special_Bullet b = Instantiate(specialPrefab, bulletSpawn.position, transform.rotation);
        b.SetSpeed(dir);
        b.Tag = tag;
    }

    protected override void DoSpecial(Vector3 direction)
    {
        animator.SetTrigger("Special");
        SoundManager.Instance.PlayLucreSpecial();
        
    }

    

    protected override void UpdatePlayer(GameObject p)
    {
        base.UpdatePlayer(p);
        // A null player clears Target, sending Update back to the tag search.
        Target = p != null ? p.transform : null;
    }

    public override void OnBodyChange()
    {
        base.OnBodyChange();

        if (m_Agent != null)
        {
            // Disabling the agent makes Update return at its enabled check, ending the AI chase.
            m_Agent.enabled = false;
        }
      
        animator.SetBool("Run", false);
    }

    private void OnDrawGizmosSelected()
    {
        // In the editor, draws the line-of-sight ray and the AttackDistance sphere for the
        // selected object.
        if (Target == null) return;
        Gizmos.color = Color.yellow;
        Vector3 origin = transform.position + Vector3.up * RaycastHeight;
        Vector3 targetPos = Target.position + Vector3.up * RaycastHeight;
        Gizmos.DrawLine(origin, targetPos);
        Gizmos.DrawWireSphere(transform.position, AttackDistance);
    }
}
