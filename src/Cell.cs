/*
 * One board square, where an active GameObject marks the square as filled, which the piece
 * placement checks read. set_active fills it after a piece lands, Eat clears it with a pooled
 * particle burst, and Lose shows a game-over copy through BlockLayer's effects grid before fading
 * this cell out. The SetSmallCell overloads set the side sprite and remember its index so Lose can
 * pick the matching game-over sprite.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class Cell : MonoBehaviour
{
    public bool CanEat { get; set; }

    public SpriteRenderer small_cell;

    public SpriteRenderer shadown;

    public SpriteRenderer spriteRenderer;

    public int id_image_cell;
    private int id_image_small_cell;

    public int x_matrix;
    public void set_active()
    {
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        this.gameObject.SetActive(true);
    }
    public void Eat(int i, int j)
    {
        gameObject.SetActive(false);
        CanEat = false;
        // The particle comes from the pool at the cell's x and y with z -4 and goes back to the
        // pool after 5 seconds.
        GameObject o = ObjectPool.instance.GetObjectForType("woodcubeparticle", false, true);
        o.transform.position = new Vector3(transform.position.x, transform.position.y, -4);
        ObjectPool.instance.PoolObject(o, 5f);
    }
    public void Lose(int i, int j)
    {
        BlockLayer.instance.effects[i,j].spriteRenderer.sprite = BlockLayer.instance.sprite_gameover_blocks[3];

        // The effect cell in the same grid slot takes this cell's z plus 0.1, and its small cell
        // takes plus 0.11.
        Vector3 v_cell = new Vector3(BlockLayer.instance.effects[i, j].transform.position.x, BlockLayer.instance.effects[i, j].transform.position.y, transform.position.z + 0.1f);
        BlockLayer.instance.effects[i, j].transform.position = v_cell;
        BlockLayer.instance.effects[i, j].gameObject.SetActive(true);

        BlockLayer.instance.effects[i, j].small_cell.sprite = BlockLayer.instance.sprites_cell_small_gameover[id_image_small_cell];
        Vector3 v = new Vector3(BlockLayer.instance.effects[i, j].small_cell.transform.position.x, BlockLayer.instance.effects[i, j].small_cell.transform.position.y, transform.position.z + 0.11f);
        BlockLayer.instance.effects[i, j].small_cell.transform.position = v;
        BlockLayer.instance.effects[i, j].small_cell.gameObject.SetActive(true);

        // The fade starts i * 0.1 seconds later, so row 3 begins at 0.3 s, and lasts a random 1 to
        // 6 seconds; the true argument makes the delay ignore Time.timeScale.
        DOVirtual.DelayedCall(i * 0.1f, (() =>
        {
            float t = UnityEngine.Random.Range(1f, 6f);
            spriteRenderer.material.DOColor(Color.clear, t);
            small_cell.material.DOColor(Color.clear, t);

        }), true);
    }
    public void SetSmallCell(float posx, float posy, Sprite sprite, float scalex, float pos_shadown, bool is_active_small_cell, int id_image_small_cell)
    {
        small_cell.transform.localScale = new Vector3(scalex, 1f, 1f);
        small_cell.transform.localPosition = new Vector3(posx, posy, 0.1f);

        small_cell.sprite = sprite;
        shadown.transform.localPosition = new Vector3(pos_shadown, -0.2f, 0.15f);

        shadown.gameObject.SetActive(is_active_small_cell);
        this.id_image_small_cell = id_image_small_cell;
    }
    /// <summary>
    /// Keeps the current x scale and only changes the sprite, the vertical flip and the stored
    /// index.
    /// </summary>
    public void SetSmallCell(Sprite sprite, float scale_y,int id_image_small_cell)
    {
        small_cell.transform.localScale = new Vector3(small_cell.transform.localScale.x, scale_y, 1f);
        small_cell.sprite = sprite;
        this.id_image_small_cell = id_image_small_cell;
    }

}
