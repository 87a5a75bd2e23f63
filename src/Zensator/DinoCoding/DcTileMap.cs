/*
 * One cell of the level grid: it stores a tile type and a move direction, derives its tile
 * coordinates from its world position, and draws an editor gizmo coloured by type. DcStageGameMap
 * indexes tiles by TileX and TileZ, reads TileType to find lethal, start and end tiles, and uses
 * the start tile's MoveDirection as the avatar's initial facing.
 */
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcTileMap : DcBaseObject
    {
        public eTileMapType TileType;
        public eMoveDirection MoveDirection;

        public Material BlockMaterial;
        public Material RoadMaterial;

        public eTileState State
        {
            get
            {
                // Only Road counts as a path; Start, End and every other type report Empty.
                if (TileType == eTileMapType.Road)
                {
                    return eTileState.Path;
                }
                else
                {
                    return eTileState.Empty;
                }
            }
        }

        public int TileX => (int)DcBase.WorldToTileX(Position.x);
        public int TileZ => (int)DcBase.WorldToTileY(Position.z);

        public Vector3 TilePosition => DcBase.WorldToTile(Position);

        private void OnDrawGizmos()
        {
            Color color = Color.green;

            // Types not listed, such as Fire, keep the default green.
            switch (TileType)
            {
                case eTileMapType.Block:
                    color = Color.yellow;
                    break;
                case eTileMapType.Road:
                    color = Color.green;
                    break;
                case eTileMapType.Start:
                    color = Color.blue;
                    break;
                case eTileMapType.End:
                    color = Color.red;
                    break;
                case eTileMapType.Monster_Rex:
                    color = Color.gray;
                    break;
                case eTileMapType.Monster_Scal:
                    color = Color.gray;
                    break;
                case eTileMapType.Monster_Scal_Front:
                    color = Color.black;
                    break;
                case eTileMapType.Monster_Cant_Start:
                    color = Color.cyan;
                    break;
                case eTileMapType.Monster_Cant_End:
                    color = Color.cyan;
                    break;
            }

            Gizmos.color = color;

            // The cube is drawn half a unit below the tile's origin; Block tiles appear as wire
            // cubes, all others as solid ones.
            var center = transform.position + new Vector3(0, -0.5f, 0);

            if (TileType == eTileMapType.Block)
            {
                Gizmos.DrawWireCube(center, Vector3.one);
            }
            else
            {
                Gizmos.DrawCube(center, Vector3.one);
            }
        }

        public void Reset()
        {
            // Unity calls Reset when the component is added or reset in the editor, so a new tile
            // defaults to Block with no direction.
            TileType = eTileMapType.Block;
            MoveDirection = eMoveDirection.None;
        }

        public void SnapTileMap()
        {
            // Moves the tile to its cell's world position with Y forced to 0.
            Position = new Vector3(DcBase.TileToWorldX(TileX), 0, DcBase.TileToWorldZ(TileZ));
        }
    }
}
