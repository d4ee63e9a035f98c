using UnityEngine;

namespace Assets.Scripts.src.game.view
{
    /// <summary>
    /// A tile of the game world, handed out and taken back by PoolFastGameObject.
    /// </summary>
    public class TileView : MonoBehaviour
    {
        public bool InPool;

        /// <summary>
        /// Readies a returned tile for its next use, as GetInstance first gives it out.
        /// </summary>
        public void Clean()
        {
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
        }
    }
}
