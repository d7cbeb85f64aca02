using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Charging enemy: shoots from an animation event, and its special is a dash during which GetDamage
/// is ignored.
/// </summary>
public class EnemyAlpha : Enemy
{
    [SerializeField]
    private float ShootCooldown = 1f;
    [SerializeField]
    private float ExtraSpeed = 10f;
    [SerializeField]
    private float RollTime;
    // Rastrear jugador con NavMeshAgent
    [Header("NAVMESH")]
    private Transform Target;
    [Header("Vision")]
    public LayerMask ObstacleLayer;
    private NavMeshAgent m_Agent;

    [Header("Attack")]
    public float AttackDistance = 2f;
    public float RaycastHeight = 1f;
    public bool isCooldownSpecial = true;

    private Coroutine _specialCdRoutine;
    private Coroutine _attackRoutine;

    [SerializeField] private Bullet bulletPrefab;
    [SerializeField] private Transform bulletSpawn;

    // Dash con AI: coroutine y colisiones
    private Coroutine _aiRollRoutine;
    private bool Roll;
    /// <summary>
    /// Holds the Inspector AttackDistance so ExitRoll can restore it after a dash shrinks it to
    /// 0.1.
    /// </summary>
    private float auxiliarRango;

    [Header("NavMesh Fix")]
    public float snapToNavMeshDistance = 2f;
    public string playerTagFallback = "Player";

    // Velocidad base del agente mientras NO hay habilidad
    private float baseSpeed;


    private void Start()
    {
        // Must run before any dash, since ExitRoll copies this value back into AttackDistance.
        auxiliarRango = AttackDistance;
        // NAVMESH setup
        m_Agent = GetComponent<NavMeshAgent>();
        if (m_Agent != null)
        {
            // EnemyMove maneja rotación manual
            m_Agent.updateRotation = false;
            m_Agent.updatePosition = true;
            m_Agent.isStopped = false;
        }

        // Velocidad base usada por el agente durante la persecución
        baseSpeed = _speed;
        if (m_Agent != null)
        {
            m_Agent.speed = baseSpeed;
        }

        // Asegurar que el agente está dentro del NavMesh y enlazar player
        SnapToNavMesh();
        TryBindPlayer();

        // Besides Update, this coroutine also tries to attack every ShootCooldown seconds;
        // OnBodyChange stops it.
        _attackRoutine = StartCoroutine(AttackRoutine());
    }

    private void Update()
    {
        if (playerInside)
        {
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

        // During a dash, AIRollToPointRoutine owns the destination, so the normal chase or attack
        // is skipped.
        if (Roll)
        {
            // Dash parecido a EnemyMove: el AIRoll controla el destino
            m_Agent.isStopped = false;
            return;
        }

        // Atacar si está cerca y con línea de visión; de lo contrario perseguir
        if (PlayerDistance < AttackDistance && HasLineOfSightToTarget())
        {
            m_Agent.isStopped = true;
            animator.SetBool("Run", false);
            if (isCooldownSpecial)
            {
                // Usa cooldown pseudo-random independiente del cooldown normal
                DoSpecialWithCooldown(PlayerDirection.normalized);
            }
            else
            {
                Attack(PlayerDirection.normalized);
            }

        }
        else
        {
            // Unlike the other enemies, Run is on whenever chasing, even before a path exists.
            animator.SetBool("Run", true);
            m_Agent.isStopped = false;
            m_Agent.SetDestination(Target.position);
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

    protected override void DoAttack(Vector3 direction)
    {
        animator.SetTrigger("Attack");
    }

     /// <summary>
     /// Attack animation event; when the player is outside and no player is bound it fires nothing.
     /// </summary>
     public void Shoot()
    {
        if (bulletSpawn == null)
            return;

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
        targetPos.y = 0;

        Vector3 dir = targetPos - bulletSpawn.position;
        dir.y = 0;
        // A zero flat direction, with the target straight above or below, falls back to +X so
        // Normalize gets a non-zero vector.
        if (dir.sqrMagnitude < 0.0001f) dir = Vector3.right;
        dir.Normalize();

        SoundManager.Instance.PlayBalaDisparo();

        Bullet b = Instantiate(bulletPrefab, bulletSpawn.position, transform.rotation);
        b.SetSpeed(dir);
        b.Tag = tag;
    }

    protected override void DoSpecial(Vector3 direction)
    {
        StartCoroutine(RollCorroutine());
       

    }

    private IEnumerator AttackRoutine()
    {
        while (true)
        {
            // Ataque si el jugador no está adentro, ya tengo target y está en rango con visión
            if (!playerInside && Target != null && !Roll && PlayerDistance < AttackDistance && HasLineOfSightToTarget())
            {
                Vector3 dir = PlayerDirection.normalized;
                if (isCooldownSpecial)
                {
                    DoSpecialWithCooldown(dir);
                }
                else
                {
                    Attack(dir);
                }
            }
            yield return new WaitForSeconds(ShootCooldown);
        }
    }

    private IEnumerator CooldownSpecialRoutine()
    {
        float randomTime = Random.Range(_specialCooldown, _specialCooldown + 2f);
        yield return new WaitForSeconds(randomTime);
        isCooldownSpecial = true;
        _specialCdRoutine = null;
    }
    private void DoSpecialWithCooldown(Vector3 direction)
    {
        // Guards against both callers, Update and AttackRoutine, starting a second dash in the
        // same cooldown window.
        if (!isCooldownSpecial) return;
        isCooldownSpecial = false;
        if (_specialCdRoutine != null) StopCoroutine(_specialCdRoutine);
        _specialCdRoutine = StartCoroutine(CooldownSpecialRoutine());

        // Si el jugador está dentro, usar la lógica original (direcciona al mouse)
        if (playerInside)
        {
            // While the player controls this body, the special is handled by Special and the base
            // class; the range shrink is undone by ExitRoll.
            AttackDistance = 0.1f;
            Special(direction);
            return;
        }

        // Si el jugador está fuera, moverse hacia su posición actual
        if (Target == null) return;

        Vector3 targetPos = Target.position;
        // Keeps the dash destination at this enemy's own height so only horizontal position
        // matters.
        targetPos.y = transform.position.y;

        // Only one AI dash can run at a time; a new one replaces the old one without calling
        // ExitRoll first.
        if (_aiRollRoutine != null) StopCoroutine(_aiRollRoutine);
        _aiRollRoutine = StartCoroutine(AIRollToPointRoutine(targetPos));
    }

    private IEnumerator AIRollToPointRoutine(Vector3 point)
    {
        if (m_Agent == null || !m_Agent.enabled) yield break;
        if (!m_Agent.isOnNavMesh)
        {
            SnapToNavMesh();
            if (!m_Agent.isOnNavMesh) yield break;
        }
        // Shrinking the range to 0.1 keeps the in-range attack branch from firing again until
        // ExitRoll restores it.
        AttackDistance = 0.1f;
        Roll = true;

        // Velocidad constante durante habilidad
        _speed = baseSpeed + 20f;
        m_Agent.speed = _speed;

        animator.SetBool("Run", true);
        animator.SetTrigger("Special");
        animator.SetBool("Roll", true);

        // SONIDO: activar alarma de rush (loop)
        SoundManager.Instance.PlayBobinoideRush();

        // Dar comando de movimiento
        m_Agent.isStopped = false;
        m_Agent.ResetPath();
        m_Agent.SetDestination(point);

        float elapsed = 0f;
        while (elapsed < RollTime)
        {
            // Time spent waiting for the path also counts, so a slow path calculation shortens the
            // dash.
            elapsed += Time.deltaTime;

            // Esperar a tener path válido
            if (m_Agent.pathPending)
            {
                yield return null;
                continue;
            }

            // Llegó o se detuvo al llegar
            if (m_Agent.remainingDistance <= Mathf.Max(m_Agent.stoppingDistance, 0.2f) &&
                (!m_Agent.hasPath || m_Agent.velocity.sqrMagnitude < 0.01f))
            {
                break;
            }

            yield return null; // sigue corriendo hasta llegar
        }

        // Reached on arrival or after RollTime; this restores speed, range and the Roll flag and
        // stops the rush sound.
        ExitRoll();
        animator.SetBool("Run", false);

        _aiRollRoutine = null;
    }

    private bool HasLineOfSightToTarget()
    {
        Vector3 origin = transform.position + Vector3.up * RaycastHeight;
        Vector3 targetPos = Target.position + Vector3.up * RaycastHeight;
        Vector3 dir = targetPos - origin;
        float dist = dir.magnitude;
        if (dist <= 0.001f) return true;
        dir /= dist;

        return !Physics.Raycast(origin, dir, dist, ObstacleLayer, QueryTriggerInteraction.Ignore);
    }

    protected override void UpdatePlayer(GameObject p)
    {
        base.UpdatePlayer(p);
        Target = p != null ? p.transform : null;
    }

    /// <summary>
    /// Timed dash started from DoSpecial: raises speed by ExtraSpeed for RollTime seconds, then
    /// calls ExitRoll.
    /// </summary>
    private IEnumerator RollCorroutine()
    {
        Roll = true;

        // SONIDO: activar alarma de rush (loop)
        SoundManager.Instance.PlayBobinoideRush();

        _speed = baseSpeed + ExtraSpeed;
        if (m_Agent != null && m_Agent.enabled)
        {
            m_Agent.speed = _speed;
        }
        animator.SetBool("Run", true);
        animator.SetTrigger("Special");
        animator.SetBool("Roll", true);
        yield return new WaitForSeconds(RollTime);

        ExitRoll();
        animator.SetBool("Run", false);
    }

    public override void GetDamage(float damage)
    {

        // No damage is taken while Roll is true, during either kind of dash.
        if (Roll) return;

        base.GetDamage(damage);
    }

    /// <summary>
    /// Public so an animation event or another script can end a dash early; every call stops the
    /// rush sound.
    /// </summary>
    public void ExitRoll()
    {
        // SONIDO: detener alarma de rush
        SoundManager.Instance.StopBobinoideRush();

        Roll = false;

        animator.SetBool("Roll", false);
        _speed = baseSpeed;

        if (m_Agent != null && m_Agent.enabled)
        {
            m_Agent.speed = baseSpeed;
        }
        AttackDistance = auxiliarRango;
    }

    public override void Move(Vector3 direction)
    {
        base.Move(direction);

        //move from EnemyMove
        bool isMoving = direction.sqrMagnitude > 0.0001f;
        animator.SetBool("Run", isMoving);

    }

    public override void OnBodyChange()
    {
        base.OnBodyChange();

        if (m_Agent != null)
        {
            m_Agent.enabled = false;
        }
        // Stop every coroutine so none of them can fire, dash or reset the cooldown once the
        // player controls this body; a running AI dash is ended with ExitRoll.
        if (_attackRoutine != null) StopCoroutine(_attackRoutine);
        if (_specialCdRoutine != null) StopCoroutine(_specialCdRoutine);
        if (_aiRollRoutine != null)
        {
            StopCoroutine(_aiRollRoutine);
            ExitRoll();
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (Target == null) return;
        Gizmos.color = Color.yellow;
        Vector3 origin = transform.position + Vector3.up * RaycastHeight;
        Vector3 targetPos = Target.position + Vector3.up * RaycastHeight;
        Gizmos.DrawLine(origin, targetPos);
        Gizmos.DrawWireSphere(transform.position, AttackDistance);
    }
}
