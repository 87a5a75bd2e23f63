/*
 * Patrolling monster that walks a looping list of route tiles. Each frame, Patrol either turns in
 * place toward the next waypoint or moves toward the current one. SetStageBlockState then uses the
 * resulting position, facing and wait flag to mark or clear Monster_Cant_End tiles on the shared
 * stage map, so the tiles next to the monster reflect where it is.
 */
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcMonster_Cant : DcMonster
    {
        /// <summary>
        /// Waypoints are visited in order and wrap back to the first; the array must be non-empty,
        /// since Patrol indexes it and takes a modulo by its length.
        /// </summary>
        public DcTileMap[] MonsterRoute;

        private eTileMapType backtiletype;
        int nowrouteindex;

        /// <summary>
        /// Turn progress grows by speed per second while wait is true and is used directly as the
        /// Slerp fraction, so with speed 0.75 and waittime 1 a turn takes about 1.33 seconds.
        /// </summary>
        float waitcount;
        float waittime = 1f;


        /// <summary>
        /// True while turning toward the next waypoint; the monster does not move during that time.
        /// </summary>
        bool wait = false;
        float speed;

        Quaternion initialRotation;
        Quaternion targetRotation;

        public override void OnEnable()
        {
            Animator.SetTrigger("Move");
            speed = 0.75f;
        }
        public override void Update()
        {
            base.Update();

            Patrol();
            SetStageBlockState();
        }
        public void Patrol()
        {
            var targetTransform = MonsterRoute[nowrouteindex].transform;

            if (wait == true)
            {
                waitcount += speed * Time.deltaTime;
                if (waitcount < waittime)
                {
                    transform.rotation = Quaternion.Slerp(initialRotation, targetRotation, waitcount);
                    return;
                }
                else
                {
                    transform.rotation = targetRotation;
                    wait = false;
                }
            }

            // Sets the waypoint tile's own height to -0.05; the monster moves toward this point,
            // so it walks at that height too.
            targetTransform.position = new Vector3(targetTransform.position.x, -0.05f, targetTransform.position.z);

            if (Vector3.Distance(transform.position, targetTransform.position) < 0.01f)
            {
                waitcount = 0f;
                wait = true;
                // Advances and wraps the index, e.g. with 4 waypoints index 3 becomes 0.
                nowrouteindex = (++nowrouteindex % MonsterRoute.Length);
                initialRotation = transform.rotation;

                Vector3 direction = MonsterRoute[nowrouteindex].transform.position - transform.position;
                // Atan2(x, z) gives the yaw measured from the +Z axis, so a direction of (1, 0, 0)
                // yields 90 degrees.
                float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
                targetRotation = Quaternion.Euler(0f, angle, 0f);
            }
            else
            {
                // Moves at most speed * deltaTime per frame and never overshoots the waypoint.
                transform.position = Vector3.MoveTowards(transform.position, targetTransform.position, speed * Time.deltaTime);
            }
        }
        /// <summary>
        /// While walking, this marks the Road tile one unit ahead as Monster_Cant_End and resets the
        /// marked tile behind to Road. While turning, it clears only tiles that still carry that
        /// mark, so tiles of other types are never overwritten.
        /// </summary>
        public void SetStageBlockState()
        {
            Vector3 playerNextForwardPos = transform.position + transform.forward;
            Vector3 playerRearPos = transform.position - transform.forward;

            if (wait == false)
            {
                if (DcStageGameMap.Instance.GetTileMapByWorldPosition(playerNextForwardPos) != null &&
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(playerNextForwardPos).TileType == eTileMapType.Road)
                {
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(playerNextForwardPos).TileType = eTileMapType.Monster_Cant_End;
                }

                if (DcStageGameMap.Instance.GetTileMapByWorldPosition(playerRearPos) != null &&
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(playerRearPos).TileType == eTileMapType.Monster_Cant_End)
                {
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(playerRearPos).TileType = eTileMapType.Road;
                }
            }
            else
            {
                if (DcStageGameMap.Instance.GetTileMapByWorldPosition(playerNextForwardPos) != null)
                    if (DcStageGameMap.Instance.GetTileMapByWorldPosition(playerNextForwardPos).TileType == eTileMapType.Monster_Cant_End)
                    {
                        DcStageGameMap.Instance.GetTileMapByWorldPosition(playerNextForwardPos).TileType = eTileMapType.Road;
                    }
                if (DcStageGameMap.Instance.GetTileMapByWorldPosition(playerRearPos) != null)
                    if (DcStageGameMap.Instance.GetTileMapByWorldPosition(playerRearPos).TileType == eTileMapType.Monster_Cant_End)
                    {
                        DcStageGameMap.Instance.GetTileMapByWorldPosition(playerRearPos).TileType = eTileMapType.Road;
                    }
            }
        }
    }
}
