using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Entry point that starts game progress when the scene loads.
    /// </summary>
    public class GameInit:MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            CubeGameProgressMgr.S.Init();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
