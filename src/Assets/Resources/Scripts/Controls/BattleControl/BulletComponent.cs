using UnityEngine;

/// <summary>
/// A projectile that moves linearly to a point and applies its damage once when it arrives.
/// </summary>
public class BulletComponent : MonoBehaviour
{

    public bool rangeAttack = true;

    public StatsControl targetStatsControl;

    public float damage;

    public bool rangeIsEnergyShoot = false;

    public BattleComponent myAttackingObject;

    /// <summary>
    /// Decides whether an arrived bullet goes back to the pool or is destroyed.
    /// </summary>
    public bool isInPool = false;

    // Our game object and transform
    private Transform _transform;
    private GameObject _go;

    // linear component
    private readonly LinearMovementComponent _linearMovement = new LinearMovementComponent();

    // Cache our game object and transform
    public void Awake()
    {
        _go = gameObject;
        _transform = transform;
    }

    // Initialse the linear movement
    public void Init(float damageDelay, Vector3 targetPosition, bool useMovement = true)
    {
        // Init always marks the bullet as pooled.
        isInPool = true;
        _linearMovement.Init(damageDelay, _transform.position, targetPosition);
    }


    // Update is called every frame, if the MonoBehaviour is enabled
    private void Update()
    {
        if (_linearMovement.IsMoving() == false)
            return;

        _linearMovement.Update(Time.deltaTime, _transform);

        // Damage is applied only on the frame the movement ends. A destroyed target tests false
        // and is skipped.
        if (!_linearMovement.IsMoving())
        {
            if (targetStatsControl)
                targetStatsControl.PerformDamage(damage, rangeAttack, myAttackingObject, false, rangeIsEnergyShoot, true);

            if (isInPool)
                PrefabsToGameObjectsPool.ReleaseObject(_go);
            else
                Destroy(_go);
        }
    }
}
