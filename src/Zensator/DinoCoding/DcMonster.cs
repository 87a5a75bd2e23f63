/*
 * Enemy unit built on DcAvatar that keeps its own tile, an attack tile and an attack target. In
 * Start, a non-zero MonsterType makes it start itself at its current tile; type 0 waits for an
 * outside OnStartGameLevel call, which resets ActionState to Idle and clears MonsterState.
 */
using System;
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcMonster : DcAvatar
    {
        [System.Serializable]
        public class NMonsterState
        {
            public void Reset()
            {
            }
        }
        public NMonsterState MonsterState = new NMonsterState();

        public int MonsterType;
        public DcTileMap MyTile;
        public DcTileMap AttackTile;

        public override eMapUnitType UnitType => eMapUnitType.Monster;

        protected DcAvatar _attackTarget;

        protected Vector3 _attackPoint;


        public override void OnStartGameLevel(Vector3 initTilePos)
        {
            base.OnStartGameLevel(initTilePos);

            ActionState = eAvatarState.Idle;

            MonsterState.Reset();
        }

        public void Start()
        {
            //소환수 즉시 시작
            if (MonsterType != 0)
            {
                OnStartGameLevel(TilePosition);
            }
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
