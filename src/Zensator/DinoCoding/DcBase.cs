using System;
using UnityEngine;

namespace Zensator.DinoCoding
{
    /// <summary>
    /// Tiles are one world unit: tile (x, z) is world (x, 0, z). World to tile rounds to the
    /// nearest tile, so a step that ends at 3.9999 lands on tile 4.
    /// </summary>
    public static class DcBase
    {
        public static int UniqueID;

        public static float WorldToTileX(float worldX)
        {
            return MathF.Floor(worldX + 0.5f);
        }

        public static float WorldToTileY(float worldZ)
        {
            return MathF.Floor(worldZ + 0.5f);
        }

        public static Vector3 WorldToTile(Vector3 worldPos)
        {
            return new Vector3(WorldToTileX(worldPos.x), 0, WorldToTileY(worldPos.z));
        }

        public static Vector3 TileToWorld(Vector3 tilePos)
        {
            return new Vector3(TileToWorldX((int)tilePos.x), 0, TileToWorldZ((int)tilePos.z));
        }

        public static float TileToWorldX(int tileX)
        {
            return tileX;
        }

        public static float TileToWorldZ(int tileZ)
        {
            return tileZ;
        }
    }
}
