using System;
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcNetData : JNetData
    {

    }

    [Serializable]
    public class DcNetData_GameState : DcNetData
    {
        public int Stage = 1;
        public int GameLevel = 1;
        public int GameScore;
        public int GetItemCount_Meat;
    }

    [Serializable]
    public class DcNetData_User : DcNetData
    {
        public string UserID;
        public string Password;
    }

    public static class DcNetDataCenter
    {
        public static DcNetData_GameState NetGameState;
        public static DcNetData_User NetUser;

        public static int Score;
        public static eGameState GameState;
        public static float GameTimer;
        public static int GameItemCount_Meat;


        /// <summary>
        /// Stage and GameLevel read and write NetGameState, so replacing NetGameState changes what
        /// they return.
        /// </summary>
        public static int Stage { get { return NetGameState.Stage; } set { NetGameState.Stage = value; } }
        public static int GameLevel { get { return NetGameState.GameLevel; } set { NetGameState.GameLevel = value; } }

        static DcNetDataCenter()
        {
            NetGameState = new DcNetData_GameState();
            NetUser = new DcNetData_User();
        }

        /// <summary>
        /// Sample data in place of a sign-in screen: the user that Login signs in as.
        /// </summary>
        public static void InitVirtualDatas()
        {
            NetUser.UserID = "dino_tester";
            NetUser.Password = "dino1234";
        }

        public static void InitGameLevel(float gameTime)
        {
            Score = 0;
            GameTimer = gameTime;
            GameItemCount_Meat = 0;
        }

        /// <summary>
        /// Returns 0 to 3 stars by comparing minute with the thresholds 15, 5 and 4. Each
        /// threshold adds at most one star. minute 3 gives 3 stars and minute 10 gives 1. minute 5
        /// gives 2 stars when GameTimer is under 1, otherwise 1.
        /// </summary>
        public static int StarCount(int minute)
        {
            // The timer is truncated, so 0.9 counts as 0.
            int timer = (int)GameTimer;
            int starCount = 3;
            float[] minutes = new float[] { 15, 5, 4 };
            int star = 0;

            for (int i = 0; i < starCount; i++)
            {
                if (minute < minutes[i] && star < i + 1)
                {
                    star++;
                }

                if (minute == minutes[i] && timer == 0 && star < i + 1)
                {
                    star++;
                }
            }

            return star;
        }
    }
}
