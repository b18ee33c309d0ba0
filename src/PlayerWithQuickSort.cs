/*
 * Moves the player with the input axes, turns it toward the mouse, and keeps a square grid of
 * slots that captured blocks snap into. Start builds the grid and marks the starting shape.
 * AppendBlocks claims up to four free slots near a given center and parents blocks to the player,
 * and Update eases each occupied slot's block toward that slot every frame.
 */
using System.Linq;
using UnityEngine;

public class PlayerWithQuickSort : Singleton<Player>
{
    private enum LoopingMode
    {
        XP,
        XN,
        YP,
        YN
    }

    public readonly float BulletTimeFraction = .5f;
    [SerializeField] private float Speed = (4f / (50 * 50));

    [SerializeField] private float stepTime = .5f;

    private Vector2 center;

    public GameObject CorePrefab, ArmorPrefab;

    [Header("Block Settings")]
    [SerializeField] private int blockGridSize = 50;
    public BlockInfo[] blockGrid;
    private float lastStepTime = 0;
    public bool boss = false;

    // Use this for initialization
    void Start()
    {

        center = new Vector2(0, 0);

        // The grid is row-major: index i·size + j holds local position (j − size/2, 0, i −
        // size/2), so with size 50 the cells span −25 to 24 on x and z.
        blockGrid = new BlockInfo[blockGridSize * blockGridSize];

        for (int i = 0; i < blockGridSize; i++)
        {
            for (int j = 0; j < blockGridSize; j++)
            {
                blockGrid[i * blockGridSize + j] = new BlockInfo(new Vector3(j - blockGridSize / 2, 0, i - blockGridSize / 2));
            }
        }

        // The starting shape is cells (−1,0,0), (0,0,0), (1,0,0) and (0,0,1): a row of three with
        // one cell at +z from the middle.
        blockGrid[(blockGridSize / 2) * blockGridSize + (blockGridSize / 2) - 1].occupied = true;
        blockGrid[(blockGridSize / 2) * blockGridSize + (blockGridSize / 2) + 1].occupied = true;
        blockGrid[(blockGridSize / 2) * blockGridSize + (blockGridSize / 2)].occupied = true;
        blockGrid[(blockGridSize / 2 + 1) * blockGridSize + (blockGridSize / 2)].occupied = true;
    }

    void Update()
    {
        handleMovement();
        // Resets to a fixed base rotation each frame before turning, so the mouse angle replaces
        // the previous turn rather than adding to it.
        transform.rotation = new Quaternion(1, 0, 0, 0);
        Vector3 v = Input.mousePosition;
        v.z = 0;
        // Signed angle in degrees from screen right to the mouse, measured from the screen center.
        float angle = Vector2.SignedAngle(Vector2.right, v - new Vector3(Screen.width / 2, Screen.height / 2));
        angle += 90;
        transform.Rotate(Vector3.up, angle);
        foreach (BlockInfo blockInfo in blockGrid)
        {
            blockInfo.onUpdate();
        }
    }

    void OnDrawGizmos()
    {
        // The grid exists only after Start, so gizmos draw only in play mode, red for occupied
        // slots and green for free ones.
        if (!Application.isPlaying || !enabled)
            return;
        foreach (var blockInfo in blockGrid)
        {
            Gizmos.color = blockInfo.occupied ? Color.red : Color.green;
            Gizmos.DrawWireSphere(transform.TransformPoint(blockInfo.localPosition), 0.05f);
        }
    }
    void handleMovement()
    {
        Vector3 v = new Vector3(0, 0, 0);
        v += Input.GetAxis("Horizontal") * Vector3.right;
        v += Input.GetAxis("Vertical") * Vector3.forward;
        // Normalizing keeps diagonal input as fast as straight input. The default Speed is 4/2500
        // = 0.0016 units per second unless the inspector sets another value.
        v = v.normalized * Time.deltaTime * Speed;
        transform.position += v;
    }

    public void AppendBlocks(Transform center, Transform[] blocks)
    {
        // Ranks all cells by their world distance to center plus their distance from the grid
        // origin, which favors slots near both the source and the player's core.
        var sortedBlocks = blockGrid.OrderBy(p =>
                Vector3.Distance(transform.TransformPoint(p.localPosition), center.transform.position) + p.localPosition.magnitude);
        // j walks the ranking and skips occupied cells; i counts claimed cells and is capped at
        // four and at the number of blocks supplied.
        for (int i = 0, j = 0; i < 4 && i < blocks.Length; j++)
        {
            var it = sortedBlocks.ElementAt(j);
            if (it.occupied) continue;
            it.occupied = true;
            // SetParent keeps the world position, so the block starts where it was and onUpdate
            // slides it into the slot.
            it.blockTransform = blocks[i]; it.blockTransform.SetParent(transform);
            i++;
        }
    }
    public void AppendBlocks(Transform center, EnemyBlock[] enemyBlocks)
    {
        // Ranks by distance to center only, without the core bias of the Transform[] overload.
        var sortedBlocks = blockGrid.OrderBy(p =>
                Vector3.Distance(transform.TransformPoint(p.localPosition), center.transform.position));
        for (int i = 0, j = 0; i < 4 && i < enemyBlocks.Length; j++)
        {
            var it = sortedBlocks.ElementAt(j);
            if (it.occupied) continue;
            it.occupied = true;
            it.blockTransform = enemyBlocks[i].transform; it.blockTransform.SetParent(transform);
            i++;
        }
    }

    public class BlockInfo
    {
        public BlockInfo(Vector3 localPosition, bool occupied = false)
        {
            this.localPosition = localPosition;
            this.occupied = occupied;
        }

        public Vector3 localPosition { get; set; }
        public Transform blockTransform { get; set; }
        public bool occupied { get; set; }
        public void onUpdate()
        {
            if (occupied && blockTransform)
            {
                // Moves deltaTime·5 of the remaining gap each frame (about 8% at 60 fps) and
                // clears any local rotation; unset or destroyed transforms are skipped.
                blockTransform.localPosition = Vector3.Lerp(blockTransform.localPosition, localPosition, Time.deltaTime * 5);
                blockTransform.localRotation = Quaternion.identity;
            }
        }
    }

}
