/*
 * Pools UISprite components with no behaviour beyond the base pooler.
 */
using UnityEngine;

public class SpriteItemPooler : ItemPooler<UISprite>
{
    protected override void OnAwake()
    {
        base.OnAwake();
    }
}
