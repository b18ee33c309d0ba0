/*
 * Block kinds carry an integer type: 0 for the player core, 1 for a common block.
 */
using UnityEngine;

public abstract class Block {
    public int type;
}

public class PlayerCoreBlock: Block
{
    public PlayerCoreBlock()
    {
        type = 0;
    }
}

public class CommonBlock : Block
{
    public CommonBlock()
    {
        type = 1;
    }
}

// Note. Make sure the block type number are continuous
