/*
 * Lobby scene whose OnEnable shows the lobby window object and whose OnDisable hides it. The base
 * calls keep JScene.Current pointing at the scene that was enabled.
 */
using Zensator;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoCoding
{
    public class DcScene_Lobby : JScene
    {
        public GameObject Window_Lobby;

        public override void OnEnable()
        {
            base.OnEnable();
            Window_Lobby.SetActive(true);
        }

        public override void OnDisable()
        {
            // Unity's null check is also true for a destroyed object, so teardown skips the call.
            if (null != Window_Lobby)
            {
                Window_Lobby?.SetActive(false);
            }
            base.OnDisable();
        }
    }
}
