/*
 * Drives one draggable piece made of several child cells: it learns its shape from the children's
 * positions, follows the pointer while dragged, and on release either snaps back to its tray slot
 * or tweens onto the board. Awake builds the cell offsets in matrix, and
 * change_localmaxtrix_to_worldmatrix turns those offsets plus an anchor cell into board
 * coordinates for both the drag check and the placement checks. During a drag,
 * set_shadow(Transform[]) fills BlockLayer's shared listpointsShadow and the is_view flag, and
 * OnMouseUp reads both to decide. is_add_to_matrix, set by the placement checks, selects normal or
 * game-over sprites.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlockNew : MonoBehaviour
{
    /// <summary>
    /// World position at touch down; OnMouseUp restores it when the drop is rejected.
    /// </summary>
    Vector3 position;
    Vector3 touchDown;

    Transform temp;
    public List<BPoint> matrix;
    public int id;
    public int blockIndex { get; set; }

    /// <summary>
    /// Collider x offset read on touch down and subtracted from the pointer x while dragging.
    /// </summary>
    private float boxCenterX;
    /// <summary>
    /// True when the last drag position puts every cell on a free board cell; it starts false, so a
    /// release without any drag snaps back.
    /// </summary>
    private bool is_view;
    /// <summary>
    /// Result of the latest placement check; true picks normal sprites, false picks game-over
    /// sprites.
    /// </summary>
    private bool is_add_to_matrix;
    public Transform[] trans;
    /// <summary>
    /// Copy of trans that set_child_layer reorders for depth; trans itself keeps the order matrix
    /// was built in, and the two must not be confused.
    /// </summary>
    List<Transform> list_trans;

    public float pos_x;
    public float pos_y;

    private SpriteRenderer[] spriteRenderers;

    public SpriteRenderer[] spriteRenderersSmallCell;

    private int id_block_child;

    public GameObject[] shadows;
    public GameObject[] cells_small_shadows;

    Vector3 pos_finish;
    float distance;
    /// <summary>
    /// Own copy of the landing cells, taken on release because BlockLayer's list is shared and is
    /// cleared by the next drag.
    /// </summary>
    List<BPoint> listpointsShadow { get; set; }
    private void Awake()
    {
        is_view = false;
        list_trans = new List<Transform>();
        listpointsShadow = new List<BPoint>();
        spriteRenderers = new SpriteRenderer[trans.Length];
        for (int i = 0; i < trans.Length; i++)
        {
            list_trans.Add(trans[i]);
            spriteRenderers[i] = trans[i].GetComponent<SpriteRenderer>();
        }
        pos_y = transform.position.y;

        // Small-cell offsets indexed by id_block_child, so that id must be 0, 1 or 2.
        pos_x_cells_smal = new float[]{ 0.091f, 0.0f, -0.07f };
        pos_y_cells_smal = new float[]{0.146f, 0.125f, 0.146f };
        // One entry per cell, filled by set_matrix with 1 or -1.
        scale_y_cells_smal = new float[trans.Length];

        // Runs last because it fills scale_y_cells_smal and reads the children's world positions,
        // which must still be spaced at distanceBlock * scale_bottom.
        set_matrix();
    }
    /// <summary>
    /// Converts each child's offset from trans[0] into whole grid steps of distanceBlock *
    /// scale_bottom (0.856 * 0.4 = 0.3424 world units) and stores BPoint(rows up, columns right). A
    /// child at +0.3424, +0.3424 from the first becomes BPoint(1, 1); trans[0] itself is BPoint(0,
    /// 0).
    /// </summary>
    private void set_matrix()
    {
        matrix = new List<BPoint>();
        Vector3 v = trans[0].position;
        for (int i = 0; i < trans.Length; i++)
        {
            Vector3 v2 = trans[i].position;
            float n = v2.x - v.x;
            float n2 = v2.y - v.y;
            int x = Mathf.RoundToInt(n / (Data.distanceBlock * Data.scale_bottom));
            int y = Mathf.RoundToInt(n2 / (Data.distanceBlock * Data.scale_bottom));

            bool is_find = false;

            for (int j = 0; j < matrix.Count; j++)
            {
                // Looks for an earlier cell one row higher in the same column; only cells before i
                // in trans are checked, so the result depends on child order.
                if (y + 1 == matrix[j].x && x == matrix[j].y)
                {
                    is_find = true;
                    break;
                }
            }

            if (is_find)
            {
                scale_y_cells_smal[i] = -1f;
            }
            else
                scale_y_cells_smal[i] = 1f;

            matrix.Add(new BPoint(y, x));
        }
    }
    float[] pos_x_cells_smal;
    float[] pos_y_cells_smal;
    float[] scale_y_cells_smal;
    /// <summary>
    /// Prepares the piece as child type id_block_child (0 to 2): shows the tray shadows, orders the
    /// cells by position for depth, and gives the small cells that type's sprite and offset.
    /// </summary>
    public void set_child_layer(int id_block_child)
    {
        set_shadow(true);

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (id_block_child == 0)
            {
                // Type 0 sorts by x descending and the other types by x ascending; on equal x the
                // higher cell comes first.
                list_trans.Sort((Transform trans_pre, Transform trans_next) =>
                {
                    int e = trans_pre.position.x.CompareTo(trans_next.position.x);
                    if (e != 0)
                        return -e;
                    return trans_next.position.y.CompareTo(trans_pre.transform.position.y);
                });
            }
            else
            {
                list_trans.Sort((Transform trans_pre, Transform trans_next) =>
                {
                    int e = trans_pre.position.x.CompareTo(trans_next.position.x);
                    if (e != 0)
                        return e;
                    return trans_next.position.y.CompareTo(trans_pre.transform.position.y);
                });
            }
           
            list_trans[i].localPosition = new Vector3(list_trans[i].localPosition.x, list_trans[i].localPosition.y, 0f);
            // z becomes -0.1 times the number of cells from this one to the end, so three cells in
            // sorted order get -0.3, -0.2 and -0.1.
            list_trans[i].localPosition = list_trans[i].localPosition - new Vector3(0f, 0f, 0.1f * (list_trans.Count - i));
        }


        for (int i = 0; i < spriteRenderersSmallCell.Length; i++)
        {
            spriteRenderersSmallCell[i].sprite = BlockLayer.instance.sprite_blocks[id_block_child];
            spriteRenderersSmallCell[i].transform.localPosition = new Vector3(pos_x_cells_smal[id_block_child], pos_y_cells_smal[id_block_child], 0.1f);
            // Type 2 is mirrored horizontally.
            if (id_block_child == 2)
            {
                spriteRenderersSmallCell[i].transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                spriteRenderersSmallCell[i].transform.localScale = new Vector3(1f, 1f, 1f);
            }
           
        }
        // Stored for OnMouseUp, set_color_enable_add and the snap-back, which reuse it to pick
        // sprites.
        this.id_block_child = id_block_child;
    }
    void OnMouseDown()
    {
        if (BlockLayer.instance.isPause)
            return;
        position = this.transform.position;
        boxCenterX = gameObject.GetComponent<BoxCollider2D>().offset.x;
        touchDown = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The held piece is enlarged to 1.07 and switches to the small-cell shadows.
        this.transform.localScale = new Vector3(1.07f, 1.07f, 1);
        touchDown = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        set_shadow(false);

    }
    void OnMouseDrag()
    {
        if (BlockLayer.instance.isPause)
            return;
        // Restores the held scale and shadows if anything changed the scale since touch down.
        if (this.transform.localScale.x != 1.07f)
        {
            this.transform.localScale = new Vector3(1.07f, 1.07f, 1);
            set_shadow(false);
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 touchNow = ray.origin + ray.direction * distance;
        touchDown = touchNow;
        // The piece is drawn 2.3 units above the pointer and keeps its own z.
        this.transform.position = new Vector3(touchNow.x - boxCenterX, touchNow.y + 2.3f, transform.position.z);

        // Calls the array overload of set_shadow, which recomputes the landing cells and is_view,
        // then set_3d, which restyles each cell for the board cell under it.
        set_shadow(trans);
        set_3d(trans);
    }
    void OnMouseUp()
    {
        if (BlockLayer.instance.isPause)
            return;
        // No valid landing from the last drag: return to the tray position and scale, then rebuild
        // the small-cell sprites and depth.
        if (!is_view)
        {
            SoundManager.PlaySound("put2");
            this.transform.position = position;
            this.transform.localScale = new Vector3(Data.scale_bottom, Data.scale_bottom, Data.scale_bottom);
            for (int i = 0; i < spriteRenderersSmallCell.Length; i++)
            {
                if (is_add_to_matrix)
                {
                    spriteRenderersSmallCell[i].sprite = BlockLayer.instance.sprite_blocks[id_block_child];
                }
                else
                {
                    spriteRenderersSmallCell[i].sprite = BlockLayer.instance.sprite_gameover_blocks[id_block_child];
                }

                spriteRenderersSmallCell[i].transform.localPosition = new Vector3(pos_x_cells_smal[id_block_child], pos_y_cells_smal[id_block_child], 0.1f);
                if (id_block_child == 2)
                {
                    spriteRenderersSmallCell[i].transform.localScale = new Vector3(-1f, 1f, 1f);
                }
                else
                {
                    spriteRenderersSmallCell[i].transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            // Same depth formula as set_child_layer, applied to the order list_trans was last
            // sorted into.
            for (int i = 0; i < list_trans.Count; i++)
            {
                list_trans[i].localPosition = new Vector3(list_trans[i].localPosition.x, list_trans[i].localPosition.y, 0f);
                list_trans[i].localPosition = list_trans[i].localPosition - new Vector3(0f, 0f, 0.1f * (list_trans.Count - i));
            }
            set_shadow(true);
        }
        else
        {
            SoundManager.PlaySound("put1");
            // A landing piece takes no more touches; its copy from the pool takes them again.
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            // Averages the world positions of the landing cells to get the target center; the list
            // is not empty here because is_view is only true after set_shadow added one point per
            // cell.
            pos_finish.x = pos_finish.y = 0;
            listpointsShadow.Clear();
            for (int i = 0; i < BlockLayer.instance.listpointsShadow.Count; i++)
            {
                var p = BlockLayer.instance.cells[BlockLayer.instance.listpointsShadow[i].x, BlockLayer.instance.listpointsShadow[i].y].transform.position;
                pos_finish.x += p.x;
                pos_finish.y += p.y;
                listpointsShadow.Add(BlockLayer.instance.listpointsShadow[i]);
            }

            pos_finish.x = pos_finish.x / BlockLayer.instance.listpointsShadow.Count;
            pos_finish.y = pos_finish.y / BlockLayer.instance.listpointsShadow.Count;

            // Duration is a third of the travel distance with a 0.15 s floor: 1.2 units gives 0.4
            // s, while 0.3 units gives 0.1 s, which is raised to 0.15 s.
            float v = Vector3.Distance(transform.position, new Vector3(pos_finish.x, pos_finish.y, transform.position.z)) / 3f;
            if(v<0.15f)
            {
                v = 0.15f;
            }
            transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), v);
            transform.DOMove(new Vector3(pos_finish.x, pos_finish.y, -2f), v).OnComplete(() =>
           {
               // Board cells become active only once the tween ends, read from the private copy
               // because the shared list may have changed meanwhile.
               for (int i = 0; i < listpointsShadow.Count; i++)
               {
                   BlockLayer.instance.cells[listpointsShadow[i].x, listpointsShadow[i].y].set_active();
               }
               BlockLayer.instance.SetListEffectEnableUnique(false, null);
               // Removed before the count check, so placing the last remaining piece triggers
               // SpawnBlocks.
               BlockLayer.instance.blocks.Remove(this);
               if (BlockLayer.instance.blocks.Count <= 0)
               {
                   BlockLayer.instance.SpawnBlocks();
               }
               BlockLayer.instance.CheckEat();
               BlockLayer.instance.Block_Up();
               BlockLayer.instance.CheckAndChangeSmallCell();
               BlockLayer.instance.SaveMap();
               BlockLayer.instance.CheckEnablePlay();
               gameObject.GetComponent<BoxCollider2D>().enabled = true;
               ObjectPool.instance.PoolObject(gameObject, 0f);

           });
        }
    }

    /// <summary>
    /// Anchors the shape at the board cell under trans[0] and accepts the drop only if every cell
    /// lands inside the 8 by 8 board on an inactive cell, since an active board cell counts as
    /// filled. The shared list is cleared first and filled only on success, so it is empty whenever
    /// is_view is false.
    /// </summary>
    private void set_shadow(Transform[] trans)
    {
        BlockLayer.instance.listpointsShadow.Clear();
        bool is_view = true;
        var pos = Data.PositionToMatrix(trans[0].position);
        for (int i = 0; i < this.trans.Length; i++)
        {
            var p = change_localmaxtrix_to_worldmatrix(i, pos.x, pos.y);

            if (p.x < 0 || p.x > 7 || p.y < 0 || p.y > 7 || BlockLayer.instance.cells[p.x, p.y].gameObject.activeSelf)
            {
                is_view = false;
                break;
            }
        }

        if (is_view)
        {
            for (int i = 0; i < this.trans.Length; i++)
            {
                var p = change_localmaxtrix_to_worldmatrix(i, pos.x, pos.y);
                BlockLayer.instance.listpointsShadow.Add(p);
            }
        }

        this.is_view = is_view;
    }
    /// <summary>
    /// For each cell, picks the small-cell sprite, position and vertical flip from the board cell
    /// under it, clamped to the board edge, and sets the cell's z from that board cell's z.
    /// </summary>
    private void set_3d(Transform[] trans)
    {
        Vector3 pos_small_cell;
        int id_cell_small;
        Vector3 scale_small_cell;
        int k, m;
        float pos_z = 0;

        var pos = Data.PositionToMatrix(trans[0].position);
        for (int i = 0; i < this.trans.Length; i++)
        {
            var p = change_localmaxtrix_to_worldmatrix(i, pos.x, pos.y);

            k = p.x;
            m = p.y;

            // Cells off the board get 0.1 added to their z.
            if (k < 0 || k > 7 || m < 0 || m > 7)
                pos_z = 0.1f;
            else
            {
                pos_z = 0f;
            }
            if (k < 0)
                k = 0;
            if (k > 7)
                k = 7;

            if (m < 0)
                m = 0;
            if (m > 7)
                m = 7;

            // Sprite index from the clamped row k and column m: k = 2, m = 3 gives 11 +
            // cells_delta_id[3].
            id_cell_small = k * 4 + m + BlockLayer.instance.cells_delta_id[m];

            // Below row 4, a cell with a piece cell directly above it uses an index lowered by 12
            // + (k - 5) * 8 (20 at k = 6) and is flipped vertically.
            if (k > 4 && scale_y_cells_smal[i]<0)
            {
                id_cell_small = id_cell_small -( 12 + (k - 5) * 8);
                scale_small_cell = new Vector3(BlockLayer.instance.cells[k, m].small_cell.transform.localScale.x, -1, 1);
            }
            else
            {
                scale_small_cell = new Vector3(BlockLayer.instance.cells[k, m].small_cell.transform.localScale.x, 1, 1);
            }
            pos_small_cell = new Vector3(BlockLayer.instance.cells_small_x[m], BlockLayer.instance.cells_small_y[k], 0.1f);

            if (is_add_to_matrix)
            {
                spriteRenderersSmallCell[i].sprite = BlockLayer.instance.sprites_cell_small[id_cell_small];
            }
            else
            {
                spriteRenderersSmallCell[i].sprite = BlockLayer.instance.sprites_cell_small_gameover[id_cell_small];
            }
            spriteRenderersSmallCell[i].transform.localPosition = pos_small_cell;
            spriteRenderersSmallCell[i].transform.localScale = scale_small_cell;

            // z is the board cell's z minus 2.5, plus 0.1 when the cell is off the board.
            trans[i].transform.position = new Vector3(trans[i].transform.position.x, trans[i].transform.position.y, BlockLayer.instance.cells[k, m].transform.position.z - 2.5f + pos_z);

        }
    }
    /// <summary>
    /// Maps shape cell count_in_localmatrix onto the board from an anchor row and column; rows
    /// count downward, so anchor (3, 4) with offset BPoint(1, 1) gives (2, 5).
    /// </summary>
    private BPoint change_localmaxtrix_to_worldmatrix(int count_in_localmatrix, int i_worldmatrix, int j_worldmatrix)
    {
        int i = i_worldmatrix - matrix[count_in_localmatrix].x;
        int j = j_worldmatrix + matrix[count_in_localmatrix].y;

        return new BPoint(i, j);
    }
    /// <summary>
    /// Tests whether the shape fits with its first cell at board (i, j), stopping at the first
    /// blocked cell, and stores the answer in is_add_to_matrix for later sprite choices.
    /// </summary>
    public bool check_enable_add_in_matrix(int i, int j)
    {
        bool is_view = true;

        for (int t = 0; t < trans.Length; t++)
        {
            is_view = check_cell_enable_add_inmatrix(t, i, j);

            if (!is_view)
                break;
        }

        this.is_add_to_matrix = is_view;

        return is_view;
    }
    /// <summary>
    /// A cell fits if it lies within Data.col_row rows and columns and the board cell there is
    /// inactive.
    /// </summary>
    private bool check_cell_enable_add_inmatrix(int count_in_matrix, int i, int j)
    {
        bool is_view = true;

        var p = change_localmaxtrix_to_worldmatrix(count_in_matrix, i, j);
        if (p.x < 0 || p.x >= Data.col_row || p.y < 0 || p.y >= Data.col_row || BlockLayer.instance.cells[p.x, p.y].gameObject.activeSelf)
        {
            is_view = false;
        }
        return is_view;
    }
    /// <summary>
    /// Switches the main cells to sprite 3 of the normal or game-over set and the small cells to
    /// this type's sprite from the same set, then records the state.
    /// </summary>
    public void set_color_enable_add(bool is_add)
    {
        Sprite sp;
        if (is_add)
        {
            sp = BlockLayer.instance.sprite_blocks[3];
            for (int i = 0; i < spriteRenderersSmallCell.Length; i++)
            {
                spriteRenderersSmallCell[i].sprite = BlockLayer.instance.sprite_blocks[id_block_child];
            }
        }
        else
        {
            sp = BlockLayer.instance.sprite_gameover_blocks[3];
            for (int i = 0; i < spriteRenderersSmallCell.Length; i++)
            {
                spriteRenderersSmallCell[i].sprite = BlockLayer.instance.sprite_gameover_blocks[id_block_child];
            }
        }
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sprite = sp;
        }

        is_add_to_matrix = is_add;
    }

    /// <summary>
    /// Returns the board cells the shape would cover with its first cell at (i, j), or null if any
    /// cell is off the board or filled; unlike check_enable_add_in_matrix it leaves
    /// is_add_to_matrix unchanged.
    /// </summary>
    public List<BPoint> check_unique_ability(int i, int j)
    {
        List<BPoint> r = new List<BPoint>();

        bool is_add = true;
        for (int t = 0; t < trans.Length; t++)
        {
            is_add = check_cell_enable_add_inmatrix(t, i, j);

            if (!is_add)
                break;

            var m = change_localmaxtrix_to_worldmatrix(t, i, j);

            r.Add(m);
        }

        if (is_add)
        {
            return r;
        }

        return null;
    }
    /// <summary>
    /// true shows the tray shadows and hides the small-cell shadows; false does the reverse while
    /// the piece is held.
    /// </summary>
    private void set_shadow(bool is_below_active)
    {
        for (int i = 0; i < this.shadows.Length; i++) this.shadows[i].SetActive(is_below_active);
        for (int i = 0; i < this.cells_small_shadows.Length; i++) this.cells_small_shadows[i].SetActive(!is_below_active);
    }
}
