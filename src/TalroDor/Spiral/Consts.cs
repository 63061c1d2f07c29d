/*
 * Shared string constants: tags compared by the collision and raycast code, PlayerPrefs keys for
 * last and best score, and scene names.
 */
using UnityEngine;

namespace TalroDor.Spiral
{
    public class Consts : MonoBehaviour
    {

        /// <summary>
        /// CompareTag matches whole names, so these values must equal the tags set on the objects.
        /// </summary>
        public const string TAG_FLOOR = "Floor";
        public const string TAG_FLOORVISIBLE = "FloorVisible";
        public const string TAG_SCORETRIGGER = "AddScore";
        public const string TAG_OBSTACLE = "Obstacle";

        public const string PLAYERPREF_LAST_SCORE = "LASTSCORE";
        public const string PLAYERPREFS_HIGHSCORE = "BESTSCORE";

        public const string SCENE_GAME = "Main";
        public const string SCENE_GAMEOVER = "GameOver";
    }
}
