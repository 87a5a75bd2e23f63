/*
 * Common base for units on the tile grid: serialized settings and properties, a runtime State
 * holding HP and ActionState, and helpers that convert between world and tile coordinates through
 * DcBase. A level start creates a Buffs child, places the unit at its tile's world position and
 * calls OnBirth for subclasses; OnDestroy clears that child's children. Damage goes through OnHit,
 * which lowers HP, and IsLive turns false once HP reaches zero or below, which is what
 * DcStageGameMap's searches filter on.
 */
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcMapUnit : DcBaseObject
    {
        [System.Serializable]
        public class NSetting
        {
            public GameObject BirthEffect;
            public GameObject HitEffect;
            public GameObject DestroyEffect;

        }

        [System.Serializable]
        public class NProperty
        {
            /// <summary>
            /// Copied into State.HP in Awake, so changing it later does not refill a live unit.
            /// </summary>
            public float MaxHP = 100.0f;
            public float MoveSpeed = 1.0f;
        }


        public class NState
        {
            public eAvatarState ActionState;
            public float HP;
        }


        protected Animator _animator;
        public Animator Animator => _animator;
        public NSetting Setting = new NSetting();
        public NProperty Property = new NProperty();
        /// <summary>
        /// Not marked serializable, so HP and ActionState exist only at runtime and start from
        /// Property in Awake.
        /// </summary>
        public NState State = new NState();

        public virtual eMapUnitType UnitType => eMapUnitType.Unknown;

        protected Collider _mainCollider;
        public virtual Collider MainCollider
        {
            get { return _mainCollider; }
            set { _mainCollider = value; }
        }

        public eAvatarState ActionState
        {
            get { return State.ActionState; }
            set { State.ActionState = value; }
        }
        public virtual float HP
        {
            get { return State.HP; }
            set { State.HP = value; }
        }
        /// <summary>
        /// Zero counts as dead: a unit with 100 HP hit for 100 has IsLive false.
        /// </summary>
        public virtual bool IsLive => State.HP > 0;
        public int TileX => (int)DcBase.WorldToTileX(Position.x);
        public int TileZ => (int)DcBase.WorldToTileY(Position.z);
        public Vector3 TilePosition => DcBase.WorldToTile(Position);
        /// <summary>
        /// Looks up by truncated tile coordinates; outside 0..8 on either axis
        /// DcStageGameMap.GetTileMap returns null.
        /// </summary>
        public DcTileMap CurrentTileMap => DcStageGameMap.Instance.GetTileMap(TilePosition);
        protected Transform _buffRootTM;
        protected string _effectSoundName;
        protected GameObject _healthDisplay;
        protected float _healthDisplayTime;


        public override void Awake()
        {
            base.Awake();
            State.HP = Property.MaxHP;

            // First Collider found on this object or its children; DcMainAvatar casts it to
            // CapsuleCollider.
            _mainCollider = gameObject.GetComponentInChildren<Collider>();
        }

        public virtual void OnStartGameLevel(Vector3 initTilePos)
        {
            // The Buffs root is placed at the current position and then parented, so it follows
            // the unit when Position is set below.
            _buffRootTM = new GameObject("Buffs").transform;
            _buffRootTM.position = Position;
            _buffRootTM.parent = transform;

            Position = DcBase.TileToWorld(initTilePos);

            OnBirth();
        }

        public override void OnDestroy()
        {
            if (_buffRootTM != null)
            {
                _buffRootTM.DestroyAllChildren();
            }

            base.OnDestroy();
        }

        public virtual void Update()
        {
        }

        protected virtual void OnBirth()
        {
        }

        public virtual void OnHit(eDamageType damageType, float damage)
        {
            // Keeps the health display up for two seconds after each hit; HP has no floor and can
            // go negative.
            _healthDisplayTime = 2f;

            HP -= damage;

            // All four cases are empty, so the damage type does not change the outcome here.
            switch (damageType)
            {
                case eDamageType.Direct:
                    break;
                case eDamageType.Channel:
                    break;
                case eDamageType.DoT:
                    break;
                case eDamageType.Splash:
                    break;
            }
        }

        protected virtual void OnDie()
        {
        }

        public void SnapTileMap()
        {
            // Round-trips through tile coordinates to move the unit to the exact world position of
            // the tile it stands on.
            Position = DcBase.TileToWorld(TilePosition);
        }

        public float Distance(DcMapUnit target)
        {
            return Vector3.Distance(target.Position, Position);
        }
        public float Distance(Vector3 center)
        {
            return Vector3.Distance(center, this.Position);
        }
        public bool InRange(Vector3 center, float range)
        {
            // Strict comparison: a unit exactly range away counts as out of range.
            return Vector3.Distance(this.Position, center) < range;
        }

        public virtual float DistanceXZ(DcMapUnit target)
        {
            return JUtil.Distance2d(target.Position, Position);
        }

        public float GetAngle(DcMapUnit target)
        {
            return GetAngle(target.LocalPosition);
        }

        public float GetAngle(Vector3 lookCenter)
        {
            // Angle in degrees, 0 to 180, between the unit's local forward direction and the line
            // to the point, both in local space.
            return Vector3.Angle(lookCenter - LocalPosition, LocalForwardDirection);
        }

        public static float GetAngle(Vector3 center, Vector3 target, Vector3 dir)
        {
            return Vector3.Angle(target - center, dir);
        }

        private Vector3 calculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget)
        {
            // Ballistic launch velocity: the horizontal part covers the XZ distance in time t, and
            // the vertical part adds half of g times t to cancel gravity. Example: 4 units away on
            // level ground, t = 1, g = 9.81 gives 4 horizontally and about 4.9 upward; t must be
            // non-zero.
            Vector3 toTarget = target - origin;
            Vector3 toTargetXZ = toTarget;
            toTargetXZ.y = 0;

            float y = toTarget.y;
            float xz = toTargetXZ.magnitude;

            float t = timeToTarget;

            float velocityXZ = xz / t;
            float velocityY = y / t + 0.5f * Physics.gravity.magnitude * t;


            Vector3 result = toTargetXZ.normalized;
            result *= velocityXZ;
            result.y = velocityY;

            return result;
        }


    }
}
