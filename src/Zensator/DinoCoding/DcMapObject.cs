/*
 * Static map unit with a fixed HP of 10000 that always reports itself live.
 */
using BE2_ModUML;
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcMapObject : DcMapUnit
    {

        public override eMapUnitType UnitType => eMapUnitType.MapObject;

        public override float HP => 1e4f;

        public override bool IsLive => true;
    }
}
