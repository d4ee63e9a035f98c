/*
 * Tests PoolFastGameObject through the stub engine. Copies are expected to be made 25 at a time
 * under an inactive pool object. A tile given back is expected to be cleaned, put under the pool
 * and handed out next, and only once even if given back twice.
 */
using Assets.Scripts.src.game.view;
using UnityEngine;
using Xunit;

public class PoolFastGameObjectTests
{
    private readonly GameObject poolObject = new GameObject("Pool");
    private readonly PoolFastGameObject pool;

    public PoolFastGameObjectTests()
    {
        GameObject template = new GameObject("Tile");
        template.AddComponent<TileView>();
        pool = poolObject.AddComponent<PoolFastGameObject>();
        pool._TemplateObject = template;
    }

    [Fact]
    public void GetInstanceMakesTwentyFiveCopiesAtATime()
    {
        TileView first = pool.GetInstance();
        // The first GetInstance is expected to deactivate the pool object and fill it with 25
        // copies, counting the returned tile, which is still under the pool.
        Assert.False(poolObject.activeSelf);
        Assert.False(first.InPool);
        Assert.Equal(25, pool.GetComponentsInChildren<TileView>(true).Length);

        for (int i = 0; i < 24; i++)
        {
            Assert.NotSame(first, pool.GetInstance());
        }
        // The 26th call finds no tile waiting and adds another 25, making 50.
        pool.GetInstance();
        Assert.Equal(50, pool.GetComponentsInChildren<TileView>(true).Length);
    }

    [Fact]
    public void SetToPoolCleansTileAndHandsItOutNextOnce()
    {
        GameObject world = new GameObject("World");
        TileView tile = pool.GetInstance();
        TileView other = pool.GetInstance();
        tile.transform.SetParent(world.transform);
        tile.transform.localPosition = new Vector3(3, 2, 0);
        tile.transform.localScale = new Vector3(2, 2, 2);

        pool.SetToPool(tile);
        // Giving a tile back twice must not queue it twice. After it comes out once, the next tile
        // is neither it nor the other one already out.
        pool.SetToPool(tile);
        Assert.True(tile.InPool);
        Assert.Same(poolObject.transform, tile.transform.parent);
        Assert.Equal(0, tile.transform.localPosition.x);
        Assert.Equal(1, tile.transform.localScale.x);

        Assert.Same(tile, pool.GetInstance());
        TileView next = pool.GetInstance();
        Assert.NotSame(tile, next);
        Assert.NotSame(other, next);
    }
}
