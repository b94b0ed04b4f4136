/*
 * Runs a grid block-placement game on one scene object, exposed through the static instance. Start
 * builds two parallel grids of Cell objects, the cells grid and the effects grid. It then either
 * restores a saved board or spawns three pieces. After that, CheckStart or CheckEnablePlay scans
 * for any legal move. CheckEat marks full rows and columns, and Block_Up and EatCells clear them
 * and score them. The board state lives in cells, where an active GameObject means an occupied
 * square, together with blocks, m_score and isPause. SaveMap and ClearDataMap keep a JSON copy of
 * that state in PlayerPrefs, and DOTween drives the opening and game-over animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvmeTo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BlockLayer : MonoBehaviour, GameOver.IGameOverListener, BInputField.IBInputFieldListener, LeaderBoard.ILeaderBoardListener
{
    /// <summary>
    /// Singleton slot: Awake assigns the first instance here, and any later copy destroys its own
    /// GameObject.
    /// </summary>
    public static BlockLayer instance;
    /// <summary>
    /// Pieces currently offered to the player; CreateBlock appends to this list, and SaveMap skips
    /// null entries in it.
    /// </summary>
    public List<BlockNew> blocks;
    public Text Txtscore;
    public Text Txtfps;
    /// <summary>
    /// Real score; num holds the value the label shows, which DOTween moves toward this number.
    /// </summary>
    private int m_score;
    private int rank;
    private int avt;
    public GameOver gameOver;
    public LeaderBoard leaderBoard;
    public BInputField bInputField;
    public AudioSource bgMusic;
    private int count_block;
    public bool isPause;
    private bool isFirst;
    public GameObject boardGame;
    public GameObject close;
    public GameObject top_boder;
    public GameObject top_boder_ui;
    public GameObject cellPrefab;
    /// <summary>
    /// Occupancy grid indexed [i, j]; every check in this class treats cells[i,
    /// j].gameObject.activeSelf as "square is filled".
    /// </summary>
    public Cell[,] cells;
    /// <summary>
    /// Second grid at the same positions; this class only reads its transforms, to place suggestion
    /// markers.
    /// </summary>
    public Cell[,] effects;
    public GameObject effect_objs;
    public LabelGui textGUIPrefabs;
    public GameObject[] efect;
    public Sprite[] efectSpr;
    public Sprite[] sprite_blocks;
    public Sprite[] sprite_gameover_blocks;
    public Sprite[] sprite_musics;
    public Sprite[] sprites_cell_small;
    public Sprite[] sprites_cell_small_gameover;
    public Image cicle_chicken;
    public Image image_button_sound;
    public GameObject viewVideo;
    private bool is_view_video = false;
    /// <summary>
    /// Flipped at the start of every SpawnBlocks call and set again when id 3 is drawn; it decides
    /// whether piece id 3 may appear.
    /// </summary>
    private bool allow_have_id_three = false;
    private List<GameObject> list_sugget_cells;
    /// <summary>
    /// The per-index tables below are filled in Awake with 8 entries and indexed by row or column,
    /// so Data.col_row must not exceed 8.
    /// </summary>
    public float[] cells_small_x;
    public float[] cells_small_y;
    public int[] cells_delta_id;
    public float[] cells_delta_sacle;
    public float[] cells_small_shadown_posx;
    public GameObject highScoreObject;
    public GameObject highScoreUI;
    public Camera cameraUITOP;

    /// <summary>
    /// When this is not -1, every piece SpawnBlocks creates uses this id instead of the random one.
    /// </summary>
    public int idtestxxxx;

    private int addScore;
    private int num;
    private bool isNewBest;
    private GameObject[] DestroyableObjects;

    /// <summary>
    /// Reused save buffer; SaveMap and ClearDataMap clear and refill it before serialising it into
    /// "MapData".
    /// </summary>
    private MapSaveData list = new MapSaveData();

    /// <summary>
    /// Block_Up adds one point per entry and averages the clearable entries' positions to place the
    /// clear effect.
    /// </summary>
    public List<BPoint> listpointsShadow { get; set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        // Writes back the stored value, or the default, so that both keys exist from the first run
        // on.
        PlayerPrefs.SetInt("BEST", PlayerPrefs.GetInt("BEST", 0));
        PlayerPrefs.SetString("Name", PlayerPrefs.GetString("Name", string.Empty));
        list.cells = new List<MapSaveData.CellData>();
        list.blocks = new List<MapSaveData.BlockData>();
        listpointsShadow = new List<BPoint>();
        cells_small_x = new float[]{ 0.046f, 0.030f, 0.018f, 0.000f, 0.000f, -0.018f, -0.030f, -0.046f };
        cells_small_y = new float[]{ -0.044f, -0.034f, -0.024f, -0.002f, -0.001f, 0.019f, 0.030f, 0.036f };
        cells_small_shadown_posx = new float[]{ 0.113f, 0.082f, 0.056f, 0.030f, -0.015f, -0.032f, -0.055f, -0.123f };
        // Same offsets as _delata_u in create_cells; here they shift the small-cell image id per
        // column.
        cells_delta_id = new int[]{ 0, 0, 0, 0, -1, -3, -5, -7 };
        cells_delta_sacle = new float[]{ 1, 1, 1, 1, -1, -1, -1, -1 };
        Data.is_sound = PlayerPrefs.GetInt(Data.key_sound, 1);
        // Data.is_sound is 0 or 1 and indexes sprite_musics directly, so that array needs at least
        // two sprites.
        image_button_sound.sprite = sprite_musics[Data.is_sound];
        // Input stays paused until Open or NoOpen finishes loading the board.
        isPause = true;
    }

    // Use this for initialization
    void Start()
    {
        bInputField.addInputFieldListener(this);
        if (Data.is_sound == 1)
        {
            bgMusic.Play();
        }
        gameOver.addGameOverListener(this);
        leaderBoard.addLeaderBoardListener(this);
        blocks = new List<BlockNew>();
        // Both grids must exist before Open or NoOpen run, because SetupMap and CheckStart read
        // cells.
        cells = create_cells(Data.col_row, transform);
        effects = create_cells(Data.col_row, effect_objs.transform);
        allow_have_id_three = false;

        list_sugget_cells = new List<GameObject>();

        is_view_video = false;

        // Replay sets Data.is_replay and GameOver clears it; a replay skips the opening animation.
        if (Data.is_replay == true)
        {
            NoOpen();
        }
        else
        {
            Open();
        }
    }

    /// <summary>
    /// Builds a row_col by row_col grid of inactive (empty) cells under parent, giving each a depth
    /// offset and a small-cell image id.
    /// </summary>
    private Cell[,] create_cells(int row_col, Transform parent)
    {
        Cell[,] cells_temp = new Cell[row_col, row_col];
        int[] _delata_u = new int[] {0, 0, 0, 0, -1, -3, -5, -7};
        float z = 0;
        for (int i = 0; i < row_col; i++)
            for (int j = 0; j < row_col; j++)
            {
                // Depth rises with row and column so that later cells draw in front. Example with
                // i=5 and j=6: (6-5 + (5-3)*4)*0.01 = 0.09.
                z = (j + _delata_u[j] + (i + _delata_u[i]) * 4) * 0.01f;
                GameObject celltemp = Instantiate(cellPrefab);
                celltemp.transform.parent = parent;
                celltemp.isStatic = true;
                celltemp.transform.position = Data.MatrixToPosition(i, j) + new Vector3(0, 0, -z);
                Cell _cell_temp = celltemp.GetComponent<Cell>();
                // Example with i=5 and j=6: 5*4 + 6 + (-5) = 21, which is used as the index into
                // sprites_cell_small.
                int _id_cell_temp = i * 4 + j + cells_delta_id[j];
                _cell_temp.id_image_cell = _id_cell_temp;
                _cell_temp.x_matrix = i;

                _cell_temp.SetSmallCell(cells_small_x[j], cells_small_y[i], sprites_cell_small[_id_cell_temp], cells_delta_sacle[j], cells_small_shadown_posx[j], i < 7, _id_cell_temp);

                cells_temp[i, j] = _cell_temp;
                celltemp.SetActive(false);
            }
        return cells_temp;
    }

    /// <summary>
    /// Toggles Data.is_sound between 0 and 1, starts or pauses the music to match, and persists the
    /// choice.
    /// </summary>
    public void SetSound()
    {
        SoundManager.PlaySound("btn");
        if (Data.is_sound == 0)
        {
            Data.is_sound = 1;
        }
        else
        {
            Data.is_sound = 0;
        }
        if (Data.is_sound == 1)
        {
            bgMusic.Play();
        }
        else
        {
            if (bgMusic.isPlaying)
                bgMusic.Pause();
        }
        image_button_sound.sprite = sprite_musics[Data.is_sound];
        PlayerPrefs.SetInt(Data.key_sound, Data.is_sound);
        PlayerPrefs.Save();
    }

    public void ShowLoading()
    {
        // Calls HideLoading after 2.5 seconds; HideLoading has an empty body.
        DOVirtual.DelayedCall(2.5f, () => {
            HideLoading();
        });
    }

    public void HideLoading()
    {
    }

    /// <summary>
    /// Creates three pieces in slots x = -2, 0 and 2, with random ids whose range depends on
    /// m_score.
    /// </summary>
    public void SpawnBlocks()
    {
        count_block = 3;
        float[] x_spawn = new float[]{ -2f, 0f, 2f };
        bool _temp_have_id_three = false;

        // id 3 can only be drawn while this flag is true after the flip, and on such a call at
        // most one piece gets id 3. The next call then flips the flag to false, and the second
        // loop rerolls every 3, so calls alternate.
        allow_have_id_three = !allow_have_id_three;

        for (int i = 0; i < count_block; i++)
        {
            int idRandom = 0;
            if (allow_have_id_three)
            {
                do
                {
                    // The id range grows with score: below 3000 ids 0-11, from 3000 to below
                    // 5000 ids 0-12, otherwise 0-13.
                    if (m_score < 3000)
                    {
                        idRandom = UnityEngine.Random.Range(0, 12);
                    }
                    else if (3000 <= m_score && m_score < 5000)
                    {
                        idRandom = UnityEngine.Random.Range(0, 13);
                    }
                    else
                    {
                        idRandom = UnityEngine.Random.Range(0, 14);
                    }
                } while (idRandom == 3 && _temp_have_id_three == true);
            }
            else
            {
                do
                {
                    if (m_score < 3000)
                    {
                        idRandom = UnityEngine.Random.Range(0, 12);
                    }
                    else if (3000 <= m_score && m_score < 5000)
                    {
                        idRandom = UnityEngine.Random.Range(0, 13);
                    }
                    else
                    {
                        idRandom = UnityEngine.Random.Range(0, 14);
                    }
                } while (idRandom == 3 && allow_have_id_three == false);
            }

            if (idRandom == 3)
            {
                _temp_have_id_three = true;
                allow_have_id_three = true;
            }

            // The override comes after the id-3 bookkeeping, so the alternation still follows the
            // random draw.
            if (idtestxxxx != -1)
            {
                idRandom = idtestxxxx;
            }
            CreateBlock(idRandom, x_spawn[i]);
        }
    }

    /// <summary>
    /// For each piece, scans the empty cells until the first square where it fits, and colours the
    /// piece by whether it fits anywhere. count_enable counts the pieces that fit.
    /// </summary>
    public void CheckEnablePlay()
    {
        int count_enable = 0;
        int _index_box = 0;
        for (int i = 0; i < blocks.Count; i++)
        {
            bool check = false;
            for (int j = 0; j < Data.col_row; j++)
            {
                for (int k = 0; k < Data.col_row; k++)
                {
                    if (cells[j, k].gameObject.activeSelf == false && blocks[i].check_enable_add_in_matrix(j, k))
                    {
                        _index_box = i;
                        count_enable++;
                        check = true;
                        break;
                    }
                }
                if (check == true)
                {
                    break;
                }
            }
            blocks[i].set_color_enable_add(check);
        }
        if (count_enable == 0)
        {
            // With no piece fitting, a rescue video is offered only if an ad is ready, the score
            // is above 1500 and no video has been watched since Start; otherwise the game ends.
            if (TestAdmob.instance.IsReadyVideoUnityAds(Data.placementIDUnityAds) == true && m_score > 1500 && is_view_video == false)
            {
                ViewVideoLayer(true);
            }
            else
            {
                GameOver();
            }
        }
        // _index_box holds the last piece that fit, so when the count is 1 it is the only playable
        // piece. Markers appear only if that piece has exactly one placement.
        if (count_enable == 1)
        {
            List<List<BPoint>> w = CheckEnableUnique(blocks[_index_box]);
            if (w.Count == 1)
            {
                SetListEffectEnableUnique(true, w[0]);
            }
        }
    }

    /// <summary>
    /// Collects the placements that check_unique_ability reports for the block and stops once it
    /// has more than one, so the result holds 0, 1 or 2 entries.
    /// </summary>
    private List<List<BPoint>> CheckEnableUnique(BlockNew block)
    {
        List<List<BPoint>> _list = new List<List<BPoint>>();
        for (int x = 0; x < Data.col_row; x++)
        {
            for (int y = 0; y < Data.col_row; y++)
            {
                if (cells[x, y].gameObject.activeSelf == false && block.check_unique_ability(x, y) != null)
                {
                    _list.Add(block.check_unique_ability(x, y));
                }
                if (_list.Count > 1)
                {
                    break;
                }
            }
            if (_list.Count > 1)
            {
                break;
            }
        }
        return _list;
    }

    /// <summary>
    /// Same scan as CheckEnablePlay, run after loading; a loaded board with no possible move is
    /// wiped and the scene is reloaded instead of ending the game.
    /// </summary>
    private void CheckStart()
    {
        int count_enable = 0;
        int _index_box = 0;
        for (int i = 0; i < blocks.Count; i++)
        {
            bool check = false;
            for (int j = 0; j < Data.col_row; j++)
            {
                for (int k = 0; k < Data.col_row; k++)
                {
                    if (cells[j, k].gameObject.activeSelf == false && blocks[i].check_enable_add_in_matrix(j, k))
                    {
                        _index_box = i;
                        count_enable++;
                        check = true;
                        break;
                    }
                }
                if (check == true)
                {
                    break;
                }
            }
            blocks[i].set_color_enable_add(check);
        }
        if (count_enable == 0)
        {
            ClearDataMap();
            SceneManager.LoadScene("GameScreen");
        }
        if (count_enable == 1)
        {
            List<List<BPoint>> w = CheckEnableUnique(blocks[_index_box]);
            if (w.Count == 1)
            {
                SetListEffectEnableUnique(true, w[0]);
            }
        }
    }

    /// <summary>
    /// The label shows the value being tweened.
    /// </summary>
    public int Number
    {
        get{ return num; }
        set
        {
            num = value;
            Txtscore.text = num.ToString();
        }
    }

    /// <summary>
    /// Adds to the real score and tweens the displayed Number from its current value to the new
    /// total over 2 seconds.
    /// </summary>
    void AddScore(int ScoreAd)
    {
        m_score += ScoreAd;

        DOTween.To(() => Number, x => Number = x, m_score, 2);
    }

    /// <summary>
    /// Scores one point per shadow point, then clears lines if any of those points is flagged
    /// CanEat. In this class only CheckEat sets that flag.
    /// </summary>
    public void Block_Up()
    {
        AddScore(listpointsShadow.Count);

        var center = Vector3.zero;
        int count = 0;
        for (int i = 0; i < listpointsShadow.Count; i++)
        {
            var p = listpointsShadow[i];
            if (cells[p.x, p.y].CanEat)
            {
                count++;
                center += cells[p.x, p.y].gameObject.transform.position;
            }
        }
        if (count > 0)
        {
            center /= count;
            EatCells(center);
        }
    }

    /// <summary>
    /// Stores the coordinates of each occupied cell, plus each piece's slot x, y and id, as JSON.
    /// The presence of "Score_cur" is what Open and NoOpen use to choose restoring over spawning.
    /// </summary>
    public void SaveMap()
    {
        list.cells.Clear();
        list.blocks.Clear();

        for (int i = 0; i < Data.col_row; i++)
        {
            for (int j = 0; j < Data.col_row; j++)
            {
                if (cells[i, j].gameObject.activeSelf == true)
                {
                    MapSaveData.CellData mm = new MapSaveData.CellData();
                    mm.x = i;
                    mm.y = j;
                    list.cells.Add(mm);
                }
            }
        }

        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i] != null)
            {
                MapSaveData.BlockData mm = new MapSaveData.BlockData();
                mm.x = blocks[i].pos_x;
                mm.y = blocks[i].gameObject.transform.position.y;
                mm.id = blocks[i].id;
                list.blocks.Add(mm);
            }
        }
        PlayerPrefs.SetInt("Score_cur", m_score);
        string data = JsonUtility.ToJson(list, true);
        PlayerPrefs.SetString("MapData", data);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Deleting "Score_cur" makes the next start spawn a fresh board; "MapData" is rewritten with
    /// an empty cell list.
    /// </summary>
    public void ClearDataMap()
    {
        PlayerPrefs.DeleteKey("Score_cur");
        list.cells.Clear();
        string data = JsonUtility.ToJson(list, true);
        PlayerPrefs.SetString("MapData", data);
    }

    /// <summary>
    /// Reactivates the saved cells, then recomputes the small-cell sprites, which depend on the
    /// neighbour above, and recreates the pieces in their saved slots.
    /// </summary>
    public void SetupMap()
    {
        m_score = PlayerPrefs.GetInt("Score_cur");
        string _data = PlayerPrefs.GetString("MapData");
        MapSaveData json_obj_info = JsonUtility.FromJson<MapSaveData>(_data);
        for (int i = 0; i < json_obj_info.cells.Count; i++)
        {
            cells[json_obj_info.cells[i].x, json_obj_info.cells[i].y].set_active();
        }
        CheckAndChangeSmallCell();
        for (int i = 0; i < json_obj_info.blocks.Count; i++)
        {
            CreateBlock(json_obj_info.blocks[i].id, json_obj_info.blocks[i].x);
        }
        DOTween.To(() => Number, x => Number = x, m_score, 2);
    }

    /// <summary>
    /// Takes piece "Block"+id from the pool, starts it 7 units to the right of its slot and slides
    /// it in over 0.3 s. The slot x -2 maps to child layer 0, 0 maps to 1, and any other value maps
    /// to 2.
    /// </summary>
    void CreateBlock(int id, float posx)
    {
        string _name = "Block" + id;
        GameObject block = ObjectPool.instance.GetObjectForType(_name, false, true);
        block.transform.localScale = new Vector3(Data.scale_bottom, Data.scale_bottom, Data.scale_bottom);
        int _index_child_block = 0;

        if (posx == -2f)
        {
            _index_child_block = 0;
        }
        else if (posx == 0)
        {
            _index_child_block = 1;
        }
        else
        {
            _index_child_block = 2;
        }
        BlockNew block_temp = block.GetComponent<BlockNew>();
        block.transform.position = new Vector3(posx + 7, block_temp.pos_y, -2);
        block_temp.set_child_layer(_index_child_block);
        blocks.Add(block_temp);
        block_temp.pos_x = posx;
        block.transform.DOMoveX(posx, 0.3f);
    }
    
    #region Check-Dieu-Kien
    /// <summary>
    /// Flags CanEat on every cell of each fully occupied row, then of each fully occupied column. A
    /// cell where a full row and a full column cross is flagged twice but counted once by EatCells.
    /// </summary>
    public void CheckEat()
    {
        for (int i = 0; i < Data.col_row; i++)
        {
            bool check = true;
            for (int j = 0; j < Data.col_row; j++)
            {
                check &= cells[i, j].gameObject.activeSelf;
                if (check == false)
                {
                    break;
                }
            }
            if (check == true)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    cells[i, j].CanEat = check;
                }
            }
        }
        for (int j = 0; j < Data.col_row; j++)
        {
            bool check = true;
            for (int i = 0; i < Data.col_row; i++)
            {
                check &= cells[i, j].gameObject.activeSelf;
                if (check == false)
                {
                    break;
                }
            }
            if (check == true)
            {
                for (int i = 0; i < Data.col_row; i++)
                {
                    cells[i, j].CanEat = check;
                }
            }
        }
    }

    void Efect(int i, Vector3 po)
    {
        // Spawns effect prefab i 0.6 above the point, grows it after 0.2 s and destroys it after 1
        // s.
        GameObject g = Instantiate(efect[i]);
        g.transform.position = new Vector3(po.x, po.y + 0.6f, po.z);
        g.transform.DOScale(0.8f, 0.5f).SetEase(Ease.OutBounce).SetDelay(0.2f);
        Destroy(g, 1f);
    }

    /// <summary>
    /// Clears every CanEat cell and scores by how many were cleared. With Data.col_row of 8: one
    /// line (8 cells) scores 72. A crossing row and column (15 cells) gives 202.5, which
    /// Mathf.RoundToInt rounds to 202. Two parallel lines (16 cells) score 216 at the 1.5 tier.
    /// </summary>
    void EatCells(Vector3 po)
    {
        int count = 0;
        Vector3 centerpo = Vector3.zero;
        for (int i = 0; i < Data.col_row; i++)
        {
            for (int j = 0; j < Data.col_row; j++)
            {
                if (cells[i, j].CanEat == true)
                {
                    count++;
                    cells[i, j].Eat(i, j);
                    centerpo += cells[i, j].gameObject.transform.position;
                }
            }
        }
        centerpo /= count;
        // Pulls the effect 0.5 inward when it is left of -3 or right of 3, keeping it on screen,
        // and forces z to -2.
        if (po.x < -3f) po = new Vector3(po.x + 0.5f, po.y, -2f);
        else if (po.x < 3f) po = new Vector3(po.x, po.y, -2f);
        else po = new Vector3(po.x - 0.5f, po.y, -2f);

        if (count > 0)
        {
            SoundManager.PlaySound("erase");
            if (count < Data.col_row + 1)
            {
                addScore = 9 * count;
            }
            else if (count < Data.col_row * 2 + 1)
            {
                addScore = Mathf.RoundToInt(count * 9 * 1.5f);
                Efect(0, po);
                SoundManager.PlaySound("sound_good");
            }
            else if (count < Data.col_row * 3 + 1)
            {
                addScore = 9 * count * 2;
                Efect(1, po);
                SoundManager.PlaySound("sound_great");
            }
            else if (count < Data.col_row * 4 + 1)
            {
                addScore = 9 * count * 3;
                Efect(2, po);
                SoundManager.PlaySound("sound_amazing");
            }
            else
            {
                addScore = 9 * count * 4;
                Efect(3, po);
                SoundManager.PlaySound("sound_exilent");
            }
            AddScore(addScore);
        }
    }

    /// <summary>
    /// Shows a floating score label at pos that grows after 0.2 s and is destroyed after 1 s.
    /// </summary>
    void EFTXT(Vector2 pos, int score)
    {
        LabelGui l = Instantiate(textGUIPrefabs);
        l.setText(score.ToString());
        l.Build();
        l.gameObject.transform.position = new Vector3(pos.x, pos.y - 0.15f, -2f);
        Destroy(l.gameObject, 1f);
        l.transform.DOScale(0.5f, 0.5f).SetEase(Ease.OutBounce).SetDelay(0.2f);
    }
    #endregion

    /// <summary>
    /// Indices are not range-checked; both must lie in 0..Data.col_row-1.
    /// </summary>
    public bool Block_CheckHasCell(int imatrix, int jmatrix)
    {
        if (cells[imatrix, jmatrix].gameObject.activeSelf == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the replay flag and the save first, so the next start is fresh. The board shrinks,
    /// occupied cells play Lose, and after 1.5 s of unscaled time the close panel drops from y 7.8
    /// to 1.04. The best score is then updated and the game-over screen shown.
    /// </summary>
    void GameOver()
    {
        Data.is_replay = false;
        isPause = true;
        ClearDataMap();
        SoundManager.PlaySound("over");
        cameraUITOP.depth = 2.5f;
        boardGame.transform.DOScale(new Vector3(0.975f, 0.975f, 0.975f), 0.5f);
        transform.DOScale(new Vector3(0.97f, 0.97f, 0.97f), 0.5f).OnComplete(() => {
            effect_objs.transform.localScale = new Vector3(0.97f, 0.97f, 0.97f);

            for (int i = 0; i < Data.col_row; i++)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    if (cells[i, j].gameObject.activeSelf == true)
                    {
                        cells[i, j].Lose(i, j);
                    }
                }
            }

            DOVirtual.DelayedCall(1.5f, () => {
                close.transform.position = new Vector3(0, 7.8f, -1f);
                
                close.SetActive(true);
                top_boder.SetActive(true);
                top_boder_ui.SetActive(true);
                close.transform.DOMoveY(1.04f, 0.3f).OnComplete(() => {
                    top_boder.SetActive(false);
                    top_boder_ui.SetActive(false);
                    close.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetDelay(0.5f).OnComplete(() => {
                        // isNewBest is set only here; showGameOver reads it to decide whether to
                        // play the high-score screen first.
                        int best = PlayerPrefs.GetInt("BEST", 0);
                        if (best < m_score)
                        {
                            isNewBest = true;
                            PlayerPrefs.SetInt("BEST", m_score);
                            PlayerPrefs.Save();
                            best = m_score;
                            SoundManager.PlaySound("newbest");
                        }
                        StartCoroutine(showGameOver(0f, best));
                    });
                });
            }, true);
        });



    }

    /// <summary>
    /// true pauses play, shows the video offer and fills the timer circle over 1 s; false closes
    /// the offer and ends the game.
    /// </summary>
    public void ViewVideoLayer(bool is_active)
    {
        isPause = is_active;
        viewVideo.SetActive(is_active);
        if (is_active == true)
        {
            cicle_chicken.DOFillAmount(1, 1f);
        }
        else
        {
            GameOver();
        }
    }

    /// <summary>
    /// Rescue after a video: calls Eat on the top-left quarter (4 by 4 when Data.col_row is 8),
    /// then rechecks the moves and saves the board.
    /// </summary>
    public void SaveMe()
    {
        isPause = false;
        viewVideo.SetActive(false);
        for (int i = 0; i < Data.col_row / 2; i++)
        {
            for (int j = 0; j < Data.col_row / 2; j++)
            {
                cells[i, j].Eat(i, j);
            }
        }
        CheckEnablePlay();
        SaveMap();
    }

    public void ShowVideoUnityAds()
    {
        // Stops CheckEnablePlay from offering another video until Start runs again.
        is_view_video = true;
        TestAdmob.instance.ShowAd(Data.placementIDUnityAds);
    }

    public float deltaTime = 0.0f;

    /// <summary>
    /// Shows an interstitial, then the game-over panel; a new best first shows the high-score
    /// screens for 4 unscaled seconds.
    /// </summary>
    IEnumerator showGameOver(float delay, int best)
    {
        yield return new WaitForSeconds(delay);
        TestAdmob.instance.ShowInterstitial();

        if (isNewBest == false)
        {
            gameOver.show(m_score, best);
        }
        else
        {
            highScoreObject.SetActive(true);
            highScoreUI.SetActive(true);

            DOVirtual.DelayedCall(4, () => {
                highScoreObject.SetActive(false);
                highScoreUI.SetActive(false);

                gameOver.show(m_score, best);
            }, true);
        }
    }

    public void SettingLayer_ChangeAudioSetting(bool isEnabled)
    {
        if (isEnabled)
        {
            bgMusic.Play();
        }
        else
        {
            if (bgMusic.isPlaying)
                bgMusic.Pause();
        }
    }

    public void SettingLayer_ShowLeaderBoard()
    {
        leaderBoard.Show();
    }

    public void GameOver_ShowLeaderBoard()
    {
        leaderBoard.Show();
    }

    /// <summary>
    /// Button 0 saves the typed name. Button 1 while isFirst is set saves "Player" plus a number
    /// from 100 to 1999, since the upper bound of Random.Range is exclusive.
    /// </summary>
    public void BInputField_ButtonClicked(string text, int buttonIndex)
    {
        if (buttonIndex == 0)
        {
            PlayerPrefs.SetString("Name", text);
            PlayerPrefs.Save();
            if (leaderBoard.gameObject.activeSelf)
            {
                leaderBoard.Show();
            }
        }
        else if (buttonIndex == 1 && isFirst)
        {
            PlayerPrefs.SetString("Name", "Player" + UnityEngine.Random.Range(100, 2000));
            PlayerPrefs.Save();
        }
    }

    public void LeaderBoard_Rename()
    {
        bInputField.Show();
    }

    /// <summary>
    /// true places a pooled marker at each point, 0.1 in front of the effects cell, and bPoints
    /// must then be non-null; false returns every marker to the pool.
    /// </summary>
    public void SetListEffectEnableUnique(bool is_enable, List<BPoint> bPoints = null)
    {
        if (is_enable == true)
        {
            for (int i = 0; i < bPoints.Count; i++)
            {
                GameObject point_temp = ObjectPool.instance.GetObjectForType("suggest_cell", false, true);
                point_temp.transform.position = effects[bPoints[i].x, bPoints[i].y].transform.position - new Vector3(0, 0, 0.1f);
                list_sugget_cells.Add(point_temp);
            }
        }
        else
        {
            for (int i = 0; i < list_sugget_cells.Count; i++)
            {
                ObjectPool.instance.PoolObject(list_sugget_cells[i], 0f);
            }
            list_sugget_cells.Clear();
        }
    }

    /// <summary>
    /// For rows 5 and up, an occupied cell whose upper neighbour is occupied gets its image id
    /// lowered by 12 + (i-5)*8 and a scale of -1. Example: row 5, column 6, id 21 becomes 9.
    /// </summary>
    public void CheckAndChangeSmallCell()
    {
        for (int i = 5; i < Data.col_row; i++)
        {
            for (int j = 0; j < Data.col_row; j++)
            {
                if (cells[i, j].gameObject.activeSelf == true)
                {
                    int delta_id_cell = -1;
                    float _d = 0;
                    if (cells[i - 1, j].gameObject.activeSelf == true)
                    {
                        delta_id_cell = cells[i, j].id_image_cell - (12 + (i - 5) * 8);
                        _d = -1;
                    }
                    else
                    {
                        delta_id_cell = cells[i, j].id_image_cell;
                        _d = 1;
                    }
                    cells[i, j].SetSmallCell(sprites_cell_small[delta_id_cell], _d, delta_id_cell);
                }
            }
        }
    }

    /// <summary>
    /// Ignored while paused. Sets the replay flag so that the reload skips the opening, clears the
    /// board and greys the pieces, then reloads after 1.5 unscaled seconds.
    /// </summary>
    public void Replay()
    {
        if (isPause == false)
        {
            isPause = true;
            Data.is_replay = true;
            SoundManager.PlaySound("btn");
            ClearDataMap();
            for (int i = 0; i < Data.col_row; i++)
            {
                for (int j = 0; j < Data.col_row; j++)
                {
                    if (cells[i, j].gameObject.activeSelf == true)
                    {
                        cells[i, j].Eat(i, j);
                    }
                }
            }

            for (int i = 0; i < blocks.Count; i++)
            {
                blocks[i].set_color_enable_add(false);
            }

            DOVirtual.DelayedCall(1.5f, () => {
                SceneManager.LoadScene("GameScreen");
            }, true);
        }
    }

    /// <summary>
    /// Plays the opening: the close panel shrinks and rises to y 7.8, and the board grows back to
    /// full scale. Only after that does it restore or spawn, unpause and run CheckStart, with
    /// cameraUITOP dropping from depth 2.5 to 1.5.
    /// </summary>
    private void Open()
    {
        cameraUITOP.depth = 2.5f;
        boardGame.transform.localScale = new Vector3(0.975f, 0.975f, 0.975f);
        transform.localScale = new Vector3(0.97f, 0.97f, 0.97f);
        close.transform.DOScale(new Vector3(0.975f, 0.975f, 0.975f), 0.25f).OnComplete(() => {
            top_boder.SetActive(true);
            top_boder_ui.SetActive(true);
            close.transform.DOMoveY(7.8f, 0.3f).SetDelay(0.5f).OnComplete(() => {
                top_boder.SetActive(false);
                top_boder_ui.SetActive(false);
                close.SetActive(false);
                boardGame.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f);
                transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).OnComplete(() => {
                    cameraUITOP.depth = 1.5f;
                    if (PlayerPrefs.HasKey("Score_cur") == true)
                    {
                        SetupMap();
                    }
                    else
                    {
                        SpawnBlocks();
                    }
                    isPause = false;
                    CheckStart();
                });
            });
        });
    }

    /// <summary>
    /// Replay path: hides the opening panels at once, then restores or spawns and checks moves the
    /// same way Open does.
    /// </summary>
    private void NoOpen()
    {
        top_boder.SetActive(false);
        top_boder_ui.SetActive(false);
        close.SetActive(false);
        if (PlayerPrefs.HasKey("Score_cur") == true)
        {
            SetupMap();
        }
        else
        {
            SpawnBlocks();
        }
        isPause = false;
        CheckStart();
    }
}
