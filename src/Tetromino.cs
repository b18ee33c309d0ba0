using System.Collections.Generic;
using UnityEngine;

#pragma warning disable RECS0017 // Possible compare of value type with 'null'

public static class Tetromino
{
    /// <summary>
    /// Offsets are in block units from the shape's origin. Every row except the last includes (0,
    /// 0), while the last row surrounds it without covering it. Offsets within a row must be
    /// distinct, because Create adds them as dictionary keys.
    /// </summary>
    static Vector2[][] Tetrominoes = {
		// I Shape
		new Vector2[] {
            new Vector2(-1, 0),
            new Vector2(0, 0),
            new Vector2(-2, 0),
            new Vector2(1, 0),
        },

		// T Shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(-1, 0),
            new Vector2(1, 0),
            new Vector2(0, 1),
        },

		// S Shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(0, 1),
            new Vector2(-1, 1),
        },

		// Z shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(-1, 0),
            new Vector2(0, 1),
            new Vector2(1, 1),
        },

		// O shape
        new Vector2[] {
            new Vector2(-1, 0),
            new Vector2(0, 0),
            new Vector2(-1, 1),
            new Vector2(0, 1),
        },

		// J Shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(0, -1),
            new Vector2(-1, -1),
        },

		// L Shape
		new Vector2[] {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(0, -1),
            new Vector2(1, -1),
        },

        // P Shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(1, 1),
            new Vector2(-1, 0),
            new Vector2(-1, 1),
        },

        // Q Shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(0, 1),
            new Vector2(-1, 0),
            new Vector2(0, -1),
        },

        // R Shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(0, 1),
            new Vector2(-1, 0),
            new Vector2(1, -1),
            new Vector2(-1, -1),
        },

        // U Shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 0),
            new Vector2(1, 1),
            new Vector2(1, -1),
            new Vector2(-1, 0),
            new Vector2(0, 2),
            new Vector2(2, 1),
        },

        // V Shape
        new Vector2[] {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 0),
            new Vector2(1, 1),
            new Vector2(1, -1),
            new Vector2(-1, 0),
            new Vector2(0, 2),
            new Vector2(2, 1),
        },

        // X Shape
        new Vector2[] {
            new Vector2(1, 0),
            new Vector2(2, 0),
            new Vector2(3, 0),
            new Vector2(0, 0),
            new Vector2(-1, 0),
            new Vector2(-2, 0),
            new Vector2(-3, 0),

            new Vector2(-3, 1),
            new Vector2(-3, 2),
            new Vector2(-3, 3),
            new Vector2(-3, -1),
            new Vector2(-3, -2),
            new Vector2(-3, -3),
        },

        // Y Shape
        new Vector2[] {
            new Vector2(1, 0),
            new Vector2(2, 0),
            new Vector2(3, 0),
            new Vector2(0, 0),
            new Vector2(-1, 0),
            new Vector2(-2, 0),
            new Vector2(-3, 0),

            new Vector2(3, 1),
            new Vector2(3, 2),
            new Vector2(3, 3),
            new Vector2(3, -1),
            new Vector2(3, -2),
            new Vector2(3, -3),
        },

        // Z Shape
        new Vector2[] {
            new Vector2(0, 1),
            new Vector2(0, -1),
            new Vector2(1, 0),
            new Vector2(-1, 0),

            new Vector2(1, 1),
            new Vector2(-1, 1),
            new Vector2(1, -1),
            new Vector2(-1, -1),

            new Vector2(1, 2),
            new Vector2(1, -2),
            new Vector2(-1, 2),
            new Vector2(-1, -2),

            new Vector2(2, 1),
            new Vector2(2, -1),
            new Vector2(-2, 1),
            new Vector2(-2, -1),
        },
    };


    /// <summary>
    /// The kinds of block a shape can be made of; Create uses only Core and Enemy.
    /// </summary>
    public enum BlockType
    {
        Enemy,
        Core,
        Armor,
    }

    /// <summary>
    /// Each value's integer matches its row in Tetrominoes; for example, (int)Shape.O is 4, the O
    /// row.
    /// </summary>
    public enum Shape
    {
        I,
        T,
        S,
        Z,
        O,
        J,
        L
    };

    /// <summary>
    /// Returns a new dictionary on each call. An index outside 0 to 14 throws from the array
    /// access, and a repeated offset in a row would throw from Add.
    /// </summary>
    public static Dictionary<Vector2, BlockType> Create(int type, bool isPlayer)
    {
        Dictionary<Vector2, BlockType> retVal = new Dictionary<Vector2, BlockType>();
        foreach (var offset in Tetrominoes[type])
        {
            // The same type is used for every block of the shape, so the result is all Core for a
            // player and all Enemy otherwise.
            var blockType = isPlayer ? Tetromino.BlockType.Core : Tetromino.BlockType.Enemy;
            retVal.Add(offset, blockType);
        }
        return retVal;
    }
}
