/*
 * Base for animated map units: holds an avatar state and the fire point where a DcProjectile
 * starts, and caches the first child Animator on Awake so the DcMapUnit Animator property is
 * filled.
 */
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcAvatar : DcMapUnit
    {
        protected eAvatarState _avatarState = eAvatarState.Idle;
        public eAvatarState AvatarState => _avatarState;

        [SerializeField] protected Transform _firePoint;
        public Transform FirePoint => _firePoint;

        public override void Awake()
        {
            base.Awake();

            _animator = GetComponentInChildren<Animator>();
        }

        public override void OnEnable()
        {
            base.OnEnable();
        }
    }
}
