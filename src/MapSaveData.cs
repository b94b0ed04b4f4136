/*
 * Serializable map state as two lists: grid cells at integer coordinates and id-tagged blocks at
 * float positions.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapSaveData
{
    [System.Serializable]
    public class CellData
    {
        public int x;
        public int y;
    }

    [System.Serializable]
    public class BlockData
    {
        public float x;
        public float y;
        public int id;
    }

    /// <summary>
    /// Nothing here checks for null lists, duplicate cells or overlapping blocks.
    /// </summary>
    public List<CellData> cells;
    public List<BlockData> blocks;

}
