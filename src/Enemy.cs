/*
 * Builds an enemy from grid blocks: InitBlocks takes cell positions from Tetromino.Create,
 * instantiates OriginPrefab for each, and AddBlock parents it and records it in Shape (cell to
 * block) and BlockGo (block to cell). RemoveBlock and DestroyAll shrink those maps, and Update
 * disables the enemy once Shape is empty.
 */
using System;
using System.Collections.Generic;
using Solretor.Events;
using UnityEngine;

public class Enemy : NonPlayerObject
{
    public enum EnemyState
    {
        Moving,
        Fixed
    }

    public GameObject OriginPrefab;
    public EnemyState State;
    private int numBlocks;
    public int TETType = 5;
    public Dictionary<Vector2, GameObject> Shape;
    public Dictionary<GameObject, Vector2> BlockGo;

    public Transform[] Blocks { get; private set; }

    /// <summary>
    /// Read only in InitBlocks, so entries must be set before it runs.
    /// </summary>
    public Dictionary<Vector2, KeyValuePair<BulletShooter.ShooterType, float>> turretAttached =
        new Dictionary<Vector2, KeyValuePair<BulletShooter.ShooterType, float>>();

    public void Start()
    {
        if (PlayerGO == null) PlayerGO = Player.Instance;

        InitBlocks();
        Detected = false;
    }

    public void InitBlocks()
    {
        // Skips building when Shape already has blocks.
        if (Shape != null && Shape.Count != 0) return;
        //temporarily Move the pivot.
        var savedPosition = transform.position;
        transform.position = Vector3.zero;
        BlockGo = new Dictionary<GameObject, Vector2>();
        Shape = new Dictionary<Vector2, GameObject>();
        var enemyData = Tetromino.Create(TETType, false);
        foreach (var b in enemyData)
        {
            var block = Instantiate(OriginPrefab);
            AddBlock(b.Key, block);
            if (turretAttached.ContainsKey(b.Key))
            {
                var turret = block.AddComponent<BulletShooter>();
                turret.type = turretAttached[b.Key].Key;
                turret.interval = turretAttached[b.Key].Value;
            }
        }

        transform.position = savedPosition;
        updateBlocksProperty();
    }

    public void RemoveBlock(GameObject Block)
    {
        if (!BlockGo.ContainsKey(Block)) return;
        var pos2D = BlockGo[Block];
        Block.SetActive(false);
        BlockGo.Remove(Block);
        // Destroy runs only if the cell was still in Shape.
        if (!Shape.ContainsKey(pos2D)) return;
        Shape.Remove(pos2D);
        Destroy(Block);
    }

    public void AddBlock(Vector2 location2D, GameObject block)
    {
        // Snaps to whole cells and maps 2D y onto 3D z: (1.4, -0.6) becomes cell (1, -1) at local
        // (1, 0, -1). Add throws if the cell or the block is already recorded.
        location2D.x = Mathf.RoundToInt(location2D.x);
        location2D.y = Mathf.RoundToInt(location2D.y);
        var location3D = new Vector3(location2D.x, 0, location2D.y);
        block.transform.localPosition = location3D;
        // SetParent keeps the world position set above, which is why InitBlocks first moves the
        // enemy to the origin.
        block.transform.SetParent(transform);
        BlockGo.Add(block, location2D);
        Shape.Add(location2D, block);
    }

    private void updateBlocksProperty()
    {
        // The result includes this transform itself, hence the filter.
        var children = GetComponentsInChildren<Transform>();
        var blocks = new List<Transform>();
        foreach (var child in children)
            if (child != transform)
                blocks.Add(child);
        Blocks = blocks.ToArray();
    }

    public void Sync(Vector3 input)
    {
        transform.LookAt(transform.position + input);
    }

    private void Update()
    {
        if (Shape.Count < 1)
        {
            gameObject.SetActive(false);
            DestroyAll();
        }
    }

    public void DestroyAll()
    {
        foreach (var block in Shape)
        {
            block.Value.SetActive(false);
            BlockGo.Remove(block.Value);
            Destroy(block.Value);
        }

        // A later InitBlocks then builds no turrets.
        turretAttached.Clear();
        Shape.Clear();
    }
}
