/*
 * Projectile that flies in a straight line from its owner's fire point to a fixed target point,
 * then hits every live unit within its attack area, spawns a hit effect and destroys itself.
 * Initialize must be called first: it records owner, target, power and speed, which Update relies
 * on. Progress is a 0 to 1 timer scaled by speed over distance, so flight time does not depend on
 * frame rate.
 */
using UnityEngine;
using System.Linq;

namespace Zensator.DinoCoding
{
    public class DcProjectile : DcBaseObject
    {
        protected int _attackPower;
        protected float _attackArea;
        protected float _attackRange;
        protected eDamageType _damageType;
        protected float _moveSpeed;

        protected float _buffProbability = 1f;

        protected Vector3 _initPosition;
        protected float _timer;

        protected DcAvatar _owner;
        protected DcAvatar _target;
        protected Vector3 _targetPoint;

        [SerializeField] protected GameObject _hitEffect;
        protected GameObject _birthEffect;
        protected GameObject[] _hitBuffs;
        public Vector3 TargetPosition => _target.Position;

        private static float _effectEmit_limitTime = 0.11f;
        private float _birthEffectEmitLastTime;
        private float _hitSoundLastTime;

        public virtual void Initialize(DcAvatar owner, DcAvatar target, Vector3 targetPos, int attackPower, float moveSpeed, float attackRange = 0f, float attackArea = 0f)
        {
            _owner = owner;
            _target = target;
            _targetPoint = targetPos;
            _attackPower = attackPower;
            _moveSpeed = moveSpeed;
            _attackRange = attackRange;
            _attackArea = attackArea;

            if (owner != null)
            {
                // The start point is the owner's FirePoint; without an owner both the position and
                // the start point keep their prior values.
                Position = _initPosition = owner.FirePoint.position;
            }

            // OnCreated runs only when a target unit exists or the target point is non-zero.
            if (_target || Vector3.zero != _targetPoint)
            {
                OnCreated();
            }
        }

        public void Update()
        {
            var distance = Vector3.Distance(_initPosition, _targetPoint);
            // Adds speed divided by distance per second: at speed 5 over 10 units the timer gains
            // 0.5 a second, so impact comes after 2 seconds.
            _timer += Time.deltaTime * _moveSpeed / distance;
            // Vector3.Lerp clamps the factor to 1, so on the final frame the projectile sits
            // exactly on the target point.
            Position = Vector3.Lerp(_initPosition, _targetPoint, _timer);

            if (_timer >= 1.0f)
            {
                // Damage goes straight to each unit's OnHit rather than through DamageToActor;
                // SearchUnits has already dropped dead units.
                foreach (var target in GetUnitsInArea())
                {
                    target.OnHit(_damageType, _attackPower);
                }

                GameObject.Instantiate(_hitEffect, Position, Quaternion.identity).SetActive(true);
                Destroy(gameObject);

            }

        }

        //여기서 발사 이펙트
        protected virtual void OnCreated()
        {
            EmitCreateEffect(Position);
        }


        protected virtual void OnHit(DcAvatar hitActor, Vector3 hitPoint)
        {

            EmitHitEffect(hitPoint);

            if (null == hitActor)
                return;

            if (hitActor.UnitType == eMapUnitType.MapObject)
            {
                // For map-object hits, returns early if the last recorded hit is under 0.11
                // seconds old, otherwise records the current time.
                if (Time.time > _hitSoundLastTime && Time.time < _hitSoundLastTime + _effectEmit_limitTime)
                    return;
                else
                    _hitSoundLastTime = Time.time;
            }

        }

        protected void DamageToActor(DcAvatar target, float damage, eDamageType damageType = eDamageType.Direct)
        {
            StageGameMap.DamageToActor(target, damage, damageType);
        }

        protected bool IsArrivedTarget
        {
            get
            {
                if (null != _target)
                    return TargetPosition == Position;
                else
                    return _targetPoint == Position;
            }
        }

        protected DcMapUnit[] GetUnitsInArea()
        {
            // Radius is _attackArea; with its default of 0 the strict range check matches nothing,
            // so no unit is hit.
            return StageGameMap.SearchUnits(Position, _attackArea).ToArray();
        }

        protected virtual void EmitCreateEffect(Vector3 worldPos)
        {
            if (Time.time > _birthEffectEmitLastTime)
            {
                return;
            }
        }

        protected virtual void EmitHitEffect(Vector3 worldPos)
        {
        }
    }
}
