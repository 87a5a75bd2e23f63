/*
 * Base class for DinoCoding components. Its properties reach the root singleton, the lobby and
 * main game scenes, and the main game's stage map through chained lookups.
 */
using UnityEngine;
using Zensator;

namespace Zensator.DinoCoding
{
    public class DcBaseObject : JObject
    {
        public DcRoot Root { get { return DcRoot.Instance; } }
        public DcScene_Lobby Scene_Lobby { get { return Root.Scene_Lobby; } }
        public DcScene_MainGame Scene_MainGame { get { return Root.Scene_MainGame; } }
        public DcStageGameMap StageGameMap { get { return Scene_MainGame.StageGameMap; } }
    }
}
