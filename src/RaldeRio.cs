/*
 * Drives a ranged enemy with no special move: it chases the player over the NavMesh and, once in
 * range with a clear line of sight, stands still and calls Attack. DoAttack only triggers the
 * attack animation, while Shoot spawns the bullet. Start makes the Rigidbody kinematic so only the
 * agent moves the body. OnBodyChange reverses that and disables the agent, handing movement to
 * physics. Update guards in a fixed order: halt while the player is inside, require an enabled
 * agent, bind Target by tag, snap onto the NavMesh.
 */
using UnityEngine;
using UnityEngine.AI;


public class RaldeRio : Enemy
{
    private Transform Target;
    [SerializeField] private Transform bulletSpawn;
    [Header("Vision")]
    public LayerMask ObstacleLayer;
    private NavMeshAgent m_Agent;

    /// <summary>
    /// Rigidbody on this object, kept apart from the inherited rb, which OnBodyChange also
    /// releases.
    /// </summary>
    private Rigidbody m_Rb;
    [Header("Attack")]
    public float AttackDistance = 2f;
    public float RaycastHeight = 1f;
    [SerializeField] private Bullet_RaldeRio bulletPrefab;

    [Header("NavMesh Fix")]
    public float snapToNavMeshDistance = 2f;
    public string playerTagFallback = "Player";

    private void Start()
    {
        m_Agent = GetComponent<NavMeshAgent>();
        m_Rb = GetComponent<Rigidbody>();
        if (m_Agent != null) m_Agent.updateRotation = false;
        if (m_Rb != null)
        {
            // Kinematic while the agent drives movement so physics forces do not fight it;
            // freezeRotation keeps collisions from tipping the body.
            m_Rb.isKinematic = true;
            m_Rb.freezeRotation = true;
        }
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
                m_Agent.isStopped = true;
                // Halting and clearing the path keeps the agent still while the player is inside.
                m_Agent.ResetPath();
            }
            return;
        }

        // Guardas para evitar seguir lógica si no corresponde
        if (m_Agent == null) return;
        if (!m_Agent.enabled) return;
        if (Target == null)
        {
            // Retried every frame until an object with playerTagFallback exists.
            TryBindPlayer();
            if (Target == null) return;
        }
        if (!m_Agent.isOnNavMesh)
        {
            SnapToNavMesh();
            if (!m_Agent.isOnNavMesh) return;
        }

        // Atacar si está cerca y con LOS; en caso contrario perseguir
        if (PlayerDistance < AttackDistance && HasLineOfSightToTarget())
        {
            // isStopped is written only when it changes, and Attack is called on every frame spent
            // in range.
            if (!m_Agent.isStopped) m_Agent.isStopped = true;
            animator.SetBool("Run", false);
            // Usa cooldown reutilizando EnemyMove.Attack
            Attack(PlayerDirection.normalized);
        }
        else
        {
            if (m_Agent.isStopped) m_Agent.isStopped = false;
            m_Agent.SetDestination(Target.position);
            // Run is on only with a ready path and speed above 0.1 units per second.
            bool isMoving = m_Agent.hasPath && !m_Agent.pathPending && m_Agent.velocity.sqrMagnitude > 0.01f;
            animator.SetBool("Run", isMoving);
        }
    }


    public override void Move(Vector3 direction)
    {
        base.Move(direction);

        //move from EnemyMove
        bool isMoving = direction.sqrMagnitude > 0.0001f;
        animator.SetBool("Run", isMoving);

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

    private bool HasLineOfSightToTarget()
    {
        Vector3 origin = transform.position + Vector3.up * RaycastHeight;
        Vector3 targetPos = Target.position + Vector3.up * RaycastHeight;
        Vector3 dir = targetPos - origin;
        float dist = dir.magnitude;
        // Near-coincident points count as visible, which avoids dividing by a zero length.
        if (dist <= 0.001f) return true;
        dir /= dist;

        // Desde esa posición se dispara hacia el jugador una línea; si no golpea ningún collider que pertenezca a capas de “obstáculo” en esa distancia, hay visión directa.
        return !Physics.Raycast(origin, dir, dist, ObstacleLayer, QueryTriggerInteraction.Ignore);
    }

    protected override void DoAttack(Vector3 direction)
    {
        animator.SetTrigger("Attack");
      
    }

    public void Shoot()
    {
        // Nothing is fired without a spawn point or, when the player is outside, without a player.
        if (bulletSpawn == null)
           
            return;
        

        // Apuntar al mouse si el jugador esta dentro, al jugador si esta fuera
        Vector3 targetPos;
        if (playerInside)
        {
            targetPos = MousePosition;
        }
        else
        {
            if (player == null) return;
            targetPos = player.transform.position;
        }
        // Zeroing targetPos.y here and dir.y below keeps the shot level whatever the spawn height.
        targetPos.y = 0;

        Vector3 dir = targetPos - bulletSpawn.position;
        dir.y = 0;
        // A target on the spawn point gives a near-zero direction, so Vector3.right is used
        // instead.
        if (dir.sqrMagnitude < 0.0001f) dir = Vector3.right;
        dir.Normalize();

        SoundManager.Instance.PlayBalaDisparo();

        // The bullet gets the unit direction through SetSpeed and this object's tag as its Tag.
        Bullet_RaldeRio b = Instantiate(bulletPrefab, bulletSpawn.position, transform.rotation);
        b.SetSpeed(dir);
        b.Tag = tag;
    }

    protected override void UpdatePlayer(GameObject p)
    {
        base.UpdatePlayer(p);
        // A null player leaves the old Target in place, so Update keeps chasing that transform.
        if (p != null)
        {
            Target = p.transform;
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Dibujar línea de visión para depurar
        if (Target == null) return;
        Gizmos.color = Color.yellow;
        Vector3 origin = transform.position + Vector3.up * RaycastHeight;
        Vector3 targetPos = Target.position + Vector3.up * RaycastHeight;
        Gizmos.DrawLine(origin, targetPos);
        Gizmos.DrawWireSphere(transform.position, AttackDistance);
    }

    public override void OnBodyChange()
    {
        base.OnBodyChange();

        if (m_Agent != null)
        {
            // With the agent disabled, Update returns at its enabled check.
            m_Agent.enabled = false;
        }
        if (m_Rb != null)
        {
            // Both the local Rigidbody and the inherited rb are made non-kinematic so physics
            // moves the body once the agent is off.
            m_Rb.isKinematic = false;
        }
        // Asegurar rigidbody principal en kinematic false
        if (rb != null)
        {
            rb.isKinematic = false;
        }
        animator.SetBool("Run", false);
    }
}
