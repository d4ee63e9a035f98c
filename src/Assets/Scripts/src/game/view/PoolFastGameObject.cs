using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Assets.Scripts.src.game.view
{
    /// <summary>
    ///
    /// класс для плучения и отправки в пул обьектов типа преднастроеных. Быстрее Instantiate и Destroy.
    ///
    /// например создание тайла. вызываем GetInstance чтобы получить тайл для игрового мира.
    /// Когда тайл больше не нужен, вызываем SetToPool для отправки его в пул.
    /// 
    /// </summary>
    public class PoolFastGameObject : MonoBehaviour
    {
        int m_pointer;
        int m_size;

        List<TileView> m_pool;


        public GameObject _TemplateObject;
        private int m_sizeAdd = 25;//размер увеличения пула при окончании размера

        //---------------------------------------------------------------------

        private void Awake()
        {
            // The pool object is made inactive, so tiles parented under it stay hidden until
            // taken out.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Get Instance of TileView from the pool
        /// </summary>
        /// <returns>Instance of TileView</returns>
        public TileView GetInstance()
        {
            // Slots below m_pointer are handed out and slots from it up are free. The pool grows
            // by 25 only when every tile is out; the first call creates 25 and moves m_pointer
            // from 0 to 1.
            if (m_size == m_pointer)
            {
                for (int i = 0; i < m_sizeAdd; i++)
                {
                    if (m_pool == null)
                    {
                        m_pool = new List<TileView>();
                    }
                    TileView instance = Instantiate(_TemplateObject).GetComponent<TileView>();
                    m_pool.Add(instance);
                    instance.transform.SetParent(transform);
                    instance.transform.localScale = Vector3.one;
                }
                m_size += m_sizeAdd;
            }

            TileView tile = m_pool[m_pointer];
            m_pointer++;
            tile.InPool = false;
            return tile;
        }

        /// <summary>
        /// Send your TileView to Pool to later use.
        /// </summary>
        /// <param name="obj">TileView to Pool</param>
        public void SetToPool(TileView obj)
        {
            // A tile already in the pool is ignored, so a repeated return cannot lower m_pointer
            // twice.
            if (!obj.InPool)
            {
                obj.InPool = true;
                obj.Clean();
                obj.transform.SetParent(gameObject.transform);

                // The returned tile fills the topmost handed-out slot, which becomes the next one
                // GetInstance gives out.
                m_pointer--;
                m_pool[m_pointer] = obj;
            }
        }
    }
}
